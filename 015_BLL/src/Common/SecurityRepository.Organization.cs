using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The employees a user gets from the organization structure: those of the divisions, departments and
    /// sections the user's employee heads (ManagerCode), less the exclusions and plus the additions of table
    /// UserEmployeeOrganization.
    /// </summary>
    public partial class SecurityRepository
    {
        private const string HeadedEmployees =
            "SELECT e.EmployeeCode FROM Employee e JOIN Section s ON s.SectionCode = e.SectionCode LEFT JOIN Department d ON d.DepartmentCode = s.DepartmentCode " +
            "LEFT JOIN Division v ON v.DivisionCode = d.DivisionCode WHERE s.ManagerCode = @employeeCode OR d.ManagerCode = @employeeCode OR v.ManagerCode = @employeeCode";

        /// <summary>
        /// The employees of the organization units the employee heads.
        /// </summary>
        public List<int> GetUserEmployeePrivilage(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>(HeadedEmployees, new { employeeCode }).Distinct().ToList();
            }
        }

        /// <summary>
        /// The employees the user may act on through the organization structure, and their sections.
        /// </summary>
        public EmployeePrivilage GetUserSectionsEmployeePrivilage(LoggedUser user)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var employees = connection.Query<int>(
                    "SELECT EmployeeCode FROM (" + HeadedEmployees + ") h WHERE h.EmployeeCode NOT IN " +
                    "(SELECT EmployeeCode FROM UserEmployeeOrganization WHERE SecurityUserCode = @userCode AND IsExcluded = 1) " +
                    "UNION SELECT EmployeeCode FROM UserEmployeeOrganization WHERE SecurityUserCode = @userCode AND IsExcluded = 0",
                    new { employeeCode = user.EmployeeCode.GetValueOrDefault(), userCode = user.UserCode }).Distinct().ToList();

                var sections = employees.Count == 0 ? new List<string>() : connection.Query<string>(
                    "SELECT DISTINCT SectionCode FROM Employee WHERE EmployeeCode IN @employees AND SectionCode IS NOT NULL", new { employees }).ToList();

                return new EmployeePrivilage { UserEmployees = employees, UserSections = sections };
            }
        }
    }
}
