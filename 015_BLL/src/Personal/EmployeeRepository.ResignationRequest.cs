using System.Data.SqlClient;
using Dapper;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>The employee's nationality type (Models.WorkFlow.NationalityType: local or foreign), null when his nationality has none.</summary>
        public int? GetNationalityTypeForEmp(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT n.NationalityType FROM Employee e INNER JOIN Nationality n ON n.NationalityCode = e.NationalityCode " +
                    "WHERE e.EmployeeCode = @employeeCode", new { employeeCode });
            }
        }
    }
}
