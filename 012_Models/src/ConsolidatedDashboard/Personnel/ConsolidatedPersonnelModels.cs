using System;
using System.Collections.Generic;

namespace Models.ConsolidatedDashboard.Personnel
{
    /// <summary>
    /// The filter of a consolidated dashboard list: the dashboard's filter plus the branch whose database is read and the
    /// organisation level clicked (division, department, section, position; all when empty). Partial.
    /// </summary>
    public partial class DashboardModelSearch : Models.Dashboard.DashboardModelSearch
    {
        public int BranchCode { get; set; }
        public string BranchName { get; set; }
        public string DivisionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
    }

    /// <summary>The daily attendance filter of the dashboard, on one branch's database. Partial.</summary>
    public partial class DailyAttandanceSearch : Models.Dashboard.Personnel.DailyAttandanceSearch
    {
        public int BranchCode { get; set; }
        public string BranchName { get; set; }
        /// <summary>The branches compared, the days counted, and the central vacation type and career level (all when null).</summary>
        public List<int> SrchBranches { get; set; }
        public DateTime FromAttandanceDate { get; set; }
        public DateTime ToAttandanceDate { get; set; }
        public int? CentralVacationCode { get; set; }
        public int? CentralCareerLevelCode { get; set; }
    }

    /// <summary>The expiry (or missed) documents filter, on one branch (lists) or the branches compared (charts). Partial.</summary>
    public partial class ExpiryNotificationSearch : Models.Dashboard.Personnel.ExpiryNotificationSearch
    {
        public int BranchCode { get; set; }
        public string BranchName { get; set; }
        public List<int> SrchBranches { get; set; }
    }

    /// <summary>An employee's expiring or missed document of one branch. Partial.</summary>
    public partial class ExpiryNotificationModel : Models.Dashboard.Personnel.ExpiryNotificationModel
    {
        public int BranchCode { get; set; }
    }

    /// <summary>The merge fields of the expiry notification e-mail templates (the dashboard's).</summary>
    public class ExpiryNotificationFields : Models.Dashboard.Personnel.ExpiryNotificationFields
    {
    }

    /// <summary>An employee of a consolidated dashboard list, with the cost read for the cost distribution list. Partial.</summary>
    public partial class EmployeeDashboardModel : Models.Dashboard.Personnel.EmployeeDashboardModel
    {
        public string DivisionName { get; set; }
        public string PositionName { get; set; }
        public decimal Salary { get; set; }
    }
}

namespace Models.ConsolidatedDashboard
{
    /// <summary>A bar of a consolidated dashboard chart: one branch (FieldCode the branch code, FieldName its name) and its value. Partial.</summary>
    public partial class ChartModel : Models.Dashboard.ChartModel
    {
    }

    /// <summary>The lists of the consolidated quick query screen (the number is the value of its drop-down).</summary>
    public enum QuickQueryType
    {
        EmployeeDistribution = 1,
        DailyAttandance = 2,
        EmployeesCostDistribution = 3,
        ServiceChargeRates = 4,
        ContractEmployeeStatistics = 5,
        EmployeeStatus = 6,
        EmployeeTotalSalaries = 7
    }
}

namespace Models.ConsolidatedDashboard.Payroll
{
    /// <summary>The salary statistics filter of the dashboard, on one branch's database. Partial.</summary>
    public partial class EmployeeSalaryStatisticsSearch : Models.Dashboard.Payroll.EmployeeSalaryStatisticsSearch
    {
        public int BranchCode { get; set; }
        public string BranchName { get; set; }
    }

    /// <summary>An employee's gross and net salary of the month, read from one branch's database. Partial.</summary>
    public partial class EmployeeSalaryStatisticsModel : Models.Dashboard.Payroll.EmployeeSalaryStatisticsModel
    {
    }
}
