using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using SharedKernel;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// Base of the consolidated dashboard lists: each reads the database of the one branch clicked (the branch's
    /// ServerName/DatabaseName, found in the client's branches of the application database).
    /// </summary>
    public abstract class ConsolidatedBranchRepositoryBase
    {
        protected string AppConnectionString { get; }
        protected string BranchAppConnection { get; }
        protected string ClientCode { get; }
        protected Languages Language { get; }

        protected ConsolidatedBranchRepositoryBase(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
        {
            AppConnectionString = appConnectionString;
            BranchAppConnection = branchAppConnection;
            ClientCode = clientCode;
            Language = language;
        }

        /// <summary>The connection string of the branch's database.</summary>
        protected string BranchConnection(int branchCode)
        {
            var branch = new BranchRepository(AppConnectionString, ClientCode, Language).GetById(branchCode);
            return ConnectionStringData.GetConnectionString(null, branch.ServerName, branch.DatabaseName);
        }

        protected string NameColumn(string alias) => alias + "." + (Language == Languages.Arabic ? "Arabic_Name" : "Name");

        protected List<T> Query<T>(int branchCode, string sql, object parameters)
        {
            using (var connection = new SqlConnection(BranchConnection(branchCode)))
                return connection.Query<T>(sql, parameters).ToList();
        }

        /// <summary>One bar per branch compared (in the order given, unknown branches left out): the value the function reads from the branch's database.</summary>
        protected List<Models.ConsolidatedDashboard.ChartModel> ChartBranches(IEnumerable<int> branchCodes, System.Func<string, decimal> value)
        {
            var result = new List<Models.ConsolidatedDashboard.ChartModel>();
            if (branchCodes == null)
                return result;
            var branches = new BranchRepository(AppConnectionString, ClientCode, Language).GetAll();
            foreach (var branchCode in branchCodes.Distinct())
            {
                var branch = branches.FirstOrDefault(p => p.BranchCode == branchCode);
                if (branch == null)
                    continue;
                result.Add(new Models.ConsolidatedDashboard.ChartModel
                {
                    FieldCode = branchCode,
                    Code = branchCode.ToString(),
                    FieldName = Language == Languages.Arabic && !string.IsNullOrEmpty(branch.NameAr) ? branch.NameAr : branch.Name,
                    Value = value(ConnectionStringData.GetConnectionString(null, branch.ServerName, branch.DatabaseName))
                });
            }
            return result;
        }

        protected static decimal Scalar(string connectionString, string sql, object parameters)
        {
            using (var connection = new SqlConnection(connectionString))
                return connection.ExecuteScalar<decimal?>(sql, parameters) ?? 0;
        }

        /// <summary>The filter of the central division, department, section and position codes (each when given) on the employee e.</summary>
        protected const string CentralFilter =
            "AND (ISNULL(@divisionCode, '') = '' OR e.DivisionCode IN (SELECT x.DivisionCode FROM Division x WHERE x.CentralCode = @divisionCode)) " +
            "AND (ISNULL(@departmentCode, '') = '' OR e.DepartmentCode IN (SELECT x.DepartmentCode FROM Department x WHERE x.CentralCode = @departmentCode)) " +
            "AND (ISNULL(@sectionCode, '') = '' OR e.SectionCode IN (SELECT x.SectionCode FROM Section x WHERE x.CentralCode = @sectionCode)) " +
            "AND (ISNULL(@positionCode, '') = '' OR e.PositionCode IN (SELECT x.PositionCode FROM Position x WHERE x.CentralCode = @positionCode)) ";

        /// <summary>The rows of a dashboard repository as the consolidated model that extends theirs (same-named members copied).</summary>
        protected static List<T> As<T>(IEnumerable rows) where T : new()
        {
            var result = new List<T>();
            foreach (var row in rows)
            {
                var item = new T();
                foreach (var property in row.GetType().GetProperties().Where(p => p.CanRead))
                {
                    var target = typeof(T).GetProperty(property.Name);
                    if (target != null && target.CanWrite && target.PropertyType.IsAssignableFrom(property.PropertyType))
                        target.SetValue(item, property.GetValue(row));
                }
                result.Add(item);
            }
            return result;
        }
    }
}

namespace BLL.ConsolidatedDashboard.Personnel
{
    using Models.ConsolidatedDashboard.Personnel;

    /// <summary>Who attended on a day in the branch's database (the personnel dashboard's query run there).</summary>
    public partial class DailyAttandanceRepository : ConsolidatedBranchRepositoryBase
    {
        public DailyAttandanceRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        public List<EmployeeDashboardModel> GetDailyAttandanceEmployees(DailyAttandanceSearch search)
        {
            var repo = new BLL.Dashboard.Personnel.DailyAttandanceRepository(BranchConnection(search.BranchCode), Language);
            return As<EmployeeDashboardModel>(repo.GetDailyAttandanceEmployees(search));
        }
    }

