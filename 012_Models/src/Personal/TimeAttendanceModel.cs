using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>One day of the employee's attendance (table TimeAttendance); Status is filled by EmployeeAttendanceStatus.</summary>
    public partial class TimeAttendanceModel
    {
        public int? EmployeeCode { get; set; }
        public DateTime? AttendanceDate { get; set; }
        public string TimeIn { get; set; }
        public string TimeOut { get; set; }
        public decimal? LateHours { get; set; }
        public decimal? EarlyLeaveHours { get; set; }
        public bool? IsAbsent { get; set; }
        public int? VacationCode { get; set; }
        public byte? TimePermissionTypeCode { get; set; }
        public string Status { get; set; }
    }
}
