using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The fixed vacation replacements of the employees (table WF_ReplacementEmployee), read with Dapper.</summary>
    public partial class ReplacementEmployeeRepository : BaseRepository
    {
        public ReplacementEmployeeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The active employees set as replacements of the employee, and the replacement already chosen
        /// (replacementEmployeeCode) when it is one of them or no list is set.
        /// </summary>
        public List<ReplacementEmployeeModel> GetEmployeesReplacement(int? employeeCode, int replacementEmployeeCode)
        {
            var nameColumn = LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReplacementEmployeeModel>("SELECT e.EmployeeCode, " + nameColumn + " AS Name, e.English_Name, e.Arabic_Name FROM WF_ReplacementEmployee r " +
                    "INNER JOIN Employee e ON e.EmployeeCode = r.ReplacementEmployeeCode WHERE r.EmployeeCode = @employeeCode AND ISNULL(e.Active, 0) = 1 " +
                    "ORDER BY CASE WHEN e.EmployeeCode = @replacementEmployeeCode THEN 0 ELSE 1 END, e.EmployeeCode",
                    new { employeeCode = employeeCode.GetValueOrDefault(), replacementEmployeeCode }).ToList();
            }
        }
    }
}
