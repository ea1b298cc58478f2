using System.Collections.Generic;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Payroll;

namespace BLL.Dashboard.Payroll
{
    /// <summary>
    /// The salary and promotion statistics of the payroll dashboard: the month's net salaries of the closed payroll
    /// (PayrollHistory) by department, and the promotions approved by HR (WF_PromotionRequest, HRApproval = 1, by EffectDate
    /// and PromotionReasonCode; reasons in PromotionReason) by department, with the employees behind each bar.
    /// </summary>
    public class EmployeeSalaryStatisticsRepository : PayrollDashboardRepository
    {
        public EmployeeSalaryStatisticsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string PromotionTables = "FROM WF_PromotionRequest p INNER JOIN" + EmployeeTables +
            "ON e.EmployeeCode = p.EmployeeCode LEFT JOIN PromotionReason r ON r.PromotionReasonCode = p.PromotionReasonCode ";

        private static string PromotionFilter(List<int> reasons, List<string> departments) =>
            "WHERE p.HRApproval = 1 AND p.EffectDate >= @fromDate AND p.EffectDate <= @toDate" +
            (reasons.Count > 0 ? " AND p.PromotionReasonCode IN @reasons" : "") + (departments.Count > 0 ? " AND e.DepartmentCode IN @departments" : "");

        /// <summary>The month's net salaries of the user's employees, summed by department.</summary>
        public List<ChartModel> GetEmployeeSalaryStatistics(DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            return Query<ChartModel>("SELECT e.DepartmentCode AS Code, " + NameColumn("d") + " AS FieldName, ISNULL(SUM(h.NetSalary), 0) AS Value " +
                "FROM PayrollHistory h INNER JOIN" + EmployeeTables + "ON e.EmployeeCode = h.EmployeeCode WHERE h.PYear = @year AND h.Period = @month" + OfUser(sections) +
                " GROUP BY e.DepartmentCode, " + NameColumn("d") + " ORDER BY e.DepartmentCode",
                new { year = search.Year, month = search.Month, employees = Ints(search.EmployeeCodes), sections });
        }

        /// <summary>The user's employees with their gross and net salary of the month, of the department clicked (all when none).</summary>
        public List<EmployeeSalaryStatisticsModel> GetStatusEmployeesSalaryDetials(EmployeeSalaryStatisticsSearch search)
        {
            var sections = Strings(search.SectionCodes);
            return Query<EmployeeSalaryStatisticsModel>("SELECT " + EmployeeColumns + ", h.GrossSalary, h.NetSalary " +
                "FROM PayrollHistory h INNER JOIN" + EmployeeTables + "ON e.EmployeeCode = h.EmployeeCode WHERE h.PYear = @year AND h.Period = @month" + OfUser(sections) +
                (string.IsNullOrEmpty(search.DepartmentCode) ? "" : " AND e.DepartmentCode = @departmentCode") + " ORDER BY e.EmployeeCode",
                new { year = search.Year, month = search.Month, employees = Ints(search.EmployeeCodes), sections, departmentCode = search.DepartmentCode });
        }

        /// <summary>The promotions of the user's employees in the date range, of the reasons picked, counted by department.</summary>
        public List<ChartModel> GetDepartmentPromotionStatistics(DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            var reasons = Ints(search.SrcPromotionReasons);
            return Query<ChartModel>("SELECT e.DepartmentCode AS Code, " + NameColumn("d") + " AS FieldName, COUNT(*) AS Value " + PromotionTables +
                PromotionFilter(reasons, new List<string>()) + OfUser(sections) + " GROUP BY e.DepartmentCode, " + NameColumn("d") + " ORDER BY e.DepartmentCode",
                new { fromDate = search.FromDate, toDate = search.ToDate, reasons, employees = Ints(search.EmployeeCodes), sections });
        }

        /// <summary>The promotions behind the chart: of the departments picked (all when none).</summary>
        public List<EmployeePromotionStatisticsModel> GetEmployeePromotionStatistics(DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            var reasons = Ints(search.SrcPromotionReasons);
            var departments = Strings(search.SrcDepartmentCodes);
            return Query<EmployeePromotionStatisticsModel>("SELECT " + EmployeeColumns + ", p.PromotionRequestCode, p.EffectDate, " + NameColumn("r") + " AS PromotionReasonName " +
                PromotionTables + PromotionFilter(reasons, departments) + OfUser(sections) + " ORDER BY p.EffectDate, e.EmployeeCode",
                new { fromDate = search.FromDate, toDate = search.ToDate, reasons, departments, employees = Ints(search.EmployeeCodes), sections });
        }
    }
}
