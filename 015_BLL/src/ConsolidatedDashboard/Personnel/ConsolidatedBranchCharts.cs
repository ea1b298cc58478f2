using System;
using System.Collections.Generic;
using System.Linq;
using Models.Base;
using Models.ConsolidatedDashboard;
using Models.ConsolidatedDashboard.Personnel;

namespace BLL.ConsolidatedDashboard.Personnel
{
    /// <summary>The consolidated charts of the personnel dashboard: one bar per branch compared, read from the branch's database.</summary>
    public partial class EmployeeDistributionRepository
    {
        /// <summary>The branch's active employees of the central division, department, section and position (each when given).</summary>
        public List<ChartModel> GetEmployeeDistributionStatistics(List<int> branchCodes, string divisionCode, string departmentCode, string sectionCode,
            string positionCode, string countryCode)
        {
            return ChartBranches(branchCodes, connection => Scalar(connection, "SELECT COUNT(1) FROM Employee e WHERE e.Active = 1 " + CentralFilter,
                new { divisionCode, departmentCode, sectionCode, positionCode }));
        }
    }

    public partial class DailyAttandanceRepository
    {
        /// <summary>
        /// The branch's employees (of the central career level, all when none) on a vacation of the central vacation type
        /// (VacationHistory, VacationType.CentralCode; all types when none) on any day of the dates searched.
        /// </summary>
        public List<ChartModel> GetDailyAttandance(DailyAttandanceSearch search)
        {
            return ChartBranches(search.SrchBranches, connection => Scalar(connection,
                "SELECT COUNT(DISTINCT v.EmployeeCode) FROM VacationHistory v INNER JOIN Employee e ON e.EmployeeCode = v.EmployeeCode " +
                "WHERE v.FromDate <= @toDate AND v.ToDate >= @fromDate " +
                "AND (@vacationCode IS NULL OR v.VacationCode IN (SELECT x.VacationCode FROM VacationType x WHERE x.CentralCode = @vacationCode)) " +
                "AND (@levelCode IS NULL OR e.LevelCode IN (SELECT x.LevelCode FROM Level x WHERE x.CentralCode = @levelCode))",
                new { fromDate = search.FromAttandanceDate.Date, toDate = search.ToAttandanceDate.Date, vacationCode = search.CentralVacationCode, levelCode = search.CentralCareerLevelCode }));
        }
    }

    public partial class EmployeeStatisticsRepository
    {
        /// <summary>The branch's employees in service at the end of the payroll month, of the HR status given (all when none).</summary>
        public List<ChartModel> GetEmployeeStatistics(List<int> branchCodes, string sectionCodes, string employeeCodes, int? employeeStatusId, int period, int year,
            string countryCode)
        {
            var monthEnd = new DateTime(year, period, 1).AddMonths(1).AddDays(-1);
            return ChartBranches(branchCodes, connection => Scalar(connection,
                "SELECT COUNT(1) FROM Employee e WHERE e.HiringDate <= @monthEnd AND (e.ResignationDate IS NULL OR e.ResignationDate > @monthEnd) " +
                "AND (@status IS NULL OR e.HRStatusCode = @status)", new { monthEnd, status = employeeStatusId }));
        }
    }

    /// <summary>The expiring and missed documents of one branch (lists) or of the branches compared (charts), by the dashboard's queries.</summary>
    public partial class ExpiryNotificationsRepository : ConsolidatedBranchRepositoryBase
    {
        public ExpiryNotificationsRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        private BLL.Dashboard.Personnel.ExpiryNotificationsRepository Branch(string connectionString) =>
            new BLL.Dashboard.Personnel.ExpiryNotificationsRepository(connectionString, Language);

        public List<ExpiryNotificationModel> GetExpiryNotifications(ExpiryNotificationSearch search) =>
            Stamp(As<ExpiryNotificationModel>(Branch(BranchConnection(search.BranchCode)).GetExpiryNotifications(search)), search.BranchCode);

        public List<ExpiryNotificationModel> GetMissedNotifications(ExpiryNotificationSearch search, string countryCode) =>
            Stamp(As<ExpiryNotificationModel>(Branch(BranchConnection(search.BranchCode)).GetMissedNotifications(search, countryCode)), search.BranchCode);

        /// <summary>Per branch: the documents of the category searched that expire between the dates.</summary>
        public List<ChartModel> GetExpiryNotificationsExpiredStatistics(ExpiryNotificationSearch search) =>
            ChartBranches(search.SrchBranches, connection => Branch(connection).GetExpiryNotificationsExpiredStatistics(search).Sum(p => p.Value));

        /// <summary>Per branch: the employees missing a document of the category searched.</summary>
        public List<ChartModel> GetExpiryNotificationsMissedStatistics(ExpiryNotificationSearch search, string countryCode) =>
            ChartBranches(search.SrchBranches, connection => Branch(connection).GetExpiryNotificationsMissedStatistics(search, countryCode).Sum(p => p.Value));

        private static List<ExpiryNotificationModel> Stamp(List<ExpiryNotificationModel> rows, int branchCode)
        {
            rows.ForEach(p => p.BranchCode = branchCode);
            return rows;
        }
    }
}

namespace BLL.ConsolidatedDashboard.Payroll
{
    using Models.ConsolidatedDashboard.Payroll;

    public partial class EmployeesCostDistributionRepository
    {
        /// <summary>Per branch: the net salaries of the payroll year's period (the whole year when none) of the central codes given.</summary>
        public List<ChartModel> GetEmployeesCostDistributionStatistics(List<int> branchCodes, string divisionCode, string departmentCode, string sectionCode,
            string positionCode, int year, int? period, string countryCode)
        {
            return ChartBranches(branchCodes, connection => Scalar(connection,
                "SELECT ISNULL(SUM(h.NetSalary), 0) FROM PayrollHistory h INNER JOIN Employee e ON e.EmployeeCode = h.EmployeeCode " +
                "WHERE h.PYear = @year AND (@period IS NULL OR h.Period = @period) " + CentralFilter,
                new { year, period, divisionCode, departmentCode, sectionCode, positionCode }));
        }
    }

    public partial class EmployeeSalaryStatisticsRepository
    {
        /// <summary>The month's net salaries of the branch searched, by department (the dashboard's chart run on the branch's database).</summary>
        public List<ChartModel> GetEmployeeSalaryStatistics(EmployeeSalaryStatisticsSearch search)
        {
            var repo = new BLL.Dashboard.Payroll.EmployeeSalaryStatisticsRepository(BranchConnection(search.BranchCode), Language);
            return As<ChartModel>(repo.GetEmployeeSalaryStatistics(search));
        }
    }

    /// <summary>The service charge of the payroll month per branch (ServiceChargeRate: PYear, Period, Rate, Amount).</summary>
    public partial class ServiceChargeRatesRepository : ConsolidatedBranchRepositoryBase
    {
        /// <summary>The type of the chart that shows the rate; any other shows the amount.</summary>
        public const int RateType = 1;

        public ServiceChargeRatesRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        public List<ChartModel> GetServiceChargeRates(List<int> branchCodes, int year, int period, int type)
        {
            string column = type == RateType ? "Rate" : "Amount";
            return ChartBranches(branchCodes, connection => Scalar(connection,
                "SELECT ISNULL(SUM(" + column + "), 0) FROM ServiceChargeRate WHERE PYear = @year AND Period = @period", new { year, period }));
        }
    }
}
