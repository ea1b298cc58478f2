using System;

namespace Models.Dashboard.Personnel
{
    public partial class EmployeeDashboardModel
    {
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        /// <summary>The birth date (birthdays list).</summary>
        public DateTime? BirthDate { get; set; }
        /// <summary>The document type the employee has not handed in (required documents list).</summary>
        public int RequiredDocumentTypeCode { get; set; }
        public string RequiredDocumentTypeName { get; set; }
        /// <summary>The vacation or penalty counted, and how many days or times (department statistics).</summary>
        public int? VacationCode { get; set; }
        public int? PenaltyCode { get; set; }
        public string TypeName { get; set; }
        public decimal? Days { get; set; }
        public int? QualificationCode { get; set; }
        public string QualificationName { get; set; }
        public string CityName { get; set; }
        public string StatusName { get; set; }
    }
}

namespace Models.Dashboard.Personnel
{
    public partial class EmployeeDashboardModel
    {
        /// <summary>The first attendance registered on the day of the daily attendance list (none when absent).</summary>
        public string FirstCheckTime { get; set; }
    }
}
