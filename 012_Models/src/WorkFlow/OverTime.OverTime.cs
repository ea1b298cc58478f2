using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.WorkFlow
{
    /// <summary>What the overtime final signature screen shows for one request (PrepareOverTimeRequestFinalSignature).</summary>
    public partial class OverTimeFinalSigDetailSModel
    {
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public ApiOverTimeRequestModel OverTimeRequest { get; set; }
        public string OvertimeTypeName { get; set; }
        public int? OverMinutes { get; set; }
        public string MsgOverTimeDependOn { get; set; }
        public TimeSpan? DependOnTimeFrom { get; set; }
        public TimeSpan? DependOnTimeTo { get; set; }
        public string ShiftName { get; set; }
        public TimeSpan? ShiftFromTime { get; set; }
        public TimeSpan? ShiftToTime { get; set; }
        public int? OverMinutesEvening { get; set; }
        public int? OverMinutesMorning { get; set; }
        public int? AttandanceOverMinutesEvening { get; set; }
        public int? AttandanceOverMinutesMorning { get; set; }
        public double? Factor { get; set; }
        public double? FactorMorning { get; set; }
        public double? FactorEvening { get; set; }
        public double? BalanceDueDay { get; set; }
        public ApiOverTimeRequestFinalSignatureModel OverTimeRequestFinalSignature { get; set; }
        public bool CantEdit { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
    }

    /// <summary>One final (after attendance) signature of an overtime request.</summary>
    public partial class ApiOverTimeRequestFinalSignatureModel
    {
        public int OverTimeRequestFinalSignatureId { get; set; }
        public long OverTimeRequestId { get; set; }
        public bool CantEdit { get; set; }
        /// <summary>The signer's reply; 0 while none was chosen.</summary>
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? UserId { get; set; }
        public int Turn { get; set; }
        /// <summary>Signed from the list (Index) rather than from the request's own form.</summary>
        public bool FromSaveIndex { get; set; }
    }

    /// <summary>The group overtime screen's add form: the request's header and one row per employee or casual post.</summary>
    public partial class OverTimeRequestAddingModel
    {
        public List<LookupModel> Employees { get; set; }
        public List<LookupModel> Sections { get; set; }
        public List<LookupModel> Positions { get; set; }
        public List<LookupModel> OverTimeTypes { get; set; }
        public List<OverTimeSymphonyRequestEmployeeModel> OvertimeRequestEmployees { get; set; }
        public int TrackCode { get; set; }
        public byte? HRApproval { get; set; }
        public byte? MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public string EventLocation { get; set; }
        public string EventName { get; set; }
        public string SectionCodeRequest { get; set; }
        public string RequestReason { get; set; }
        public int? EventTypeCode { get; set; }
        public string AddDateHijri { get; set; }
        public double? ExpectedRevenue { get; set; }
        public string FileName { get; set; }
        public int? GuestCount { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime? RecordAddDate { get; set; }
        public double? RequiredHours { get; set; }
        public int? RequiredStaffCount { get; set; }
        /// <summary>The cost of all the group request's rows.</summary>
        public double? TotalCost { get; set; }
    }

    /// <summary>One row of a group overtime request: an employee (RequestTypeCode 1) or a casual post of a gender (2).</summary>
    public partial class OverTimeSymphonyRequestEmployeeModel
    {
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        public byte RequestTypeCode { get; set; }
        public string EmployeeCodeStr { get; set; }
        public string GenderCode { get; set; }
        public DateTime RequestDate { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public bool IsNextDay { get; set; }
        public double? Cost { get; set; }
        public int? HoursCount { get; set; }
        public double? HoursCountAfterFactor { get; set; }
        public int? MinutesCount { get; set; }
        public double? MinutesCountAfterFactor { get; set; }
        public int? OvertimeTypeCode { get; set; }
    }

    /// <summary>What the group overtime signature form needs (GetForSaveOverTimeSymphonySignature).</summary>
    public partial class OverTimeSymphonySigGetForSaveModel
    {
        public Personal.EmployeeModel Employee { get; set; }
        public int? EmployeeId { get; set; }
        public OverTimeSymphonyRequestModel OverTimeRequest { get; set; }
        public string RequestFileName { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        public bool SignatureApprovedComentMandatory { get; set; }
    }

    /// <summary>One signature of a group overtime request.</summary>
    public partial class OverTimeSymphonyRequestSignatureModel
    {
        public int OverTimeRequestSignatureId { get; set; }
        public long OverTimeRequestId { get; set; }
        /// <summary>The signatory whose turn the row is.</summary>
        public int UserCode { get; set; }
        public string RequestFileName { get; set; }
        public int EmployeeCode { get; set; }
        /// <summary>The signer's reply; 0 while none was chosen.</summary>
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int Turn { get; set; }
        public int? UserId { get; set; }
    }

    /// <summary>A group overtime request's rows with the section's budget, for its signature details.</summary>
    public partial class OverTimeSymphonyRequestSigDetailsCustomModel
    {
        public List<OverTimeSymphonyRequestModel> OverTimeEmpRequests { get; set; }
        public List<LookupModel> PositionList { get; set; }
        public string SectionNameRequest { get; set; }
        public int? Budget { get; set; }
        public int? Actual { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>A row of an uploaded overtime sheet that was not saved, with why.</summary>
    public partial class OverTimeRequestEmployeeErrorModel
    {
        /// <summary>The employee code as written in the sheet.</summary>
        public string EmployeeId { get; set; }
        public DateTime RequestDate { get; set; }
        public double? MinutesCount { get; set; }
        public string ErrorMsg { get; set; }
    }
}

namespace Models.WorkFlow
{
    public partial class ApiOverTimeRequestModel
    {
        /// <summary>The attached file's content, sent to the API.</summary>
        public string Filebase64 { get; set; }
    }
}
