using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>Those of the given employees who are men (Employee.Sex: true man, false woman).</summary>
        public List<int> GetMalesEmployeesCode(List<int> employeeCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT EmployeeCode FROM Employee WHERE Sex = 1 AND EmployeeCode IN @employeeCodes", new { employeeCodes }).ToList();
            }
        }
    }
}
