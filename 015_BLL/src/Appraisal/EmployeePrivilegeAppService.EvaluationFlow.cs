using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace BLL.Appraisal
{
    public partial interface IEmployeePrivilegeAppService
    {
        List<int> GetSupervisorPrivilegEmployeeLst(int employeeCode);
    }

    public partial class EmployeePrivilegeAppService
    {
        /// <summary>The employees the supervisor evaluates: every employee of his whole sections and the employees picked for him.</summary>
        public List<int> GetSupervisorPrivilegEmployeeLst(int employeeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT e.EmployeeCode FROM Employee e INNER JOIN SupervisorPrivilegeSection s ON s.SectionCode = e.SectionCode " +
                    "WHERE s.EmployeeCode = @employeeCode AND s.AllEmployee = 1 UNION SELECT EmployeeCode FROM SupervisorPrivilegeEmployee WHERE SupervisorCode = @employeeCode",
                    new { employeeCode }).ToList();
            }
        }
    }
}
