using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>The employee's weekly days off (numbers of the week starting Saturday 1), from the employee's time schedule type.</summary>
        public List<int> GetDayoffForEmp(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var row = connection.QueryFirstOrDefault("SELECT t.DayoffNumber1, t.DayoffNumber2 FROM Employee e JOIN TimeScheduleType t ON t.TimeScheduleTypeCode = e.TimeScheduleTypeCode " +
                    "WHERE e.EmployeeCode = @employeeCode", new { employeeCode });
                var days = new List<int>();
                if (row != null)
                {
                    if (row.DayoffNumber1 != null) days.Add((int)row.DayoffNumber1);
                    if (row.DayoffNumber2 != null) days.Add((int)row.DayoffNumber2);
                }
                return days;
            }
        }

        /// <summary>The days from fromDate to toDate that fall in a holiday (table Holiday).</summary>
        public List<DateTime> GetHolidaysForVacation(DateTime fromDate, DateTime toDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var holidays = connection.Query("SELECT FromDate, ISNULL(ToDate, FromDate) AS ToDate FROM Holiday WHERE CAST(FromDate AS date) <= CAST(@toDate AS date) " +
                    "AND CAST(ISNULL(ToDate, FromDate) AS date) >= CAST(@fromDate AS date)", new { fromDate, toDate }).ToList();
                var days = new List<DateTime>();
                for (var day = fromDate.Date; day <= toDate.Date; day = day.AddDays(1))
                    if (holidays.Any(h => ((DateTime)h.FromDate).Date <= day && ((DateTime)h.ToDate).Date >= day))
                        days.Add(day);
                return days;
            }
        }

        /// <summary>How many days from fromDate to toDate are the employee's days off or holidays.</summary>
        public int? GetDayOffandHolidayCount(DateTime fromDate, DateTime toDate, int employeeId)
        {
            var dayoffs = GetDayoffForEmp(employeeId);
            var holidays = GetHolidaysForVacation(fromDate, toDate);
            int count = 0;
            for (var day = fromDate.Date; day <= toDate.Date; day = day.AddDays(1))
                if (holidays.Contains(day) || dayoffs.Contains(((int)day.DayOfWeek + 1) % 7 + 1))
                    count++;
            return count;
        }

        /// <summary>The employee who is the user (SecurityUser.EmployeeCode), with the user's code.</summary>
        public EmployeeModel GetEmployeeByUserId(int userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var employee = connection.QueryFirstOrDefault<EmployeeModel>(Select + "WHERE e.EmployeeCode = (SELECT EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @userId)", new { userId });
                if (employee != null)
                    employee.UserId = userId;
                return employee;
            }
        }
    }
}
