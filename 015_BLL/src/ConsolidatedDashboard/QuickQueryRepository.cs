using System;
using System.Collections.Generic;
using Models.Base;
using Models.ConsolidatedDashboard;
using BLL.ConsolidatedDashboard.Payroll;
using BLL.ConsolidatedDashboard.Personnel;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// The consolidated quick query: one figure per branch chosen, read from the branch's database, for the list picked
    /// (QuickQueryType). A period of null means the whole payroll year.
    /// </summary>
    public class QuickQueryRepository : ConsolidatedBranchRepositoryBase
    {
        public QuickQueryRepository(string appConnectionString, string clientCode, Languages language)
            : base(appConnectionString, appConnectionString, clientCode, language)
        {
        }

        private static DateTime PeriodEnd(int year, int? period) => period.HasValue ? new DateTime(year, period.Value, 1).AddMonths(1).AddDays(-1) : new DateTime(year, 12, 31);

        public List<ChartModel> GetEmployeeDistributionStatistics(List<int> branchCodes, string divisionCode, string departmentCode, string sectionCode, string countryCode) =>
            new EmployeeDistributionRepository(AppConnectionString, BranchAppConnection, ClientCode, Language)
                .GetEmployeeDistributionStatistics(branchCodes, divisionCode, departmentCode, sectionCode, null, countryCode);

        /// <summary>The employees of the central codes who registered an attendance (TimeCheckInOutPureData) in the period.</summary>
        public List<ChartModel> GetDailyAttandance(List<int> branchCodes, string divisionCode, string departmentCode, string sectionCode, int year, int? period, string countryCode)
        {
            var fromDate = new DateTime(year, period ?? 1, 1);
            var toDate = PeriodEnd(year, period);
            string positionCode = null;
            return ChartBranches(branchCodes, connection => Scalar(connection,
                "SELECT COUNT(DISTINCT t.EmployeeCode) FROM TimeCheckInOutPureData t INNER JOIN Employee e ON e.EmployeeCode = t.EmployeeCode " +
                "WHERE t.MyDate BETWEEN @fromDate AND @toDate AND ISNULL(t.Ignored, 0) = 0 " + CentralFilter,
                new { fromDate, toDate, divisionCode, departmentCode, sectionCode, positionCode }));
        }

        public List<ChartModel> GetEmployeesCostDistributionStatistics(List<int> branchCodes, string divisionCode, string departmentCode, string sectionCode, int year, int? period,
            string countryCode) =>
            new EmployeesCostDistributionRepository(AppConnectionString, BranchAppConnection, ClientCode, Language)
                .GetEmployeesCostDistributionStatistics(branchCodes, divisionCode, departmentCode, sectionCode, null, year, period, countryCode);

        /// <summary>The service charge amount shared out in the period (ServiceChargeRate).</summary>
        public List<ChartModel> GetServiceChargeRates(List<int> branchCodes, int year, int? period, string countryCode) =>
            ChartBranches(branchCodes, connection => Scalar(connection,
                "SELECT ISNULL(SUM(Amount), 0) FROM ServiceChargeRate WHERE PYear = @year AND (@period IS NULL OR Period = @period)", new { year, period }));

        /// <summary>The employees in service at the end of the period who work on a contract (Employee.ContractCode given).</summary>
        public List<ChartModel> ContractEmployeeStatistics(List<int> branchCodes, int year, int? period)
        {
            var periodEnd = PeriodEnd(year, period);
            return ChartBranches(branchCodes, connection => Scalar(connection,
                "SELECT COUNT(1) FROM Employee e WHERE e.ContractCode IS NOT NULL AND e.HiringDate <= @periodEnd AND (e.ResignationDate IS NULL OR e.ResignationDate > @periodEnd)",
                new { periodEnd }));
        }

        /// <summary>The employees in service at the end of the period.</summary>
        public List<ChartModel> GetEmployeeStatusStatistics(List<int> branchCodes, int year, int? period)
        {
            var periodEnd = PeriodEnd(year, period);
            return new EmployeeStatisticsRepository(AppConnectionString, BranchAppConnection, ClientCode, Language)
                .GetEmployeeStatistics(branchCodes, null, null, null, periodEnd.Month, periodEnd.Year, null);
        }

        /// <summary>The gross salaries of the closed payroll of the period (PayrollHistory).</summary>
        public List<ChartModel> GetEmployeeMonthlyCostTotalSalaries(List<int> branchCodes, int year, int? period) =>
            ChartBranches(branchCodes, connection => Scalar(connection,
                "SELECT ISNULL(SUM(GrossSalary), 0) FROM PayrollHistory WHERE PYear = @year AND (@period IS NULL OR Period = @period)", new { year, period }));
    }
}
