using System;
using System.Data.SqlClient;
using Dapper;

namespace BLL.WorkFlow
{
    public partial class VacationDueRepository
    {
        /// <summary>Whether the employee's monthly balance (EmployeeVacationBalance) of the permission's month has days left of the
        /// vacation kind the permission is taken from (1 annual, 2 day off, 3 holidays, 4 other).</summary>
        public bool CheckVacationMonthHaveBalance(int employeeId, DateTime date, byte vacationAffectionCode)
        {
            string column = vacationAffectionCode == 2 ? "TDayOff" : vacationAffectionCode == 3 ? "THolidays" : vacationAffectionCode == 4 ? "TOther" : "TAnnual";
            using (var connection = new SqlConnection(ConnectionString))
                return (connection.ExecuteScalar<double?>("SELECT " + column + " FROM EmployeeVacationBalance WHERE EmployeeCode = @employeeId AND PYear = @year AND Period = @month",
                    new { employeeId, year = date.Year, month = date.Month }) ?? 0) > 0;
        }
    }
}
