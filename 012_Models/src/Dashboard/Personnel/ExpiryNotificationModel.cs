using System;

namespace Models.Dashboard.Personnel
{
    /// <summary>An employee in a personnel dashboard's list of documents or contracts, and where the employee works.</summary>
    public partial class ExpiryNotificationModel
    {
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public string PositionName { get; set; }
        public DateTime? HiringDate { get; set; }
    }
}
