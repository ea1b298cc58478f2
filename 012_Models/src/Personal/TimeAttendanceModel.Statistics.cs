using System;

namespace Models.Personal
{
    public partial class TimeAttendanceModel
    {
        public string EmployeeName { get; set; }

        /// <summary>The attendance day (AttendanceDate).</summary>
        public DateTime? Date => AttendanceDate;

        /// <summary>1 when the employee came late that day.</summary>
        public int ComeLateHStrStatus => LateHours > 0 ? 1 : 0;

        /// <summary>1 when the employee left early that day.</summary>
        public int ShortHStrStatus => EarlyLeaveHours > 0 ? 1 : 0;
    }
}
