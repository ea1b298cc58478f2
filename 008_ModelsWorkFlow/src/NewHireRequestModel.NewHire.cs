using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class NewHireRequestModel
    {
        /// <summary>0 a request, 1 a request that cancels the request CancelRequestNumber.</summary>
        public byte MainType { get; set; }
        public int? CancelRequestNumber { get; set; }
        public byte HRApproval { get; set; }
        /// <summary>1 a man, 2 a woman (no military data).</summary>
        public byte GenderCode { get; set; }
        public int? Org4Code { get; set; }
        public string Org5Code { get; set; }
        public int? ProjectCode { get; set; }
        public int? ContractCode { get; set; }
        public DateTime? ContractDate { get; set; }
        public DateTime? ContractEndDate { get; set; }
        /// <summary>True when a signer already replied.</summary>
        public bool HaveAnyApproval { get; set; }
        /// <summary>The form opens read-only: the user may not edit the request (it has a reply, is a cancel request or is another's).</summary>
        public bool CantEdit { get; set; }
        public List<SalaryDetailModel> SalaryDetails { get; set; } = new List<SalaryDetailModel>();
        public List<NewHireRequestFileModel> WF_NewHireRequestFiles { get; set; }
    }

    /// <summary>A salary item of the new hire (table WF_NewHireRequestSalaryDetail), its local amount also in words.</summary>
    public class SalaryDetailModel
    {
        public int? NewHireRequestCode { get; set; }
        public int? BandCode { get; set; }
        public string BandName { get; set; }
        public int? CurrencyCode { get; set; }
        public decimal? Amount { get; set; }
        public decimal? LocalAmount { get; set; }
        public string LocalAmountNumberingAr { get; set; }
        public string LocalAmountNumberingEn { get; set; }
    }

    /// <summary>A document of the new hire (table WF_NewHireRequestFiles), by document type (DocumentsType).</summary>
    public class NewHireRequestFileModel
    {
        public int? NewHireRequestCode { get; set; }
        public int DocumentsTypeCode { get; set; }
        public string DocumentsTypeName { get; set; }
        public bool IsMandatory { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>The unit a request belongs to, for tracks whose signers follow the administrative structure.</summary>
    public class HierarchyRequestTrackModel
    {
        public int? Org4Code { get; set; }
        public string Org5Code { get; set; }
        public int? LocationCode { get; set; }
        public string DivisionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public int ProjectCode { get; set; }
    }

    /// <summary>A new hire signer's reply (NewHireRequestSignatureModel.Approved).</summary>
    public enum NewHireHiringApproval : byte
    {
        UnDone = 0,
        Approved = 1,
        Rejected = 2
    }

    /// <summary>The printed form of a new hire request (setting WFNewHirePrintReportForm).</summary>
    public enum WFPrintReportForm
    {
        WFNewHirePrintReportForm1 = 1,
        WFNewHirePrintReportForm2 = 2
    }
}
