using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace BLL.Common
{
    /// <summary>The employees granted to a user at every location (table SecurityUserEmployee), for the payroll dashboard.</summary>
    public partial class SecurityRepository
    {
        public List<int> GetAllUserEmployees(int userCode) => UserEmployees(userCode, false);

        /// <summary>Those over whom the user has every right (FullOption).</summary>
        public List<int> GetAllUserEmployeesFullOption(int userCode) => UserEmployees(userCode, true);

        private List<int> UserEmployees(int userCode, bool fullOption)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT DISTINCT EmployeeCode FROM SecurityUserEmployee WHERE SecurityUserCode = @userCode" +
                    (fullOption ? " AND FullOption = 1" : "") + " ORDER BY EmployeeCode", new { userCode }).ToList();
            }
        }
    }
}
