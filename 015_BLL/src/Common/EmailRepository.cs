using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Common
{
    /// <summary>
    /// The employees' e-mail addresses (the Employee table on SQL Server), read and written with Dapper.
    /// </summary>
    public class EmailRepository : BaseRepository
    {
        public EmailRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The employees of a section (every employee when no section is given) with their e-mail.
        /// </summary>
        public List<EmployeeEmailModel> GetAll(string sectionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeEmailModel>(
                    "SELECT EmployeeCode, EmployeeCode AS EmpCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, SectionCode, Email " +
                    "FROM Employee WHERE (@sectionCode IS NULL OR @sectionCode = '' OR SectionCode = @sectionCode) ORDER BY EmployeeCode",
                    new { sectionCode }).ToList();
            }
        }

        public void Editmail(int employeeCode, string email)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE Employee SET Email = @email WHERE EmployeeCode = @employeeCode", new { employeeCode, email });
            }
        }
    }
}
