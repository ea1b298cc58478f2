using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using BLL.Dashboard.Personnel;
using Dapper;
using Models.Base;

namespace BLL.Dashboard.Payroll
{
    /// <summary>
    /// What the payroll dashboards' repositories share: Dapper reads over SqlConnection, the names in the user's language
    /// and the employee columns of their lists (tables Employee, Section, Department as the personnel dashboards read them;
    /// the closed payroll is PayrollHistory: one row an employee a period).
    /// </summary>
    public abstract class PayrollDashboardRepository : BaseRepository
    {
        protected PayrollDashboardRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected string NameColumn(string alias) => alias + "." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name");

        protected string EmployeeColumns =>
            "e.EmployeeCode, e.EmpCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
            NameColumn("s") + " AS SectionName, e.DepartmentCode, " + NameColumn("d") + " AS DepartmentName";

        protected const string EmployeeTables = " Employee e LEFT JOIN Section s ON s.SectionCode = e.SectionCode LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode ";

        /// <summary>The user's employees (an empty list matches none) in the sections searched (all when none).</summary>
        protected static string OfUser(List<string> sections) =>
            " AND e.EmployeeCode IN @employees" + (sections.Count > 0 ? " AND e.SectionCode IN @sections" : "");

        protected static List<string> Strings(string codes) => PersonnelCodes.Strings(codes);

        protected static List<int> Ints(string codes) => PersonnelCodes.Ints(codes);

        protected List<T> Query<T>(string sql, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<T>(sql, parameters).ToList();
            }
        }
    }
}
