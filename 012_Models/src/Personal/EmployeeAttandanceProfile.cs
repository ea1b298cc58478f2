using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>The month's attendance summed up for the profile: days present, absent, late, on vacation, by type.</summary>
    public partial class EmployeeAttandanceProfile
    {
        public int AttendanceDays { get; set; }
        public int AbsenceDays { get; set; }
        public decimal LateHours { get; set; }
        public decimal EarlyLeaveHours { get; set; }
        public Dictionary<string, int> VacationDays { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> PermissionDays { get; set; } = new Dictionary<string, int>();
    }
}
