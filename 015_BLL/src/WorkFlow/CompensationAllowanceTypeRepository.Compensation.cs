using System;
using System.Data.SqlClient;
using Dapper;
using Models.Attendance.Shifts;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class CompensationAllowanceTypeRepository
    {
        /// <summary>The compensation type (WF_CompensationAllowanceType) as the compensation request screens read it.</summary>
        public CompensationAllowanceTypesModel GetById(int compensationAllowanceTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<CompensationAllowanceTypesModel>("SELECT CompensationAllowanceTypeCode, Name, Arabic_Name, AllowanceType, FactorTypeCode, " +
                    "BalanceFactorTypeCode, VacationType, ShiftCode, WorkingHourExchangeCode, DeserveOverTime FROM WF_CompensationAllowanceType " +
                    "WHERE CompensationAllowanceTypeCode = @compensationAllowanceTypeCode", new { compensationAllowanceTypeCode }) ?? new CompensationAllowanceTypesModel();
        }
    }

    public partial class LookupRepository
    {
        /// <summary>The shift type of a shift code (ShiftType).</summary>
        public ShiftTypeModel GetShiftType(int shiftCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<ShiftTypeModel>("SELECT ShiftTypeCode, Name, Arabic_Name FROM ShiftType WHERE ShiftCode = @shiftCode", new { shiftCode })
                       ?? new ShiftTypeModel();
        }
    }

    public partial class PermissionRequestRepository
    {
        /// <summary>The employee's approved mission permission (of the type WFPermissionMissionNo) on the day; null when none.</summary>
        public CompensationMissionPermissionModel checkIfEmpHaveMissionPermissionsRequest(int employeeId, DateTime date)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var row = connection.QueryFirstOrDefault("SELECT TOP 1 TimeFrom, TimeTo FROM WF_PermissionRequest WHERE EmployeeId = @employeeId AND CAST(PermissionsDate AS date) = @date " +
                    "AND DepartmentApproval = 1 AND ISNULL(MainType, 0) = 0 AND TimePermissionCode = (SELECT TOP 1 CAST(ConfigValue AS INT) FROM ConfigParameter WHERE ConfigKey = N'WFPermissionMissionNo')",
                    new { employeeId, date = date.Date });
                if (row == null || row.TimeFrom == null || row.TimeTo == null)
                    return null;
                TimeSpan from = ((DateTime)row.TimeFrom).TimeOfDay, to = ((DateTime)row.TimeTo).TimeOfDay;
                return new CompensationMissionPermissionModel { TimeFrom = from, TimeTo = to, IsNextDay = to < from };
            }
        }
    }
}

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>The employee's attendance of the day (TimeAttendance): its in and out times and the minutes between them (out past midnight counts on).</summary>
        public EmployeeWorkMinuteDto GetEmployeeWorkMinutes(int employeeCode, DateTime date, int startPeriod)
        {
            var day = GetEmployeeOverTimeMinutes(employeeCode, date, startPeriod);
            var dto = new EmployeeWorkMinuteDto { AcTimeIn = day.AcTimeIn, AcTimeOut = day.overTimeTo };
            if (TimeSpan.TryParse(dto.AcTimeIn, out TimeSpan timeIn) && TimeSpan.TryParse(dto.AcTimeOut, out TimeSpan timeOut))
                dto.WorkMinutes = (timeOut < timeIn ? timeOut.Add(TimeSpan.FromDays(1)) : timeOut).Subtract(timeIn).TotalMinutes;
            return dto;
        }

        /// <summary>True when the day is off in the employee's attendance calendar: a day off of the time schedule or a holiday.</summary>
        public bool CheckDayOffAttendance(int employeeCode, DateTime date, int startPeriod) => CheckDayOffByTimeSchedule(employeeCode, date) || CheckHoliday(date);
    }
}
