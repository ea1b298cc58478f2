using System;
using System.Collections;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The combined vacation request as the older filing screen edits it: one row a vacation
    /// (the details), the rows of one request share UnitNumber.</summary>
    public partial class CombinedVacationsRequestModel
    {
        public byte VacationTypeId { get; set; }
        public string VacationTypeName { get; set; }
        public string VacationTypeNameAr { get; set; }
        public List<string> VacationTypeNameList { get; set; }
        public List<string> VacationTypeNameArList { get; set; }
        public DateTime? ToDate { get; set; }
        public string FromDateHijri { get; set; }
        public string ToDateHijri { get; set; }
        public string AddDateHijri { get; set; }
        public double? EffectDaysCount { get; set; }
        public string Reason { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        public bool Closed { get; set; }
        public bool Canceled { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public int? ReplacementEmployeeCode { get; set; }
        public int? MissionPlaceCode { get; set; }
        public string MissionPlace { get; set; }
        public int? Period { get; set; }
        public int? PYear { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        public bool DisplayFromSig { get; set; }
        public bool ShowVacationTime { get; set; }
        public bool IsHaveDisclaimer { get; set; }
        public string EmployeeCodes { get; set; }
        public string EmployeeName { get; set; }
        /// <summary>The employee's balances (Models.Personal.VacationsBalancesModel rows) read before the save's checks.</summary>
        public IList EmpVacationBalances { get; set; }
        public List<RequestsFileModel> RequestsFiles { get; set; }
    }

    public partial class CombinedVacationsRequestDetailModel
    {
        public long? VacationRequestId { get; set; }
        public byte VacationTypeId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string FromDateHijri { get; set; }
        public string ToDateHijri { get; set; }
        public double? EffectDaysCount { get; set; }
        public int? MissionPlaceCode { get; set; }
        public string MissionPlaceCodeStr { get; set; }
        public string MissionPlace { get; set; }
        public int? Period { get; set; }
        public string Periodstr { get; set; }
        public int? PYear { get; set; }
    }

    /// <summary>A file attached to a request of any type (table WF_RequestsFiles).</summary>
    public partial class RequestsFileModel
    {
        public long RequestId { get; set; }
        public int RequestTypeCode { get; set; }
        public string FileName { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>What the signature screen shows and mails of a combined vacation request.</summary>
    public partial class CombinedVacationsRequestModel
    {
        public string RepacementName { get; set; }
        public double SumDaysCount { get; set; }
        public bool SalaryAdvanceRequired { get; set; }
        public bool AirTicketRequired { get; set; }
        public DateTime? DisclaimerSignatureDate { get; set; }
    }
}

namespace Models.WorkFlow
{
    public partial class CombinedVacationsRequestModel
    {
        /// <summary>On a signer's list: the signature row waiting for the signer, and its step.</summary>
        public long VacationRequestSignatureId { get; set; }
        public int StepNumber { get; set; }
    }
}
