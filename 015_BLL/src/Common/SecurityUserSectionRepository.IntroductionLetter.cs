using System.Data.SqlClient;
using Dapper;

namespace BLL.Common
{
    public partial class SecurityUserSectionRepository
    {
        /// <summary>The security user whose employee this is; 0 when the employee has no user.</summary>
        public int GetSecurityUserForEmp(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<int?>(
                    "SELECT TOP 1 SecurityUserCode FROM SecurityUser WHERE EmployeeCode = @employeeCode", new { employeeCode }) ?? 0;
            }
        }

        /// <summary>Whether the user is given the employee with the full option (SecurityUserEmployee.FullOption) at any location.</summary>
        public bool CheckIfSecUserHaveEmployeeFullOption(int userCode, int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM SecurityUserEmployee WHERE SecurityUserCode = @userCode AND EmployeeCode = @employeeCode AND ISNULL(FullOption, 0) = 1",
                    new { userCode, employeeCode }) > 0;
            }
        }
    }
}
