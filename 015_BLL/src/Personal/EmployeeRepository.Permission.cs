using System;
using System.Data.SqlClient;
using Dapper;
using Models.Attendance.Shifts;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>The shift type the employee works (Employee.ShiftTypeCode). The permission signature page shows it
        /// beside the day's attendance; the date and the period start it passes do not change an employee's shift here.</summary>
        public ShiftTypeModel GetEmployeeShiftType(int employeeCode, DateTime date, int startPeriod)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ShiftTypeModel>("SELECT s.ShiftTypeCode, s.Name, s.Arabic_Name FROM ShiftType s " +
                    "INNER JOIN Employee e ON e.ShiftTypeCode = s.ShiftTypeCode WHERE e.EmployeeCode = @employeeCode", new { employeeCode });
            }
        }
    }
}
