using System.Data;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.Dashboard.GoogleDashboard
{
    /// <summary>
    /// The general dashboard's payroll figures, read from the closed payroll of each period (table PayrollHistory:
    /// one row an employee a period with EmployeeCode, LocationCode, DivisionCode, PYear, Period, GrossSalary,
    /// NetSalary, Taxes, SocialInsuranceEmployee, SocialInsuranceCompany). A location code of 0 means every location.
    /// </summary>
    public class PayrollChartsRepository : BaseRepository
    {
        public PayrollChartsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn(string alias) => alias + "." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name");

        private const string OfLocation = " AND (@locationCode = 0 OR p.LocationCode = @locationCode)";

        public DataTable GetLocationsSalaries(int year, int month) =>
            Table("SELECT " + NameColumn("l") + " AS Location, SUM(p.NetSalary) AS NetSalary, SUM(p.GrossSalary) AS GrossSalary FROM PayrollHistory p " +
                  "INNER JOIN Location l ON l.LocationCode = p.LocationCode WHERE p.PYear = @year AND p.Period = @month GROUP BY " + NameColumn("l") + " ORDER BY 1",
                  new { year, month });

        public DataTable GetNetSalaryPerMonth(byte locationCode, int year) =>
            Table("SELECT CAST(p.PYear AS nvarchar(4)) + '/' + RIGHT('0' + CAST(p.Period AS nvarchar(2)), 2) AS YearMonth, SUM(p.NetSalary) AS NetSalary " +
                  "FROM PayrollHistory p WHERE p.PYear = @year" + OfLocation + " GROUP BY p.PYear, p.Period ORDER BY p.PYear, p.Period", new { locationCode, year });

        public DataTable GetDivisionsNetSalaries(byte locationCode, int year, int month) =>
            Table("SELECT " + NameColumn("d") + " AS Division, SUM(p.NetSalary) AS NetSalary FROM PayrollHistory p INNER JOIN Division d ON d.DivisionCode = p.DivisionCode " +
                  "WHERE p.PYear = @year AND p.Period = @month" + OfLocation + " GROUP BY " + NameColumn("d") + " ORDER BY 1", new { locationCode, year, month });

        public DataTable GetLocationsNetSalaries(int year, int month) =>
            Table("SELECT " + NameColumn("l") + " AS Location, SUM(p.NetSalary) AS NetSalary FROM PayrollHistory p INNER JOIN Location l ON l.LocationCode = p.LocationCode " +
                  "WHERE p.PYear = @year AND p.Period = @month GROUP BY " + NameColumn("l") + " ORDER BY 1", new { year, month });

        public int GetGrossSalaries(byte locationCode, int year, int month) => Sum("GrossSalary", locationCode, year, month);

        public int GetNetSalaries(byte locationCode, int year, int month) => Sum("NetSalary", locationCode, year, month);

        public int GetTaxes(byte locationCode, int year, int month) => Sum("Taxes", locationCode, year, month);

        public int GetSocialInsuranceEmployee(byte locationCode, int year, int month) => Sum("SocialInsuranceEmployee", locationCode, year, month);

        public int GetSocialInsuranceCompany(byte locationCode, int year, int month) => Sum("SocialInsuranceCompany", locationCode, year, month);

        /// <summary>The period's total of one of the columns above (the column name is one of this class's own, never a caller's).</summary>
        private int Sum(string column, byte locationCode, int year, int month)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return (int)connection.ExecuteScalar<decimal>("SELECT ISNULL(SUM(p." + column + "), 0) FROM PayrollHistory p WHERE p.PYear = @year AND p.Period = @month" + OfLocation,
                    new { locationCode, year, month });
            }
        }

        private DataTable Table(string sql, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(sql, parameters))
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }
    }
}
