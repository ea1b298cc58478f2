using System.Collections.Generic;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Payroll;

namespace BLL.Dashboard.Payroll
{
    /// <summary>
    /// The end of service awards of the payroll dashboard (table EndOfService: EmployeeCode, PYear, Period, EndOfServiceDate,
    /// Amount; one row an award paid in a payroll period), by month of the year, and the awards of one month.
    /// </summary>
    public class EmployeeEndOfServiceRepository : PayrollDashboardRepository
    {
        public EmployeeEndOfServiceRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string EndOfServiceTables = "FROM EndOfService o INNER JOIN" + EmployeeTables + "ON e.EmployeeCode = o.EmployeeCode ";

        /// <summary>The year's end of service amounts of the user's employees, summed by period (FieldCode = the period).</summary>
        public List<ChartModel> GetEmployeeEndOfService(DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            return Query<ChartModel>("SELECT o.Period AS FieldCode, CAST(o.Period AS nvarchar(2)) AS FieldName, ISNULL(SUM(o.Amount), 0) AS Value " + EndOfServiceTables +
                "WHERE o.PYear = @year" + OfUser(sections) + " GROUP BY o.Period ORDER BY o.Period",
                new { year = search.Year, employees = Ints(search.EmployeeCodes), sections });
        }

        /// <summary>The end of service awards of the user's employees of the year's period.</summary>
        public List<EmployeeEndOfServiceModel> GetEmployeeEndOfServiceDetails(DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            return Query<EmployeeEndOfServiceModel>("SELECT " + EmployeeColumns + ", e.HiringDate, o.EndOfServiceDate, o.Amount " + EndOfServiceTables +
                "WHERE o.PYear = @year AND o.Period = @month" + OfUser(sections) + " ORDER BY e.EmployeeCode",
                new { year = search.Year, month = search.Month, employees = Ints(search.EmployeeCodes), sections });
        }
    }
}
