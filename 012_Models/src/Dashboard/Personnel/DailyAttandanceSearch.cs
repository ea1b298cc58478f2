using System;

namespace Models.Dashboard.Personnel
{
    /// <summary>The filter of the daily attendance list of the personnel dashboard: the sections and employees, the day and who to show.</summary>
    public partial class DailyAttandanceSearch : DashboardModelSearch
    {
        /// <summary>The day shown, today when null.</summary>
        public DateTime? AttandanceDate { get; set; }
        /// <summary>1 the employees who registered attendance that day, 2 those who did not, null all.</summary>
        public byte? AttandanceStatus { get; set; }
    }
}
