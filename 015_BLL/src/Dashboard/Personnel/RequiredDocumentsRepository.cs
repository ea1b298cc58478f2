using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Personnel;

namespace BLL.Dashboard.Personnel
{
    /// <summary>The employees who have not handed in a required document, for the personnel dashboard, read with Dapper. Partial.</summary>
    public partial class RequiredDocumentsRepository : BaseRepository
    {
        public RequiredDocumentsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>Each active employee of the sections searched (among the user's employees) with each required document type not in EmployeeRequiredDocument.</summary>
        public List<EmployeeDashboardModel> GetRequiredDocumentsEmployees(DashboardModelSearch search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes).Union(PersonnelCodes.Ints(search.EmployeeCodesFullOption)).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>(
                    "SELECT e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
                    (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS SectionName, t.RequiredDocumentTypeCode, " +
                    (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS RequiredDocumentTypeName " +
                    "FROM Employee e CROSS JOIN RequiredDocumentType t LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                    "WHERE e.Active = 1 AND e.SectionCode IN @sections AND e.EmployeeCode IN @employees AND NOT EXISTS " +
                    "(SELECT 1 FROM EmployeeRequiredDocument r WHERE r.EmployeeCode = e.EmployeeCode AND r.RequiredDocumentTypeCode = t.RequiredDocumentTypeCode) " +
                    "ORDER BY e.EmployeeCode, t.RequiredDocumentTypeCode", new { sections, employees }).ToList();
            }
        }
    }
}
