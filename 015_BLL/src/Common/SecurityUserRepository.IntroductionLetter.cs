using System.Data.SqlClient;
using Dapper;
using Models.Personal;

namespace BLL.Common
{
    public partial class SecurityUserRepository
    {
        /// <summary>The employee's hiring date (an empty employee when there is none).</summary>
        public EmployeeModel GetHiringDate(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeModel>(
                    "SELECT EmployeeCode, HiringDate FROM Employee WHERE EmployeeCode = @employeeCode", new { employeeCode }) ?? new EmployeeModel();
            }
        }
    }
}
