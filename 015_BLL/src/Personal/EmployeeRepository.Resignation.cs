using System;
using System.Data.SqlClient;
using Dapper;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>The end of the employee's contract as dd/MM/yyyy; empty when there is none.</summary>
        public string GetEmployeesContractExpireDate(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                DateTime? date = connection.ExecuteScalar<DateTime?>("SELECT ContractExpireDate FROM Employee WHERE EmployeeCode = @employeeCode", new { employeeCode });
                return date.HasValue ? date.Value.ToString("dd/MM/yyyy") : string.Empty;
            }
        }
    }
}
