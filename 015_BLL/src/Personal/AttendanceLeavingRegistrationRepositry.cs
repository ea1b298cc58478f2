using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Attendance;
using Models.Base;

namespace BLL.Personal
{
    /// <summary>
    /// An employee's own attendance and leaving registration from the web (rows of TimeCheckInOutPureData added by the
    /// employee), read and written with Dapper.
    /// </summary>
    public partial class AttendanceLeavingRegistrationRepositry : BaseRepository, IDisposable
    {
        public AttendanceLeavingRegistrationRepositry(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The employee's attendance rows between the dates (either end open when null), latest first.</summary>
        public List<TimeCheckInOutPureDataModel> GettimeCheckInOutPureDataByEmployeeCode(int employeeCode, DateTime? fromDate, DateTime? toDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TimeCheckInOutPureDataModel>(
                    "SELECT SerialAuto, EmployeeCode, CHECKTIMEText, MachineNumber, MyDate, MyTime, InOut, OtherType, AddBy, AddDate, MDT " +
                    "FROM TimeCheckInOutPureData WHERE EmployeeCode = @employeeCode AND (@fromDate IS NULL OR MyDate >= @fromDate) AND (@toDate IS NULL OR MyDate <= @toDate) " +
                    "ORDER BY MyDate DESC, MyTime DESC", new { employeeCode, fromDate = fromDate?.Date, toDate = toDate?.Date }).ToList();
            }
        }

        /// <summary>
        /// Registers the employee's attendance (or leaving, by InOut) at model.MyDate. One registration of each kind a day:
        /// OperationResult is -1 when the employee has already registered the same kind that day, else the rows written.
        /// </summary>
        public void AttendanceLeavingRegistrationToday(TimeCheckInOutPureDataModel model)
        {
            DateTime at = model.MyDate ?? DateTime.Now;
            using (var connection = new SqlConnection(ConnectionString))
            {
                int registered = connection.ExecuteScalar<int>(
                    "SELECT COUNT(*) FROM TimeCheckInOutPureData WHERE EmployeeCode = @EmployeeCode AND MyDate = @day AND InOut = @InOut",
                    new { model.EmployeeCode, day = at.Date, model.InOut });
                if (registered > 0)
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute(
                    "INSERT INTO TimeCheckInOutPureData (EmployeeCode, CHECKTIMEText, MyDate, MyTime, InOut, OriginalInOut, OtherType, AddBy, AddDate, MDT) " +
                    "VALUES (@EmployeeCode, @checkTime, @day, @time, @InOut, @InOut, @OtherType, @AddBy, @AddDate, @MDT)",
                    new
                    {
                        model.EmployeeCode,
                        checkTime = at.ToString("yyyy-MM-dd HH:mm:ss"),
                        day = at.Date,
                        time = at.ToString("HH:mm:ss"),
                        model.InOut,
                        model.OtherType,
                        model.AddBy,
                        model.AddDate,
                        model.MDT
                    });
            }
        }

        public void Dispose()
        {
        }
    }
}
