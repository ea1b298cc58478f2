namespace Models.Dashboard.Personnel
{
    /// <summary>An employee in a dashboard's list, with the number of its requests counted there.</summary>
    public partial class EmployeeDashboardModel
    {
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public int RequestsCount { get; set; }
    }
}
