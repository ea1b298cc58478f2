using System;

namespace Models.WorkFlow
{
    /// <summary>
    /// How many days before and after today a security user may change attendance (table UserModifyAttendance, one row a
    /// user); the other fields come from the user for the privilege screen's list.
    /// </summary>
    public partial class UserModifyAttendanceModel
    {
        public int SecurityUserCode { get; set; }
        public int PeriodAllowedModifiedBeforeTodayDate { get; set; }
        public int PeriodAllowedModifiedAfterTodayDate { get; set; }
        /// <summary>The user has a stored row (the screen: keep it; unticked: remove it).</summary>
        public bool IsSelected { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string SecurityGroupName { get; set; }
        public string EmployeeName { get; set; }
        public int EmployeeCode { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
    }
}
