using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard.Personnel;

namespace BLL.Dashboard.Personnel
{
    /// <summary>The employees behind the qualifications chart of the personnel dashboard, read with Dapper. Partial.</summary>
    public partial class QualificationRepository : BaseRepository
    {
        public QualificationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The active employees who hold the qualification.</summary>
        public List<EmployeeDashboardModel> GetQualifications(int qualificationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>(
                    "SELECT DISTINCT e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
                    (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS SectionName, q.QualificationCode, " +
                    (LanguageId == Languages.Arabic ? "ql.Arabic_Name" : "ql.Name") + " AS QualificationName " +
                    "FROM EmployeeQualification q INNER JOIN Employee e ON e.EmployeeCode = q.EmployeeCode LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                    "LEFT JOIN Qualification ql ON ql.QualificationCode = q.QualificationCode " +
                    "WHERE e.Active = 1 AND q.QualificationCode = @qualificationCode ORDER BY e.EmployeeCode", new { qualificationCode }).ToList();
            }
        }
    }
}
