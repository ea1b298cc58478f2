using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Base.Enums;
using Models.Dashboard;
using Models.Dashboard.Personnel;

namespace BLL.Dashboard.Personnel
{
    /// <summary>The self-service requests shown on the dashboards (WF_MasterRequests), read with Dapper. Partial: other dashboards add their members.</summary>
    public partial class SelfServiceRequestsRepository : BaseRepository
    {
        public SelfServiceRequestsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The employees of the sections (and among the employees) of the search that have academic requests, with their number:
        /// of the search's request type, else of every request type set up as academic (ConfigParameter category AcademicRequests).
        /// </summary>
        public List<EmployeeDashboardModel> GetAcademicRequestsEmployees(DashboardModelSearch search)
        {
            var sections = (search.SectionCodes ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            var employees = (search.EmployeeCodes ?? string.Empty).Split(',').Select(s => int.TryParse(s.Trim(), out int code) ? code : (int?)null)
                .Where(c => c.HasValue).Select(c => c.Value).ToList();
            string name = LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name";
            string sectionName = LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>(
                    "SELECT e.EmployeeCode, e." + name + " AS EmployeeName, e.SectionCode, " + sectionName + " AS SectionName, COUNT(r.MasterRequestCode) AS RequestsCount " +
                    "FROM WF_MasterRequests r INNER JOIN Employee e ON e.EmployeeCode = r.EmployeeCode LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                    "WHERE e.SectionCode IN @sections " + (employees.Count > 0 ? "AND e.EmployeeCode IN @employees " : "") +
                    "AND (r.RequestTypeCode = @requestTypeId OR (@requestTypeId IS NULL AND r.RequestTypeCode IN " +
                    "(SELECT RequestTypeId FROM ConfigParameter WHERE ConfigCategoryCode = @academic AND RequestTypeId IS NOT NULL))) " +
                    "GROUP BY e.EmployeeCode, e." + name + ", e.SectionCode, " + sectionName + " ORDER BY RequestsCount DESC",
                    new { sections, employees, requestTypeId = search.RequestTypeId, academic = (int)ConfigParameterCategory.AcademicRequests }).ToList();
            }
        }
    }
}
