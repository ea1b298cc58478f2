using System;

namespace Models.Dashboard.Personnel
{
    public partial class DailyAttandanceSearch
    {
        /// <summary>The period of the dashboard's daily attendance chart, the career level and the vacation types counted (comma-separated).</summary>
        public DateTime? FromAttandanceDate { get; set; }
        public DateTime? ToAttandanceDate { get; set; }
        public int? CareerLevelCode { get; set; }
        public string VacationTypeCodes { get; set; }
    }

    /// <summary>The filter of the dashboard's penalty types chart: the departments picked (comma-separated; all when empty). Partial.</summary>
    public partial class PenaltiesTypesSearch : DashboardModelSearch
    {
        public string SrchDepartment { get; set; }
    }

    /// <summary>One bar of the male/female chart: a location (branch) and its number of male and female employees. Partial.</summary>
    public partial class EmployeesSexChartModel
    {
        public int LocationCode { get; set; }
        public string LocationName { get; set; }
        public int MaleCount { get; set; }
        public int FemaleCount { get; set; }
    }

    /// <summary>A section (comma-separated codes in the search) and its self-service requests waiting for, accepted and refused at its approval. Partial.</summary>
    public partial class SectionsApprovalModel
    {
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public int PendingCount { get; set; }
        public int AcceptedCount { get; set; }
        public int RefusedCount { get; set; }
    }
}
