using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;
using Models.Personal;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>Stores each employee's attend working hours (column Employee.AttendWorkingHours, assumed) in one transaction;
        /// the number of employees updated.</summary>
        public int UpdateAttendWorkingHours(List<EmployeeModel> employees)
        {
            if (employees == null || employees.Count == 0)
                return 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int updated = 0;
                    foreach (var employee in employees)
                        updated += connection.Execute("UPDATE Employee SET AttendWorkingHours = @AttendWorkingHours WHERE EmployeeCode = @EmployeeCode",
                            new { employee.AttendWorkingHours, employee.EmployeeCode }, transaction);
                    transaction.Commit();
                    return updated;
                }
            }
        }
    }
}
