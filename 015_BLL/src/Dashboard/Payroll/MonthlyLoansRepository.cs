using System.Collections.Generic;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Payroll;

namespace BLL.Dashboard.Payroll
{
    /// <summary>
    /// The loans of the payroll dashboard: the loan requests approved by HR (WF_LoanRequest, HRApproval = 1) whose deduction
    /// starts in the payroll year/period (PYear, Period), by month, and the loans of one month.
    /// </summary>
    public class MonthlyLoansRepository : PayrollDashboardRepository
    {
        public MonthlyLoansRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string LoanTables = "FROM WF_LoanRequest l INNER JOIN" + EmployeeTables + "ON e.EmployeeCode = l.EmployeeId ";

        /// <summary>The year's approved loan amounts of the user's employees, summed by period (FieldCode = the period).</summary>
        public List<ChartModel> GetMonthlyLoansStatistics(DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            return Query<ChartModel>("SELECT l.Period AS FieldCode, CAST(l.Period AS nvarchar(2)) AS FieldName, ISNULL(SUM(l.LoanAmount), 0) AS Value " + LoanTables +
                "WHERE l.HRApproval = 1 AND l.PYear = @year" + OfUser(sections) + " GROUP BY l.Period ORDER BY l.Period",
                new { year = search.Year, employees = Ints(search.EmployeeCodes), sections });
        }

        /// <summary>The approved loans of the user's employees of the year's period (the whole year when no period).</summary>
        public List<MonthlyLoansModel> GetMonthlyLoansDetails(DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            return Query<MonthlyLoansModel>("SELECT " + EmployeeColumns + ", l.LoanRequestId, " + NameColumn("t") + " AS LoanType, l.LoanAmount, l.NumberOfInstallments, l.PYear, l.Period " +
                LoanTables + "LEFT JOIN WF_LoanType t ON t.LoanTypeCode = l.LoanTypeCode WHERE l.HRApproval = 1 AND l.PYear = @year AND (@month IS NULL OR l.Period = @month)" +
                OfUser(sections) + " ORDER BY l.Period, e.EmployeeCode",
                new { year = search.Year, month = search.Month, employees = Ints(search.EmployeeCodes), sections });
        }
    }
}