    /// <summary>The employees of the branch's sections with their HR status (the personnel dashboard's query run there).</summary>
    public partial class EmployeeStatisticsRepository : ConsolidatedBranchRepositoryBase
    {
        public EmployeeStatisticsRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        public List<EmployeeDashboardModel> GetStatusEmployeesDetials(DashboardModelSearch search)
        {
            var repo = new BLL.Dashboard.Personnel.EmployeeStatisticsRepository(BranchConnection(search.BranchCode), Language);
            return As<EmployeeDashboardModel>(repo.GetStatusEmployeesDetials(search));
        }
    }

    /// <summary>The branch's active employees of the division, department, section and position clicked (each when given).</summary>
    public partial class EmployeeDistributionRepository : ConsolidatedBranchRepositoryBase
    {
        public EmployeeDistributionRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        /// <summary>countryCode: the current country, kept for the caller's form; the branch's employees are not filtered by it.</summary>
        public List<EmployeeDashboardModel> GetEmployeeDistributionDetails(int branchCode, string divisionCode, string departmentCode, string sectionCode,
            string positionCode, string countryCode)
        {
            return Query<EmployeeDashboardModel>(branchCode,
                "SELECT e.EmployeeCode, e." + (Language == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
                NameColumn("s") + " AS SectionName, e.DepartmentCode, " + NameColumn("d") + " AS DepartmentName, " + NameColumn("v") + " AS DivisionName, " +
                NameColumn("p") + " AS PositionName FROM Employee e LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                "LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode LEFT JOIN Division v ON v.DivisionCode = e.DivisionCode " +
                "LEFT JOIN Position p ON p.PositionCode = e.PositionCode WHERE e.Active = 1 " + CentralFilter + "ORDER BY e.EmployeeCode", new { divisionCode, departmentCode, sectionCode, positionCode });
        }
    }
}

namespace BLL.ConsolidatedDashboard.Payroll
{
    using Models.ConsolidatedDashboard.Payroll;
    using Models.ConsolidatedDashboard.Personnel;

    /// <summary>The employees' gross and net salary of the month in the branch's database (the payroll dashboard's query run there).</summary>
    public partial class EmployeeSalaryStatisticsRepository : ConsolidatedBranchRepositoryBase
    {
        public EmployeeSalaryStatisticsRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        public List<EmployeeSalaryStatisticsModel> GetStatusEmployeesSalaryDetials(EmployeeSalaryStatisticsSearch search)
        {
            var repo = new BLL.Dashboard.Payroll.EmployeeSalaryStatisticsRepository(BranchConnection(search.BranchCode), Language);
            return As<EmployeeSalaryStatisticsModel>(repo.GetStatusEmployeesSalaryDetials(search));
        }
    }

    /// <summary>
    /// The branch's employees of the division, department, section and position clicked (each when given) with their net
    /// salary of the payroll year and month (the whole year when no month) from PayrollHistory.
    /// </summary>
    public partial class EmployeesCostDistributionRepository : ConsolidatedBranchRepositoryBase
    {
        public EmployeesCostDistributionRepository(string appConnectionString, string branchAppConnection, string clientCode, Languages language)
            : base(appConnectionString, branchAppConnection, clientCode, language)
        {
        }

        public List<EmployeeDashboardModel> GetEmployeeCostDistributionDetails(DashboardModelSearch search)
        {
            string employeeName = "e." + (Language == Languages.Arabic ? "Arabic_Name" : "English_Name");
            return Query<EmployeeDashboardModel>(search.BranchCode,
                "SELECT e.EmployeeCode, " + employeeName + " AS EmployeeName, e.SectionCode, " + NameColumn("s") + " AS SectionName, e.DepartmentCode, " +
                NameColumn("d") + " AS DepartmentName, ISNULL(SUM(h.NetSalary), 0) AS Salary " +
                "FROM PayrollHistory h INNER JOIN Employee e ON e.EmployeeCode = h.EmployeeCode LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                "LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode WHERE h.PYear = @year AND (@month IS NULL OR h.Period = @month) " + CentralFilter +
                "GROUP BY e.EmployeeCode, " + employeeName + ", e.SectionCode, " + NameColumn("s") + ", e.DepartmentCode, " + NameColumn("d") + " ORDER BY e.EmployeeCode",
                new { year = search.Year, month = search.Month, divisionCode = search.DivisionCode, departmentCode = search.DepartmentCode, sectionCode = search.SectionCode, positionCode = search.PositionCode });
        }
    }
}
