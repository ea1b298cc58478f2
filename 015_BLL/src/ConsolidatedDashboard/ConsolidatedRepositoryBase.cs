using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.ConsolidatedDashboard;
using SharedKernel;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// Base of the consolidated reports: runs one query on the database of each chosen branch of the client (the
    /// branch's ServerName/DatabaseName) and returns the rows of all of them, each stamped with its branch.
    /// </summary>
    public abstract class ConsolidatedRepositoryBase
    {
        protected string AppConnectionString { get; }
        protected string BranchAppConnection { get; }
        protected string ClientCode { get; }
        protected Languages Language { get; }

        protected ConsolidatedRepositoryBase(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
        {
            AppConnectionString = appConnectionString;
            BranchAppConnection = branchAppConnection;
            ClientCode = clientCode;
            Language = language;
        }

        /// <summary>The name column of the table aliased so, in the repository's language.</summary>
        protected string NameColumn(string alias) => alias + "." + (Language == Languages.Arabic ? "Arabic_Name" : "Name");

        /// <summary>The employee's name column (alias e), in the repository's language.</summary>
        protected string EmployeeNameColumn => Language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name";

        protected List<T> QueryBranches<T>(IEnumerable<int> branchCodes, string sql, object parameters) where T : ConsolidatedBranchRowModel
        {
            var result = new List<T>();
            if (branchCodes == null)
                return result;
            var branches = new BranchRepository(AppConnectionString, ClientCode, Language).GetAll();
            foreach (var branchCode in branchCodes.Distinct())
            {
                var branch = branches.FirstOrDefault(p => p.BranchCode == branchCode);
                if (branch == null)
                    continue;
                using (var connection = new SqlConnection(ConnectionStringData.GetConnectionString(null, branch.ServerName, branch.DatabaseName)))
                {
                    var rows = connection.Query<T>(sql, parameters).ToList();
                    rows.ForEach(p =>
                    {
                        p.BranchCode = branchCode;
                        p.BranchName = branch.Name;
                    });
                    result.AddRange(rows);
                }
            }
            return result;
        }
    }

    /// <summary>The consolidated total salaries report: each department's payroll total of the month.</summary>
    public partial class TotalSalariesReportRepository : ConsolidatedRepositoryBase
    {
        public TotalSalariesReportRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        /// <summary>The departments' totals of the payroll month; reportType 1 totals the net salaries, any other the gross.</summary>
        public List<DepartmentTotalSalariesReportModel> GetAllDepartmentTotalSalariesReport(int year, int month, List<int> branchCodes, int reportType)
        {
            string column = reportType == 1 ? "p.NetSalary" : "p.GrossSalary";
            return QueryBranches<DepartmentTotalSalariesReportModel>(branchCodes,
                "SELECT p.DepartmentCode, " + NameColumn("d") + " AS DepartmentName, COUNT(DISTINCT p.EmployeeCode) AS EmployeesCount, ISNULL(SUM(" + column + "), 0) AS TotalSalaries " +
                "FROM PayrollHistory p LEFT JOIN Department d ON d.DepartmentCode = p.DepartmentCode WHERE p.PYear = @year AND p.Period = @month " +
                "GROUP BY p.DepartmentCode, " + NameColumn("d") + " ORDER BY p.DepartmentCode", new { year, month });
        }
    }

    /// <summary>The consolidated turnover report: each department's head count, hirings and resignations of the month.</summary>
    public partial class TurnOverReportRepository : ConsolidatedRepositoryBase
    {
        public TurnOverReportRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        public List<TurnOverDepartmentReportModel> GetTurnOverReport(int year, int month, List<int> branchCodes)
        {
            var startDate = new DateTime(year, month, 1);
            var endDate = startDate.AddMonths(1).AddDays(-1);
            var rows = QueryBranches<TurnOverDepartmentReportModel>(branchCodes,
                "SELECT e.DepartmentCode, " + NameColumn("d") + " AS DepartmentName, " +
                "SUM(CASE WHEN e.HiringDate < @startDate AND (e.ResignationDate IS NULL OR e.ResignationDate >= @startDate) THEN 1 ELSE 0 END) AS EmployeesAtStart, " +
                "SUM(CASE WHEN e.HiringDate BETWEEN @startDate AND @endDate THEN 1 ELSE 0 END) AS HiredCount, " +
                "SUM(CASE WHEN e.ResignationDate BETWEEN @startDate AND @endDate THEN 1 ELSE 0 END) AS ResignedCount " +
                "FROM Employee e LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
                "WHERE e.HiringDate <= @endDate AND (e.ResignationDate IS NULL OR e.ResignationDate >= @startDate) " +
                "GROUP BY e.DepartmentCode, " + NameColumn("d") + " ORDER BY e.DepartmentCode", new { startDate, endDate });
            rows.ForEach(p => p.TurnOverRate = TurnOverRate(p.EmployeesAtStart, p.HiredCount, p.ResignedCount));
            return rows;
        }

        /// <summary>Resignations per hundred of the average of the head counts at the start and at the end of the month.</summary>
        public static decimal TurnOverRate(int employeesAtStart, int hired, int resigned)
        {
            decimal average = (employeesAtStart + (employeesAtStart + hired - resigned)) / 2m;
            return average <= 0 ? 0 : Math.Round(resigned * 100m / average, 2);
        }
    }

    /// <summary>The consolidated monthly cost report: each department's payroll cost of the period.</summary>
    public partial class EmployeeMonthlyCostReportRepository : ConsolidatedRepositoryBase
    {
        public EmployeeMonthlyCostReportRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        /// <summary>The departments' payroll cost of the year's period (all periods of the year when period is 0); reportId is the report shown, the data is the same.</summary>
        public List<EmployeeMonthlyCostReportModel> GetEmployeeMonthlyCostReport(int year, int period, List<int> branchCodes, int reportId)
        {
            return QueryBranches<EmployeeMonthlyCostReportModel>(branchCodes,
                "SELECT p.DepartmentCode, " + NameColumn("d") + " AS DepartmentName, COUNT(DISTINCT p.EmployeeCode) AS EmployeesCount, " +
                "ISNULL(SUM(p.GrossSalary), 0) AS GrossSalary, ISNULL(SUM(p.NetSalary), 0) AS NetSalary " +
                "FROM PayrollHistory p LEFT JOIN Department d ON d.DepartmentCode = p.DepartmentCode WHERE p.PYear = @year AND (@period = 0 OR p.Period = @period) " +
                "GROUP BY p.DepartmentCode, " + NameColumn("d") + " ORDER BY p.DepartmentCode", new { year, period });
        }
    }

    /// <summary>The consolidated hirings and resignations report.</summary>
    public partial class HiringAndResignationReportRepository : ConsolidatedRepositoryBase
    {
        /// <summary>The report of the hirings; any other report id lists the resignations.</summary>
        public const int HiringReport = 1;

        public HiringAndResignationReportRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        public List<HiringAndResignationReportModel> GetHiringAndResignationReport(DateTime dateFrom, DateTime dateTo, List<int> branchCodes, int reportId)
        {
            string dateColumn = reportId == HiringReport ? "e.HiringDate" : "e.ResignationDate";
            return QueryBranches<HiringAndResignationReportModel>(branchCodes,
                "SELECT e.EmployeeCode, " + EmployeeNameColumn + " AS EmployeeName, " + NameColumn("d") + " AS DepartmentName, " + NameColumn("p") + " AS PositionName, " +
                "e.HiringDate, e.ResignationDate FROM Employee e LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
                "LEFT JOIN Position p ON p.PositionCode = e.PositionCode WHERE " + dateColumn + " BETWEEN @dateFrom AND @dateTo ORDER BY e.EmployeeCode",
                new { dateFrom, dateTo });
        }
    }
}
