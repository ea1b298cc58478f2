using System;
using System.Collections.Generic;
using Models.Personal;

namespace Models.WorkFlow
{
    /// <summary>
    /// A compensation request for a day of rest (table WF_CompensationRequestForADayOfRest), as its request, signature and final
    /// signature screens read and save it. The compensation type (WF_CompensationAllowanceType) gives what the day is paid with
    /// (AllowanceType), its factor and the final approval track that follows the department track.
    /// </summary>
    public partial class CompensationRequestForADayOfRestModel
    {
        public long? CompensationRequestForADayOfRestId { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int CompensationAllowanceTypeCode { get; set; }
        public string CompensationAllowanceTypeName { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public string Reason { get; set; }
        /// <summary>What the worked time is read from (CompensationDependOn).</summary>
        public int? DependOn { get; set; }
        public int? AllowanceType { get; set; }
        public int? FactorTypeCode { get; set; }
        public double Factor { get; set; }
        public double? BalanceFactor { get; set; }
        public string CostCenter { get; set; }
        public byte? Period { get; set; }
        public short? PYear { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public int? FinalApprovalTrackCode { get; set; }
        /// <summary>0 for a request, MainType.Cancel for a cancel request (CancelRequestNumber names the request it cancels).</summary>
        public byte MainType { get; set; }
        public long? CancelRequestNumber { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        /// <summary>The final approval track's outcome (0 while in it).</summary>
        public byte FinalApproval { get; set; }
        public byte RequesStatus { get; set; }
        public bool Closed { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        /// <summary>The signature row of the current user (signature lists).</summary>
        public int CompensationRequestForADayOfRestSignatureId { get; set; }
        public List<CompensationRequestForADayOfRestSignatureModel> CompensationRequestForADayOfRestSignatures { get; set; } = new List<CompensationRequestForADayOfRestSignatureModel>();
    }

    /// <summary>One signature step of a compensation request (table WF_CompensationRequestForADayOfRestSignature). Turn: 0 the signer's turn, 1 acted on, 2 not yet.</summary>
    public partial class CompensationRequestForADayOfRestSignatureModel
    {
        public int CompensationRequestForADayOfRestSignatureId { get; set; }
        public long CompensationRequestForADayOfRestId { get; set; }
        public int StepNumber { get; set; }
        public int UserId { get; set; }
        public int? UserTypeCode { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int Turn { get; set; }
    }

    /// <summary>What the signature screen hands to its mail and push threads for one saved signature.</summary>
    public partial class CompensationRequestForADayOfRestSendMailThread
    {
        public CompensationRequestForADayOfRestModel CompensationRequestForADayOfRest { get; set; }
        public CompensationRequestForADayOfRestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public long NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
        public string SignatureLinkFinal { get; set; }
        public bool CompensationforADayofRestFinalRequired { get; set; }
        public List<int> UserIdzForFinal { get; set; } = new List<int>();
        public List<EmployeeModel> EmployeeMailingFinalList { get; set; } = new List<EmployeeModel>();
    }

    /// <summary>What the final signature screen hands to its mail and push threads for one saved signature.</summary>
    public partial class CompensationRequestFinalDayRestSendMailThread
    {
        public CompensationRequestForADayOfRestModel CompensationRequestForADayOfRest { get; set; }
        public CompensationRequestFinalDayRestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public long NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>One final approval step of a compensation request (table WF_CompensationRequestFinalDayRestSignature), with the request's fields its list shows.</summary>
    public partial class CompensationRequestFinalDayRestSignatureModel
    {
        public int StepNumber { get; set; }
        public int UserId { get; set; }
        public int Turn { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        /// <summary>The cost center the final signer charges the compensation to (written on the request).</summary>
        public string CostCenter { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? RequestDate { get; set; }
    }

    public partial class CompensationAllowanceTypesModel
    {
        /// <summary>1 when the compensated day must be a day off.</summary>
        public int? VacationType { get; set; }
        /// <summary>The shift whose working hours make the day (else the setting WFDailyWorkingHours).</summary>
        public int? ShiftCode { get; set; }
        /// <summary>How the worked hours count (WorkingHourExchange).</summary>
        public int? WorkingHourExchangeCode { get; set; }
        /// <summary>Hours beyond the day are paid as overtime.</summary>
        public bool DeserveOverTime { get; set; }
    }
}

namespace Models.Attendance.Shifts
{
    public partial class ShiftTypeModel
    {
        /// <summary>The shift's working hours a day (none recorded in the branch database's ShiftType).</summary>
        public double? WorkingHours { get; set; }
    }
}

namespace Models.Personal
{
    public partial class EmployeeModel
    {
        /// <summary>The employee is not on the attendance machines (a full working day is taken as worked).</summary>
        public bool OutofattendanceMachine { get; set; }
    }

    /// <summary>An employee's attendance of a day: its first in and last out (HH:mm) and the minutes between them.</summary>
    public class EmployeeWorkMinuteDto
    {
        public string AcTimeIn { get; set; }
        public string AcTimeOut { get; set; }
        public double WorkMinutes { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>An approved mission permission of an employee's day: its times of day, TimeTo on the next day when IsNextDay.</summary>
    public class CompensationMissionPermissionModel
    {
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public bool IsNextDay { get; set; }
    }
}
