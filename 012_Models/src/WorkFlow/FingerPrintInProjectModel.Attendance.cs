using System;

namespace Models.WorkFlow
{
    public partial class FingerPrintInProjectModel
    {
        /// <summary>Time of the check-in; a new record starts at the user's local time.</summary>
        public DateTime? CheckDateTime { get; set; }
        public int? Id { get; set; }
        public int? EmployeeCode { get; set; }
        /// <summary>The project (finger area) checked in to.</summary>
        public int? FingerAreaCode { get; set; }
    }
}
