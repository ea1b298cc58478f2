using System.Collections.Generic;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Payroll;

namespace BLL.Dashboard.Payroll
{
    /// <summary>
    /// The salary cost of the closed payroll (PayrollHistory) distributed over the organization: by division (level 1),
    /// department (2) or section (3) of the employees, of a year's period (the whole year when none); the total (gross)
    /// salaries, or else the net ones. Only the employees the user sees with the full option count.
    /// </summary>
    public class EmployeesCostDistributionRepository : PayrollDashboardRepository
    {
        public EmployeesCostDistributionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private static string SalaryColumn(bool isTotalSalary) => isTotalSalary ? "h.GrossSalary" : "h.NetSalary";

        private static string LevelColumn(int level) => level == 1 ? "e.DivisionCode" : level == 2 ? "e.DepartmentCode" : "e.SectionCode";

        private string LevelName(int level) => NameColumn(level == 1 ? "v" : level == 2 ? "d" : "s");

        private const string CostTables = "FROM PayrollHistory h INNER JOIN" + EmployeeTables + "ON e.EmployeeCode = h.EmployeeCode LEFT JOIN Division v ON v.DivisionCode = e.DivisionCode ";

        /// <summary>The cost of each group of the level, at the user's locations (the current one when none).</summary>
        public List<ChartModel> GetEmployeesCostDistributionStatistics(string employeeCodeFullOption, string employeeCode, int distributionLevel, int? locationCode,
            int pYear, int? period, bool isTotalSalary, string userLocationList) =>
            Statistics(employeeCodeFullOption, employeeCode, distributionLevel, locationCode, pYear, period, isTotalSalary, userLocationList, null, null);

        /// <summary>The same inside the group clicked: drillDownFlag is the clicked group's level, code its code (fieldCode when no code is sent).</summary>
        public List<ChartModel> GetEmployeesCostDistributionStatistics(string employeeCodeFullOption, string employeeCode, int distributionLevel, int? locationCode,
            int pYear, int? period, int drillDownFlag, int fieldCode, string code, bool isTotalSalary, string userLocationList) =>
            Statistics(employeeCodeFullOption, employeeCode, distributionLevel, locationCode, pYear, period, isTotalSalary, userLocationList,
                drillDownFlag, string.IsNullOrEmpty(code) ? fieldCode.ToString() : code);

        private List<ChartModel> Statistics(string employeeCodeFullOption, string employeeCode, int level, int? locationCode, int year, int? period,
            bool isTotalSalary, string userLocationList, int? parentLevel, string parentCode)
        {
            var locations = Ints(userLocationList);
            return Query<ChartModel>("SELECT " + LevelColumn(level) + " AS Code, " + LevelName(level) + " AS FieldName, ISNULL(SUM(" + SalaryColumn(isTotalSalary) + "), 0) AS Value " +
                CostTables + "WHERE h.PYear = @year AND (@period IS NULL OR h.Period = @period) AND e.EmployeeCode IN @fullOption AND e.EmployeeCode IN @employees" +
                (locations.Count > 0 ? " AND h.LocationCode IN @locations" : " AND (@locationCode IS NULL OR h.LocationCode = @locationCode)") +
                (parentLevel.HasValue ? " AND " + LevelColumn(parentLevel.Value) + " = @parentCode" : "") +
                " GROUP BY " + LevelColumn(level) + ", " + LevelName(level) + " ORDER BY " + LevelColumn(level),
                new { year, period, fullOption = Ints(employeeCodeFullOption), employees = Ints(employeeCode), locations, locationCode, parentCode });
        }

        /// <summary>The employees of the section (all sections when none) with their cost of the period.</summary>
        public List<EmployeesCostDistributionModel> GetEmployeesCostDistributionDetails(string sectionCode, int year, int? period, bool isTotalSalary, List<int> employeesCodes)
        {
            return Query<EmployeesCostDistributionModel>("SELECT " + EmployeeColumns + ", ISNULL(SUM(" + SalaryColumn(isTotalSalary) + "), 0) AS Salary " + CostTables +
                "WHERE h.PYear = @year AND (@period IS NULL OR h.Period = @period) AND e.EmployeeCode IN @employeesCodes" +
                (string.IsNullOrEmpty(sectionCode) ? "" : " AND e.SectionCode = @sectionCode") +
                " GROUP BY e.EmployeeCode, e.EmpCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + ", e.SectionCode, " + NameColumn("s") +
                ", e.DepartmentCode, " + NameColumn("d") + " ORDER BY e.EmployeeCode",
                new { year, period, employeesCodes = employeesCodes ?? new List<int>(), sectionCode = sectionCode?.Trim() });
        }
    }
}
