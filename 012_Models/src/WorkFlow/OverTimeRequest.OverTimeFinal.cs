using System;

namespace Models.WorkFlow
{
    /// <summary>The figures a final signer saves with the reply (columns of WF_OverTimeRequestFinalSignature) and the request's
    /// fields the waiting list shows.</summary>
    public partial class OverTimeRequestFinalSignatureModel
    {
        public double? ActualMinutes { get; set; }
        public double? ActualMinutesMorning { get; set; }
        public double? ActualMinutesEvening { get; set; }
        public int OvertimeTypeCode { get; set; }
        /// <summary>The overtime's start and end from the day's attendance ("HH:mm").</summary>
        public string OverTimeFromAttandance { get; set; }
        public string OverTimeToAttandance { get; set; }
        /// <summary>The figures cannot be edited (no attendance while the final approval takes the attendance only).</summary>
        public bool CantEdit { get; set; }
        public string CostCenter { get; set; }
        public int? OvertimeEffectCode { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? RequestDate { get; set; }
        public double MinutesCount { get; set; }
    }

    /// <summary>A request waiting for the user's final signature, with the overtime that day's attendance gives.</summary>
    public partial class OverTimeRequestCalculateEmpOvertimeView
    {
        public int OverTimeRequestFinalSignatureId { get; set; }
        public long? OverTimeRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public DateTime RequestDate { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public double MinutesCount { get; set; }
        public int OvertimeTypeCode { get; set; }
        public string OvertimeTypeName { get; set; }
        public byte? DependOn { get; set; }
        public double? ActualMinutes { get; set; }
        public double? ActualMinutesMorning { get; set; }
        public double? ActualMinutesEvening { get; set; }
        public double OverMinutes { get; set; }
        public string OverTimeFromAttandance { get; set; }
        public string OverTimeToAttandance { get; set; }
        public string ShiftName { get; set; }
        public string ShiftFromTime { get; set; }
        public string ShiftToTime { get; set; }
    }

    public partial class EmployeeOverTimeShiftModel
    {
        /// <summary>The employee's shift that day (0 when the attendance names none).</summary>
        public int ShiftCode { get; set; }

        /// <summary>The overtime minutes of the attendance: from overTimeFrom to overTimeTo (past midnight counts on).</summary>
        public double overMinutes
        {
            get
            {
                if (!TimeSpan.TryParse(overTimeFrom, out TimeSpan from) || !TimeSpan.TryParse(overTimeTo, out TimeSpan to))
                    return 0;
                return (to < from ? to.Add(TimeSpan.FromDays(1)) : to).Subtract(from).TotalMinutes;
            }
        }
    }

    public partial class PermissionRequestModel
    {
        public bool IsNextDay { get; set; }
    }

    /// <summary>A signer's reply as the final signature screen names it (the Approved column).</summary>
    public enum ApproveStatuses : byte
    {
        Pending = 0,
        Approved = 1,
        Refused = 2
    }

    /// <summary>A request's DepartmentApproval once its track ends.</summary>
    public enum DepartmentApprovals : byte
    {
        Approved = 1,
        Refused = 2,
        // The combined vacation screens' names: not signed yet, refused.
        NotYet = 0,
        Rejected = Refused
    }

    /// <summary>An overtime request's FinalApproval: 1 once its final signatures are laid out and, after the last one, approved; 2 refused.</summary>
    public enum FinalApproval : byte
    {
        InFinalApproval = 1
    }

    /// <summary>The push notices of the final signature screen (codes of MobileNotificationTemplates).</summary>
    public enum MobileNotificationsTemplates
    {
        NotificationOfRequestApproved = MobileNotificationTemplates.NotificationForEmployee,
        NotificationUserSecondSignature = MobileNotificationTemplates.NotificationForNextEmployee,
        NotificationOfRequestRefused = MobileNotificationTemplates.NotificationForRefusedEmployee
    }

    /// <summary>The format argument of DateUtilities.ConvertDateToHijri: the date without its time (0).</summary>
    public enum CalendarTypes
    {
        DateWithoutTime = 0
    }
}

namespace Models.Attendance.Shifts
{
    public partial class ShiftTypeModel
    {
        /// <summary>1 fixed times (ShiftTimeFrom..ShiftTimeTo), 2 flexible (WorkingHours from the time in).</summary>
        public byte? ShiftTimeTypeCode { get; set; }
        public string ShiftTimeFrom { get; set; }
        public string ShiftTimeTo { get; set; }
    }
}
