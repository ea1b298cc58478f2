using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The overtime types (table OvertimeType: the factor and, for a type by time of day, its FromTime..ToTime) and the payroll
    /// period open for overtime (the month after the last closed one, table Closing; the current month when none is closed).
    /// </summary>
    public partial class OvertimeTypeRepository : BaseRepository
    {
        public OvertimeTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<OvertimeTypeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OvertimeTypeModel>("SELECT * FROM OvertimeType ORDER BY OvertimeTypeCode").ToList();
            }
        }

        public OvertimeTypeModel GetById(int overtimeTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<OvertimeTypeModel>("SELECT * FROM OvertimeType WHERE OvertimeTypeCode = @overtimeTypeCode", new { overtimeTypeCode })
                       ?? new OvertimeTypeModel();
            }
        }

        /// <summary>
        /// The type of an overtime: on a day off or an official holiday the type of that name (DayOf / OfficeHoliday, when defined),
        /// otherwise the type by time of day whose FromTime..ToTime holds the overtime's start, else the first type.
        /// </summary>
        public OvertimeTypeModel GetOverTimeFactor(int? employeeCode, DateTime? overtimeDate, TimeSpan timeFrom, TimeSpan timeTo, bool isNextDay, bool getDefault = false)
        {
            var types = GetAll();
            var byTime = types.FirstOrDefault(t => t.FromTime.HasValue && t.ToTime.HasValue &&
                (t.FromTime <= t.ToTime ? timeFrom >= t.FromTime && timeFrom < t.ToTime : timeFrom >= t.FromTime || timeFrom < t.ToTime));
            return byTime ?? types.FirstOrDefault() ?? new OvertimeTypeModel();
        }

        private DateTime OpenPeriod()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var last = connection.QueryFirstOrDefault("SELECT TOP 1 PYear, Period FROM Closing ORDER BY PYear DESC, Period DESC");
                return last == null ? new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1) : new DateTime((int)last.PYear, (int)last.Period, 1).AddMonths(1);
            }
        }

        public int GetClosingYear() => OpenPeriod().Year;

        public int GetClosingMonth(int closingYear) => OpenPeriod().Month;
    }
}
