using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.Personal
{
    /// <summary>What the overtime request screens read of the employees: their codes and sections, days off (the time schedule's
    /// DayoffNumber1/2, weekday numbers 1 Sunday..7 Saturday), official holidays and the day's attendance.</summary>
    public partial class EmployeeRepository
    {
        public List<EmployeeModel> GetEmpDataLst()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>("SELECT EmployeeCode, SectionCode, CostCenterCode AS CostCenter FROM Employee").ToList();
            }
        }

        public EmployeeModel GetEmployeeNameByUserCode(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeModel>("SELECT e.EmployeeCode, e.English_Name, e.Arabic_Name FROM Employee e " +
                    "INNER JOIN SecurityUser u ON u.EmployeeCode = e.EmployeeCode WHERE u.SecurityUserCode = @userCode", new { userCode });
            }
        }

        public bool CheckDayOffByTimeSchedule(int employeeCode, DateTime date)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var days = connection.QueryFirstOrDefault("SELECT t.DayoffNumber1, t.DayoffNumber2 FROM Employee e INNER JOIN TimeScheduleType t ON t.TimeScheduleTypeCode = e.TimeScheduleTypeCode " +
                    "WHERE e.EmployeeCode = @employeeCode", new { employeeCode });
                int weekDay = (int)date.DayOfWeek + 1;
                return days != null && ((int?)days.DayoffNumber1 == weekDay || (int?)days.DayoffNumber2 == weekDay);
            }
        }

        public bool CheckHoliday(DateTime date)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Holiday WHERE CAST(FromDate AS date) <= @date AND CAST(ISNULL(ToDate, FromDate) AS date) >= @date",
                    new { date = date.Date }) > 0;
            }
        }

        /// <summary>The employee's days off between the two dates (both counted).</summary>
        public int GetEmpDayOffCount(DateTime fromDate, DateTime toDate, int employeeCode)
        {
            var dayoffs = GetDayoffForEmp(employeeCode);
            return Enumerable.Range(0, Math.Max(0, (toDate.Date - fromDate.Date).Days + 1)).Count(d => dayoffs.Contains((int)fromDate.Date.AddDays(d).DayOfWeek + 1));
        }

        /// <summary>The official holidays between the two dates (both counted).</summary>
        public int GetEmpHolidayCount(DateTime fromDate, DateTime toDate, int employeeCode) => GetHolidaysForVacation(fromDate, toDate).Count;

        /// <summary>The employee's attendance on the day: overtime may be asked for between the time in and the time out.</summary>
        public EmployeeOverTimeShiftModel GetEmployeeOverTimeMinutes(int employeeCode, DateTime date, int startPeriod)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var day = connection.QueryFirstOrDefault("SELECT TimeIn, TimeOut FROM TimeAttendance WHERE EmployeeCode = @employeeCode AND CAST(AttendanceDate AS date) = @date",
                    new { employeeCode, date = date.Date });
                return new EmployeeOverTimeShiftModel
                {
                    ShiftTimeFrom = (string)day?.TimeIn ?? "00:00",
                    AcTimeIn = (string)day?.TimeIn,
                    overTimeFrom = (string)day?.TimeIn,
                    overTimeTo = (string)day?.TimeOut
                };
            }
        }
    }
}
