using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>
    /// The self-service screen's reads (MyEmployeeController): the employee's tabs by a code that may be missing, the team,
    /// tasks, attendance statistics, and the pay slip mails of a closed month (tables ResultNet, PaySlipNotification, EmailPaySlipLog).
    /// </summary>
    public partial class EmployeeRepository
    {
        public List<LeaveTransactionModel> GetEmployeeVacationLeaveTransaction(int employeeCode, int? year, int? vacationCode) =>
            GetEmployeeVacationLeaveTransaction(employeeCode, year, vacationCode, false);

        public VacationDueModel GetEmployeeBalanceCheck(int? employeeCode, int? year) => GetEmployeeBalanceCheck(employeeCode.GetValueOrDefault(), year);

        public List<EmployeesPermissionsView> GetEmployeesPermissions(int? employeeCode, byte? timePermissionTypeCode, int? year) =>
            GetEmployeesPermissions(employeeCode.GetValueOrDefault(), timePermissionTypeCode, year);

        public List<EmployeesPromotionsView> GetEmployeesPromotionView(int? employeeCode) => GetEmployeesPromotionView(employeeCode.GetValueOrDefault());

        public List<EmployeesQualificationsView> GetEmployeesQualificationView(int? employeeCode) => GetEmployeesQualificationView(employeeCode.GetValueOrDefault());

        public List<MedicalCareModel> GetMedicalCareData(int? employeeCode, int? medicalTypeCode) => GetMedicalCareData(employeeCode.GetValueOrDefault(), medicalTypeCode);

        public List<EmployeesSubContractsView> GetAllEmployeesSubContractsView(int? employeeCode) => GetAllEmployeesSubContractsView(employeeCode.GetValueOrDefault());

        /// <summary>The codes and names of the employees.</summary>
        public List<EmployeeModel> GetEmployeeNameByIdz(List<int> employeeCodes) =>
            QueryList<EmployeeModel>("SELECT EmployeeCode, Arabic_Name, English_Name AS Name FROM Employee WHERE EmployeeCode IN @employeeCodes", new { employeeCodes });

        /// <summary>The attendance of the days (yyyy/MM/dd) of the month of the employees in the sections.</summary>
        public List<TimeAttendanceModel> GetEmployeeAttendanceBySectionAndDate(int year, int month, List<string> dateList, List<string> sections)
        {
            List<DateTime> dates = (dateList ?? new List<string>()).Select(d => DateTime.Parse(d, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            return QueryList<TimeAttendanceModel>("SELECT t.EmployeeCode, t.AttendanceDate, t.TimeIn, t.TimeOut, t.LateHours, t.EarlyLeaveHours, t.IsAbsent, t.VacationCode, t.TimePermissionTypeCode " +
                "FROM TimeAttendance t INNER JOIN Employee e ON e.EmployeeCode = t.EmployeeCode WHERE YEAR(t.AttendanceDate) = @year AND MONTH(t.AttendanceDate) = @month " +
                "AND e.SectionCode IN @sections " + (dates.Count > 0 ? "AND CAST(t.AttendanceDate AS date) IN @dates " : "") + "ORDER BY t.EmployeeCode, t.AttendanceDate",
                new { year, month, sections = sections ?? new List<string>(), dates });
        }

        /// <summary>The month's attendance of the employees.</summary>
        public List<TimeAttendanceModel> GetEmployeesAttendanceStatistics(List<int> employeeCodes, int year, int month) =>
            QueryList<TimeAttendanceModel>("SELECT EmployeeCode, AttendanceDate, TimeIn, TimeOut, LateHours, EarlyLeaveHours, IsAbsent, VacationCode, TimePermissionTypeCode " +
                "FROM TimeAttendance WHERE EmployeeCode IN @employeeCodes AND YEAR(AttendanceDate) = @year AND MONTH(AttendanceDate) = @month ORDER BY EmployeeCode, AttendanceDate",
                new { employeeCodes, year, month });

        /// <summary>The codes of the active employees of the division in the location.</summary>
        public List<int> GetEmployeesByDivitionCodeCode(int? locationCode, string divisionCode) =>
            QueryList<int>("SELECT EmployeeCode FROM Employee WHERE DivisionCode = @divisionCode AND (@locationCode IS NULL OR LocationCode = @locationCode) AND Active = 1",
                new { locationCode, divisionCode });

        /// <summary>
        /// The employees of the list (active or not, of the department and section when given) that have a task on the date,
        /// or, with empNotTask, that have none; the country code does not change the list.
        /// </summary>
        public List<EmployeeModel> GetEmployeesHaveTasks(List<int> employeeCodes, string country, bool active, string departmentCode, string sectionCode, bool empNotTask, DateTime? taskDate) =>
            QueryList<EmployeeModel>(Select + "WHERE e.EmployeeCode IN @employeeCodes AND ISNULL(e.Active, 0) = @active " +
                "AND (@departmentCode IS NULL OR e.DepartmentCode = @departmentCode) AND (@sectionCode IS NULL OR e.SectionCode = @sectionCode) " +
                "AND " + (empNotTask ? "NOT " : "") + "EXISTS (SELECT 1 FROM EmployeeTask t WHERE t.EmployeeCode = e.EmployeeCode " +
                "AND (@taskDate IS NULL OR @taskDate BETWEEN t.StartDate AND ISNULL(t.EndDate, t.StartDate)))",
                new { employeeCodes, active,
                    departmentCode = string.IsNullOrEmpty(departmentCode) ? null : departmentCode, sectionCode = string.IsNullOrEmpty(sectionCode) ? null : sectionCode, taskDate });

        /// <summary>The employee's team: the active employees of the same section, the employee left out.</summary>
        public List<EmployeeModel> GetTeamWork(int employeeCode) =>
            QueryList<EmployeeModel>(Select + "WHERE e.SectionCode = (SELECT SectionCode FROM Employee WHERE EmployeeCode = @employeeCode) AND e.EmployeeCode <> @employeeCode AND e.Active = 1",
                new { employeeCode });

        /// <summary>The team's vacations as calendar events.</summary>
        public List<EventModel> GetTeamWorkEvents(int employeeCode) =>
            QueryList<EventModel>("SELECT " + (LanguageId == Models.Base.Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " + ' - ' + " + NameColumn("v") + " AS Title, " +
                "l.FromDate AS Start, l.ToDate AS [End], l.FromDate AS StartWithTime, l.ToDate AS EndWithTime, CAST(1 AS bit) AS IsAllDay " +
                "FROM LeaveTransaction l INNER JOIN Employee e ON e.EmployeeCode = l.EmployeeCode LEFT JOIN VacationType v ON v.VacationCode = l.VacationCode " +
                "WHERE e.SectionCode = (SELECT SectionCode FROM Employee WHERE EmployeeCode = @employeeCode) AND e.Active = 1", new { employeeCode });

        /// <summary>True when the month is closed (table Closing) and so its salary may be sent.</summary>
        public bool CheckClosingPeriod(int year, int month)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Closing WHERE PYear = @year AND Period = @month", new { year, month }) > 0;
            }
        }

        /// <summary>True when the month's pay slips were sent once already (table PaySlipNotification).</summary>
        public bool CheckMailisSentBefore(int year, int month)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM PaySlipNotification WHERE PYear = @year AND Period = @month", new { year, month }) > 0;
            }
        }

        private const string NetSelect = "SELECT r.EmployeeCode, e.EMail, r.Net FROM ResultNet r INNER JOIN Employee e ON e.EmployeeCode = r.EmployeeCode " +
            "INNER JOIN SecurityUserEmployee ue ON ue.EmployeeCode = r.EmployeeCode AND ue.SecurityUserCode = @userCode WHERE r.PYear = @year AND r.Period = @month ";

        /// <summary>The net salaries of the user's employees in the closed month.</summary>
        public List<ResultNetModel> GetEmployeeNetSalaryCheckPeriod(int year, int month, int userCode) =>
            QueryList<ResultNetModel>(NetSelect + "AND EXISTS (SELECT 1 FROM Closing c WHERE c.PYear = @year AND c.Period = @month)", new { year, month, userCode });

        /// <summary>The net salaries of the user's employees in the month whose pay slip mail has not gone yet.</summary>
        public List<ResultNetModel> GetEmployeeNetSalaryNotSendMail(int year, int month, int userCode) =>
            QueryList<ResultNetModel>(NetSelect + "AND NOT EXISTS (SELECT 1 FROM EmailPaySlipLog g WHERE g.EmployeeCode = r.EmployeeCode AND g.[Year] = @year AND g.[Month] = @month AND g.Status = 1)",
                new { year, month, userCode });

        public void SaveEmailPaySlipLog(EmailPaySlipLogModel log)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("INSERT INTO EmailPaySlipLog (ToUser, EmployeeCode, [Month], [Year], Status, ErrorMessage, CreatedBy, CreatedDate, Net) " +
                    "VALUES (@ToUser, @EmployeeCode, @Month, @Year, @Status, @ErrorMessage, @CreatedBy, GETDATE(), @Net)", log);
            }
        }

        /// <summary>Sending again: the employee's log row of the month takes the new result.</summary>
        public void UpdateEmailPaySlipLog(EmailPaySlipLogModel log)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int rows = connection.Execute("UPDATE EmailPaySlipLog SET ToUser = @ToUser, Status = @Status, ErrorMessage = @ErrorMessage, CreatedBy = @CreatedBy, CreatedDate = GETDATE(), Net = @Net " +
                    "WHERE EmployeeCode = @EmployeeCode AND [Month] = @Month AND [Year] = @Year", log);
                if (rows == 0)
                    SaveEmailPaySlipLog(log);
            }
        }

        public List<EmailPaySlipLogModel> GetEmailPaySlipLog(int year, int month) =>
            QueryList<EmailPaySlipLogModel>("SELECT Id, ToUser, EmployeeCode, [Month], [Year], Status, ErrorMessage, CreatedBy, CreatedDate, Net FROM EmailPaySlipLog " +
                "WHERE [Year] = @year AND [Month] = @month ORDER BY EmployeeCode", new { year, month });
    
        /// <summary>
        /// The month's hours: worked (TimeOut - TimeIn of each day), and required (a present day requires its worked hours plus its
        /// late and early leave hours; an absent day requires the present days' average).
        /// </summary>
        private static void FillWorkingHours(EmployeeAttandanceProfile profile, List<TimeAttendanceModel> days)
        {
            profile.DaysCount = days.Count;
            List<TimeAttendanceModel> present = days.Where(d => d.IsAbsent != true && d.VacationCode == null).ToList();
            profile.TotalTime = present.Sum(d => WorkedHours(d));
            decimal required = present.Sum(d => WorkedHours(d) + d.LateHours.GetValueOrDefault() + d.EarlyLeaveHours.GetValueOrDefault());
            decimal perDay = present.Count > 0 ? required / present.Count : 0;
            profile.RequiredWorkingHours = Math.Round(required + perDay * profile.AbsenceDays, 2);
        }

        private static decimal WorkedHours(TimeAttendanceModel day)
        {
            TimeSpan timeIn, timeOut;
            if (!TimeSpan.TryParse(day.TimeIn, out timeIn) || !TimeSpan.TryParse(day.TimeOut, out timeOut) || timeOut <= timeIn)
                return 0;
            return Math.Round((decimal)(timeOut - timeIn).TotalHours, 2);
        }
    }
}
