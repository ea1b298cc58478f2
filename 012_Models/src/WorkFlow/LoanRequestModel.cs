using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A loan request (table WF_LoanRequest), as the loan request and signature screens read and save it.</summary>
    public partial class LoanRequestModel
    {
        public long? LoanRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public int? LoanTypeCode { get; set; }
        /// <summary>The loan type's name (read only).</summary>
        public string LoanType { get; set; }
        public double? LoanAmount { get; set; }
        public string LoanArabicAmount { get; set; }
        public string LoanEnglishAmount { get; set; }
        public int NumberOfInstallments { get; set; }
        /// <summary>The month and year the deduction starts.</summary>
        public int? Period { get; set; }
        public int? PYear { get; set; }
        public int? GuarantorCode { get; set; }
        public int? LoanBandCode { get; set; }
        public string RequestReason { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        /// <summary>0 for a request, above 0 for a cancel request (CancelRequestNumber names the request it cancels).</summary>
        public byte MainType { get; set; }
        public long? CancelRequestNumber { get; set; }
        public byte DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
        public byte HRApproval { get; set; }
        public byte RequesStatus { get; set; }
        public bool Closed { get; set; }
        public bool HaveAnyApproval { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        /// <summary>The signature row of the current user (signature lists).</summary>
        public int LoanRequestSignatureId { get; set; }
        public bool CantEdit { get; set; }
        public bool DisplayFromSig { get; set; }
        public List<LoanRequestSplitDetailModel> LoanRequestSplitDetail { get; set; } = new List<LoanRequestSplitDetailModel>();
        public List<LoanRequestSignatureModel> LoanRequestSignatures { get; set; } = new List<LoanRequestSignatureModel>();
        public List<RequestsFileModel> RequestsFiles { get; set; } = new List<RequestsFileModel>();
    }
}
