using System;
using System.Collections.Generic;
using Models.Personal;

namespace Models.WorkFlow
{
    /// <summary>The overtime settings the overtime request screen reads once per save (GetOverTimeRequestParameter).</summary>
    public partial class OverTimeRequestParameter
    {
        public int MethodOfCalculateOvertime { get; set; }
        public bool DisplayOverTimeRequestToDate { get; set; }
        public bool OverTimeFinalRequired { get; set; }
        public bool NotAcceptOverTimeInDayOff { get; set; }
        public bool NotAcceptOverTimeInHoliday { get; set; }
        /// <summary>A request for an employee of another section is signed first by that section's manager.</summary>
        public bool ReplacementApprove { get; set; }
        public int MonthelyWorkingDays { get; set; }
        public int DailyWorkingHours { get; set; }
        public double WFMaxOverTimeHoursCount { get; set; }
        public int WFMinOverTimeHoursCount { get; set; }
        public double WFOverTimeNumberShiftHours { get; set; }
        public bool WFChangeOvertimeTrack { get; set; }
        public double WFOverTimeHoursCountForChangeTrack { get; set; }
    }

    /// <summary>An employee's basic salary (Salary_Details band 1), read for the overtime sheet upload.</summary>
    public partial class EmployeeBasicSalaryDto
    {
        public int EmployeeCode { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>One cell of an uploaded overtime sheet: an employee's minutes on a day.</summary>
    public partial class OverTimeRequestTemplateExcelDataUpload
    {
        public int EmployeeId { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime RequestDateTo { get; set; }
        public int MinutesCount { get; set; }
        public DateTime ClientDateTime { get; set; }
        public string SectionCode { get; set; }
        public string CostCenter { get; set; }
        public int? TrackId { get; set; }
    }

    /// <summary>A final (after attendance) signature of an overtime request (table WF_OverTimeRequestFinalSignature).</summary>
    public partial class OverTimeRequestFinalSignatureModel
    {
        public int OverTimeRequestFinalSignatureId { get; set; }
        public long OverTimeRequestId { get; set; }
        public int StepNumber { get; set; }
        public int UserId { get; set; }
        public int? UserTypeCode { get; set; }
        public int Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
    }

    /// <summary>What the mail and push threads of an overtime signature need.</summary>
    public partial class OverTimeSendMailThread
    {
        public OverTimeRequestModel OverTimeRequest { get; set; }
        public OverTimeRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public long NextSignId { get; set; }
        public int StepNumber { get; set; }
        public List<EmployeeModel> EmployeeMailingFinalList { get; set; }
        public bool OverTimeFinalRequired { get; set; }
        public List<int> UserIdzForFinal { get; set; }
        public string SignatureLink { get; set; }
        public string SignatureLinkFinal { get; set; }
    }

    /// <summary>What the mail thread of an overtime final signature needs.</summary>
    public partial class OverTimeFinalSendMailThread
    {
        public OverTimeRequestModel OverTimeRequest { get; set; }
        public OverTimeRequestFinalSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public long NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }

    /// <summary>Fixed values of the overtime request screens (byte constants, as the columns hold them).</summary>
    public static class Request_Status
    {
        public const byte Pending = 0;
    }

    /// <summary>What an overtime request depends on (WF_OverTimeRequest.DependOn, CommonHelper.GetOvertimeDependOnType).</summary>
    public enum OverDependOn : byte
    {
        Holiday = 0,
        Vacation = 1,
        HourlyPermission = 2
    }

    /// <summary>An overtime signature row's Turn when the track is laid out: First its turn, Second a later step.</summary>
    public enum OverTimeRequestTurn
    {
        First = 0,
        Second = 2
    }

    /// <summary>A signature row's Turn once the signer acted.</summary>
    public enum TurnStatus
    {
        ActionTaken = 1
    }

    /// <summary>A signer's reply (Approved) on the overtime signature screen.</summary>
    public enum RequestActions : byte
    {
        Waiting = 0,
        Approved = 1,
        Refused = 2,
        InternalIssues = 3
    }

    /// <summary>How overtime is paid (OvertimeEffectCode): CommonHelper.GetOverTimeAllowanceType's codes, then the shift-hour kinds.</summary>
    public enum OvertimeEffect
    {
        Monetary = 0,
        Balance = 1,
        MoneyAndBalance = 2,
        ShiftHour = 3,
        ShiftHourAndRest = 4
    }

    /// <summary>The overtime types (OvertimeType codes) the first calculation method (OverTimeCalculateMethod.Calc1) knows by code.</summary>
    public enum OverTimeTypeCode
    {
        OverTimeMorning = 1,
        OverTimeEvening = 2,
        OverTimeEveningHoliday = 3
    }
}

namespace Models.WorkFlow
{
    /// <summary>An employee's shift and attendance on a day, as the overtime eligibility check reads them (times as "HH:mm").</summary>
    public partial class EmployeeOverTimeShiftModel
    {
        public bool ShifFlexible { get; set; }
        public int WorkMinutes { get; set; }
        public double ShiftWorkingHours { get; set; }
        public string ShiftTimeFrom { get; set; }
        public string ShiftTimeTo { get; set; }
        public bool IgnoreMinutesBeforeTimeIn { get; set; }
        public string AcTimeIn { get; set; }
        public string overTimeFrom { get; set; }
        public string overTimeTo { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>The columns of table OvertimeType the overtime request screens read.</summary>
    public partial class OvertimeTypeModel
    {
        public double Factor { get; set; }
        public double? BalanceFactor { get; set; }
        public TimeSpan? FromTime { get; set; }
        public TimeSpan? ToTime { get; set; }
        public bool CanEditCostCenter { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>The push notices of the overtime signature screen (codes of the mobile notification templates).</summary>
    public enum MobileNotificationTemplates : byte
    {
        NotificationForEmployee = 1,
        NotificationForNextEmployee = 2,
        NotificationForRefusedEmployee = 3
    }
}

namespace Models.WorkFlow
{
    public partial class OverTimeSymphonyRequestSignatureModel
    {
        public int StepNumber { get; set; }
        public int? UserTypeCode { get; set; }
        public string SignatureComment { get; set; }
    }

    public partial class OvertimeTypeModel
    {
        /// <summary>A closed type is no longer offered on the group overtime form.</summary>
        public bool IsClose { get; set; }
    }

    /// <summary>A group overtime request's MainType: a request (0) or the cancel request of another (1).</summary>
    public enum RequestModifyType : byte
    {
        AddOverTime = 0,
        CancelOverTime = 1
    }

    /// <summary>A group overtime row's RequestTypeCode (CommonHelper.GetEmployeeOverTimeRequestType): an employee (1) or a casual post (2).</summary>
    public enum OverTimeType : byte
    {
        Normal = 1,
        Mobilization = 2
    }

    /// <summary>The overtime types (OvertimeType codes) the group overtime form offers by the day: a working day, a day off, an official holiday.</summary>
    public enum OverTimeTypes
    {
        Normal = 1,
        DayOf = 4,
        OfficeHoliday = 5
    }

    /// <summary>A group overtime request's RequesStatus: not confirmed (0) when filed.</summary>
    public enum RequestStatusTypes : byte
    {
        NotConfirmed = 0
    }

    /// <summary>How DateUtilities.ConvertDateToHijri writes a date: Hijri (0) the date alone.</summary>
    public enum DateTypes : byte
    {
        Hijri = 0
    }
}
