using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Personnel;

namespace BLL.Dashboard.Personnel
{
    public partial class SelfServiceRequestsRepository
    {
        /// <summary>
        /// The employees of the sections searched (among the user's employees) with their number of self-service requests
        /// (WF_MasterRequests) of the request type searched, every type when none.
        /// </summary>
        public List<EmployeeDashboardModel> GetSelfServiceRequestsEmployees(DashboardModelSearch search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes);
            string name = LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name";
            string sectionName = LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>(
                    "SELECT e.EmployeeCode, e." + name + " AS EmployeeName, e.SectionCode, " + sectionName + " AS SectionName, COUNT(r.MasterRequestCode) AS RequestsCount " +
                    "FROM WF_MasterRequests r INNER JOIN Employee e ON e.EmployeeCode = r.EmployeeCode LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                    "WHERE e.SectionCode IN @sections AND e.EmployeeCode IN @employees AND (@requestTypeId IS NULL OR r.RequestTypeCode = @requestTypeId) " +
                    "GROUP BY e.EmployeeCode, e." + name + ", e.SectionCode, " + sectionName + " ORDER BY RequestsCount DESC",
                    new { sections, employees, requestTypeId = search.RequestTypeId }).ToList();
            }
        }
    }
}
