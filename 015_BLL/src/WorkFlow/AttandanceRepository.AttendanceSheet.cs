using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The attendance sheet: a month of the sections' employees (Employee with its TimeSheet row: one per employee, year and
    /// period, a day code in C01..C31), saved back row by row, and the month's close of each section.
    /// </summary>
    public partial class AttandanceRepository
    {
        private const string DayColumns = "C01, C02, C03, C04, C05, C06, C07, C08, C09, C10, C11, C12, C13, C14, C15, C16, C17, C18, C19, C20, " +
            "C21, C22, C23, C24, C25, C26, C27, C28, C29, C30, C31";

        /// <summary>
        /// The sheet's rows: the employees of the sections the user may see (the casual or the regular ones), each with the
        /// month's TimeSheet row when there is one (TimeEmployeeCode then set). The month starts on the day the config parameter
        /// WFStartPeriodCasual / WFStartPeriodTransaction gives (in the month before when that day is not the 1st).
        /// </summary>
        public List<TimeSheetModel> GetTimeSheet(List<string> sectionCodes, int year, int month, int? employeeCode, List<int> userEmployees,
            string departmentCode, string divisionCode, bool isCasual)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                string startDay = connection.ExecuteScalar<string>("SELECT ConfigValue FROM ConfigParameter WHERE ConfigKey = @key",
                    new { key = isCasual ? "WFStartPeriodCasual" : "WFStartPeriodTransaction" });
                int startDayOfMonth = string.IsNullOrEmpty(startDay) ? 1 : int.Parse(startDay);
                DateTime beginDate = startDayOfMonth == 1 ? new DateTime(year, month, 1) : new DateTime(year, month, startDayOfMonth).AddMonths(-1);
                DateTime endDate = beginDate.AddMonths(1).AddDays(-1);
                bool isArabic = LanguageId == Languages.Arabic;

                string sql = "SELECT e.EmployeeCode, " + (isArabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
                    (isArabic ? "p.Arabic_Name" : "p.Name") + " AS PositionName, e.SectionCode, e.TimeScheduleTypeCode, e.DefaultShiftCode, " +
                    "e.HiringDate, e.QuitDate AS ResignationDate, t.EmployeeCode AS TimeEmployeeCode, t.MDT, " +
                    "@beginDate AS BeginDate, @endDate AS EndDate, CAST(@year AS smallint) AS PYear, CAST(@month AS tinyint) AS Period, " +
                    string.Join(", ", DayColumns.Split(',').Select(c => "t." + c.Trim())) + " " +
                    "FROM Employee e LEFT JOIN Position p ON p.PositionCode = e.PositionCode " +
                    "LEFT JOIN TimeSheet t ON t.EmployeeCode = e.EmployeeCode AND t.PYear = @year AND t.Period = @month " +
                    "WHERE e.SectionCode IN @sectionCodes AND e.EmployeeCode IN @userEmployees AND ISNULL(e.IsCasual, 0) = @isCasual " +
                    "AND (@employeeCode IS NULL OR e.EmployeeCode = @employeeCode) " +
                    "AND (@departmentCode IS NULL OR e.DepartmentCode = @departmentCode) AND (@divisionCode IS NULL OR e.DivisionCode = @divisionCode) " +
                    "AND (e.HiringDate IS NULL OR e.HiringDate <= @endDate) AND (e.QuitDate IS NULL OR e.QuitDate >= @beginDate) " +
                    "ORDER BY e.SectionCode, e.EmployeeCode";
                return connection.Query<TimeSheetModel>(sql, new
                {
                    sectionCodes = sectionCodes ?? new List<string>(),
                    userEmployees = userEmployees ?? new List<int>(),
                    year,
                    month,
                    employeeCode,
                    departmentCode = string.IsNullOrEmpty(departmentCode) ? null : departmentCode,
                    divisionCode = string.IsNullOrEmpty(divisionCode) ? null : divisionCode,
                    isCasual,
                    beginDate,
                    endDate
                }).ToList();
            }
        }

        /// <summary>Writes one employee's month (updates the TimeSheet row, or adds it). OperationResult counts the rows written.</summary>
        public void EditTimeSheet(TimeSheetModel model)
        {
            string[] days = DayColumns.Split(',').Select(c => c.Trim()).ToArray();
            using (var connection = new SqlConnection(ConnectionString))
            {
                int rows = connection.Execute("UPDATE TimeSheet SET " + string.Join(", ", days.Select(d => d + " = @" + d)) + ", MDT = @MDT " +
                    "WHERE EmployeeCode = @EmployeeCode AND PYear = @PYear AND Period = @Period", model);
                if (rows == 0)
                    rows = connection.Execute("INSERT INTO TimeSheet (EmployeeCode, PYear, Period, " + DayColumns + ", MDT) VALUES (@EmployeeCode, @PYear, @Period, " +
                        string.Join(", ", days.Select(d => "@" + d)) + ", @MDT)", model);
                OperationResult += rows;
            }
        }

        /// <summary>Closes a section's month: the CloseAttendance row with its employees. OperationResult is the number of rows written.</summary>
        public void CloseAttendance(CloseAttendanceModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int code = connection.ExecuteScalar<int>("INSERT INTO CloseAttendance (SectionCode, Period, PYear, CreatedBy, CreationDate) " +
                        "VALUES (@SectionCode, @Period, @PYear, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int)", model, transaction);
                    int rows = 1;
                    foreach (CloseAttendanceDetailModel detail in model.CloseAttendanceDetail ?? new List<CloseAttendanceDetailModel>())
                    {
                        detail.CloseAttendanceCode = code;
                        rows += connection.Execute("INSERT INTO CloseAttendanceDetail (CloseAttendanceCode, EmployeeCode, CreationDate) VALUES (@CloseAttendanceCode, @EmployeeCode, @CreationDate)",
                            detail, transaction);
                    }
                    transaction.Commit();
                    model.CloseAttendanceCode = code;
                    OperationResult = rows;
                }
            }
        }

        /// <summary>The user's attendance-change periods (an empty model, both 0, when the user has no row).</summary>
        public UserModifyAttendanceModel GetUserModifyAttendance(int securityUserCode) =>
            GetUserModifyAttendance(new List<int> { securityUserCode }).FirstOrDefault() ?? new UserModifyAttendanceModel { SecurityUserCode = securityUserCode };
    }
}
