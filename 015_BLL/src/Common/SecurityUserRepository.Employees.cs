using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The application users of a list of employees.
    /// </summary>
    public partial class SecurityUserRepository
    {
        public List<SecurityUserModel> GetUserCodeListByEmployeeCode(List<int> employeeCodes)
        {
            if (employeeCodes == null || employeeCodes.Count == 0) return new List<SecurityUserModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(Select + "WHERE EmployeeCode IN @employeeCodes", new { employeeCodes }).ToList();
            }
        }
    }
}
