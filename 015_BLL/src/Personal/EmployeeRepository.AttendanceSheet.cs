using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>The dates of the official holidays (table Holiday: one row a holiday, FromDate..ToDate), day by day.</summary>
        public List<DateTime> GetHolidays()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var ranges = connection.Query<(DateTime FromDate, DateTime? ToDate)>("SELECT FromDate, ToDate FROM Holiday").ToList();
                var days = new List<DateTime>();
                foreach (var range in ranges)
                    for (DateTime day = range.FromDate.Date; day <= (range.ToDate ?? range.FromDate).Date; day = day.AddDays(1))
                        days.Add(day);
                return days.Distinct().ToList();
            }
        }

        /// <summary>Every time schedule type with its weekly days off.</summary>
        public List<TimeScheduleTypesModel> GetAllDayOff()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TimeScheduleTypesModel>("SELECT TimeScheduleTypeCode, DayoffNumber1, DayoffNumber2 FROM TimeScheduleType").ToList();
            }
        }
    }
}
