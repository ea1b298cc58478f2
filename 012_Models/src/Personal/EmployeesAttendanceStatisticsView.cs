using System;

namespace Models.Personal
{
    /// <summary>One employee's attendance figures of a month.</summary>
    public class EmployeesAttendanceStatisticsView
    {
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string DepartmentName { get; set; }
        public string SectionName { get; set; }
        public string PositionName { get; set; }
        public DateTime? HiringDate { get; set; }
        public decimal ComeLateHSum { get; set; }
        public decimal PercentageWorking { get; set; }
        public int DaysCount { get; set; }
        public decimal RemainingHours { get; set; }
        public decimal RequiredWorkingHours { get; set; }
        public decimal TotalTime { get; set; }
        public int ComeLateCounts { get; set; }
        public int ShortCount { get; set; }
    }
}
