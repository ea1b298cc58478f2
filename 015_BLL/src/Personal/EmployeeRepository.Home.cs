using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Attendance;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>
    /// The employee's own data as the home page's tabs show it: profile, contract, insurances, promotions,
    /// qualifications, permissions, medical care, relatives, vacations, attendance and the calculated salary.
    /// </summary>
    public partial class EmployeeRepository
    {
        private string NameColumn(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        private List<T> QueryList<T>(string sql, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<T>(sql, parameters).ToList();
            }
        }

        private T QueryOne<T>(string sql, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<T>(sql, parameters);
            }
        }

        private string ProfileSelect =>
            "SELECT e.EmployeeCode AS EmpCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
            NameColumn("p") + " AS PositionName, " + NameColumn("s") + " AS SectionName, " + NameColumn("d") + " AS DepartmentName, " + NameColumn("o") + " AS LocationName, " +
            "e.EMail, e.Mobile, e.Sex, e.BirthDate, e.HiringDate, e.ExperienceDate, e.ContractStartDate, e.ContractExpireDate, " +
            "e.SocialInsuranceNumber, e.SocialInsuranceDate, e.MedicalInsuranceNumber, e.MedicalInsuranceCategory, e.MedicalInsuranceExpireDate " +
            "FROM Employee e LEFT JOIN Position p ON p.PositionCode = e.PositionCode LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
            "LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode LEFT JOIN Location o ON o.LocationCode = e.LocationCode WHERE e.EmployeeCode = @employeeCode";

        public MyProfileModel GetMyProfile(int employeeCode) => QueryOne<MyProfileModel>(ProfileSelect, new { employeeCode });

        public MyProfileModel GetMyContract(int employeeCode) => QueryOne<MyProfileModel>(ProfileSelect, new { employeeCode });

        public MyProfileModel GetSocialInsurance(int employeeCode) => QueryOne<MyProfileModel>(ProfileSelect, new { employeeCode });

        public MyProfileModel GetMedicalInsurance(int employeeCode) => QueryOne<MyProfileModel>(ProfileSelect, new { employeeCode });

        public HealthCardModel GetEmployeeHealthCard(int employeeCode) =>
            QueryOne<HealthCardModel>("SELECT EmployeeCode, CardNumber, HealthOffice, IssueDate, ExpireDate FROM EmployeeHealthCard WHERE EmployeeCode = @employeeCode", new { employeeCode });

        public ComprehensiveHealthInsuranceModel GetComprehensiveHealthInsuranceData(int employeeCode) =>
            QueryOne<ComprehensiveHealthInsuranceModel>("SELECT EmployeeCode, InsuranceCompany, PolicyNumber, CardNumber, Category, StartDate, ExpireDate " +
                "FROM EmployeeComprehensiveInsurance WHERE EmployeeCode = @employeeCode", new { employeeCode });

        public List<EmployeesSubContractsView> GetAllEmployeesSubContractsView(int employeeCode) =>
            QueryList<EmployeesSubContractsView>("SELECT * FROM EmployeesSubContractsView WHERE EmployeeCode = @employeeCode ORDER BY StartDate DESC", new { employeeCode });

        public List<EmployeesPromotionsView> GetEmployeesPromotionView(int employeeCode) =>
            QueryList<EmployeesPromotionsView>("SELECT * FROM EmployeesPromotionsView WHERE EmployeeCode = @employeeCode ORDER BY PromotionDate DESC", new { employeeCode });

        public List<EmployeesQualificationsView> GetEmployeesQualificationView(int employeeCode) =>
            QueryList<EmployeesQualificationsView>("SELECT * FROM EmployeesQualificationsView WHERE EmployeeCode = @employeeCode", new { employeeCode });

        /// <summary>The employee's time permissions, of one type and one year when given.</summary>
        public List<EmployeesPermissionsView> GetEmployeesPermissions(int employeeCode, byte? timePermissionTypeCode, int? year) =>
            QueryList<EmployeesPermissionsView>("SELECT * FROM EmployeesPermissionsView WHERE EmployeeCode = @employeeCode " +
                "AND (@timePermissionTypeCode IS NULL OR TimePermissionTypeCode = @timePermissionTypeCode) AND (@year IS NULL OR YEAR(PermissionDate) = @year) ORDER BY PermissionDate DESC",
                new { employeeCode, timePermissionTypeCode, year });

        public VacationDueModel GetEmployeeBalanceCheck(int employeeCode, int? year) =>
            QueryOne<VacationDueModel>("SELECT EmployeeCode, PYear AS Year, PreviousBalance, YearDue, Consumed, Remaining FROM VacationDue WHERE EmployeeCode = @employeeCode AND PYear = @year",
                new { employeeCode, year });

        public List<TimeCheckInOutPureDataModel> GetEmployeeAttendancePureData(int employeeCode, DateTime from, DateTime to) =>
            QueryList<TimeCheckInOutPureDataModel>("SELECT * FROM TimeCheckInOutPureData WHERE EmployeeCode = @employeeCode AND MyDate BETWEEN @from AND @to AND ISNULL(Ignored, 0) = 0 " +
                "ORDER BY MyDate, MyTime", new { employeeCode, from = from.Date, to = to.Date });

        public List<MedicalCareModel> GetMedicalCareData(int employeeCode, int? medicalTypeCode) =>
            QueryList<MedicalCareModel>("SELECT c.EmployeeCode, c.MedicalTypeCode, " + NameColumn("t") + " AS MedicalTypeName, c.CareDate, c.Hospital, c.PatientName, c.Cost " +
                "FROM EmployeeMedicalCare c LEFT JOIN MedicalType t ON t.MedicalTypeCode = c.MedicalTypeCode WHERE c.EmployeeCode = @employeeCode " +
                "AND (@medicalTypeCode IS NULL OR c.MedicalTypeCode = @medicalTypeCode) ORDER BY c.CareDate DESC", new { employeeCode, medicalTypeCode });

        public List<LookupModel> GetMedicalTypes() =>
            QueryList<LookupModel>("SELECT MedicalTypeCode AS LookupCode, " + NameColumn("t") + " AS LookupName, t.Arabic_Name AS LookupNameAr FROM MedicalType t ORDER BY 2", null);

        /// <summary>True when the payslip of the month has been sent to the employees (table SalaryNotification).</summary>
        public bool CheckSendedNotificationForSalary(int year, int month)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SalaryNotification WHERE PYear = @year AND Period = @month AND IsSent = 1", new { year, month }) > 0;
            }
        }

        /// <summary>The items of the employee's salary in the month's results table (caseLocation, "Results" + yyyyMM) for one calculation.</summary>
        public List<SalaryItemDetailModel> GetEmpSalaryDetails(int employeeCode, string caseLocation, byte calculateNo, bool isEffect) =>
            QueryList<SalaryItemDetailModel>("SELECT r.BandCode, " + NameColumn("b") + " AS BandName, r.ItemValue, b.IsDeduction FROM [" + caseLocation + "] r " +
                "INNER JOIN Basis b ON b.BandCode = r.BandCode WHERE r.EmployeeCode = @employeeCode AND r.CalculateNo = @calculateNo AND ISNULL(b.SystemEffect, 0) = @isEffect ORDER BY r.BandCode",
                new { employeeCode, calculateNo, isEffect });

        public List<IssueRelativeModel> GetIssueRelative(int employeeCode) =>
            QueryList<IssueRelativeModel>("SELECT r.EmployeeCode, r.RelativeName, " + NameColumn("t") + " AS RelationName, r.BirthDate, r.IdNumber FROM IssueRelative r " +
                "LEFT JOIN RelationType t ON t.RelationTypeCode = r.RelationTypeCode WHERE r.EmployeeCode = @employeeCode", new { employeeCode });

        /// <summary>The net salary of the month: the earnings less the deductions of the month's results table.</summary>
        public double GetEmployeeResultNet(int employeeCode, int year, int month, byte calculateNo)
        {
            string caseLocation = "Results" + year.ToString() + month.ToString("00");
            return GetEmpSalaryDetails(employeeCode, caseLocation, calculateNo, true).Sum(i => (i.IsDeduction == true ? -1 : 1) * i.ItemValue.GetValueOrDefault());
        }

        public List<TimeAttendanceModel> GetEmployeeAttendance(int employeeCode, int year, int month) =>
            QueryList<TimeAttendanceModel>("SELECT EmployeeCode, AttendanceDate, TimeIn, TimeOut, LateHours, EarlyLeaveHours, IsAbsent, VacationCode, TimePermissionTypeCode " +
                "FROM TimeAttendance WHERE EmployeeCode = @employeeCode AND YEAR(AttendanceDate) = @year AND MONTH(AttendanceDate) = @month ORDER BY AttendanceDate",
                new { employeeCode, year, month });

        /// <summary>Names each day's state: vacation, absence, permission, late, early leave or present.</summary>
        public List<TimeAttendanceModel> EmployeeAttendanceStatus(List<TimeAttendanceModel> days)
        {
            foreach (TimeAttendanceModel day in days)
            {
                day.Status = day.VacationCode != null ? "Vacation"
                    : day.IsAbsent == true ? "Absent"
                    : day.TimePermissionTypeCode != null ? "Permission"
                    : day.LateHours > 0 ? "Late"
                    : day.EarlyLeaveHours > 0 ? "EarlyLeave"
                    : "Present";
            }
            return days;
        }

        /// <summary>Sums the month's days up: present, absent, late and early hours, and the days of each vacation and permission type by name.</summary>
        public EmployeeAttandanceProfile EmployeeAttendanceInfo(List<TimeAttendanceModel> days, List<VacationTypeModel> vacationTypes, List<TimePermissionsTypeModel> permissionTypes)
        {
            var profile = new EmployeeAttandanceProfile
            {
                AbsenceDays = days.Count(d => d.IsAbsent == true && d.VacationCode == null),
                AttendanceDays = days.Count(d => d.IsAbsent != true && d.VacationCode == null),
                LateHours = days.Sum(d => d.LateHours.GetValueOrDefault()),
                EarlyLeaveHours = days.Sum(d => d.EarlyLeaveHours.GetValueOrDefault())
            };
            foreach (VacationTypeModel type in vacationTypes)
            {
                int count = days.Count(d => d.VacationCode == type.VacationCode);
                if (count > 0) profile.VacationDays[type.DisplayName ?? type.Name] = count;
            }
            foreach (TimePermissionsTypeModel type in permissionTypes)
            {
                int count = days.Count(d => d.TimePermissionTypeCode == type.TimePermissionTypeCode);
                if (count > 0) profile.PermissionDays[type.DisplayName ?? type.Name] = count;
            }
            FillWorkingHours(profile, days);
            return profile;
        }

        /// <summary>The employee's vacations, of one year and one type when given; withHijri false leaves the Hijri dates out.</summary>
        public List<LeaveTransactionModel> GetEmployeeVacationLeaveTransaction(int employeeCode, int? year, int? vacationCode, bool withHijri)
        {
            List<LeaveTransactionModel> list = QueryList<LeaveTransactionModel>("SELECT l.EmployeeCode, l.VacationCode, " + NameColumn("v") + " AS VacationName, l.FromDate, l.ToDate, " +
                "l.FromDateHijri, l.ToDateHijri, l.Days FROM LeaveTransaction l LEFT JOIN VacationType v ON v.VacationCode = l.VacationCode WHERE l.EmployeeCode = @employeeCode " +
                "AND (@year IS NULL OR YEAR(l.FromDate) = @year) AND (@vacationCode IS NULL OR l.VacationCode = @vacationCode) ORDER BY l.FromDate DESC",
                new { employeeCode, year, vacationCode });
            if (!withHijri)
                list.ForEach(l => { l.FromDateHijri = null; l.ToDateHijri = null; });
            return list;
        }

        /// <summary>The employee's vacations that fall in the attendance period around the date (the period starts on day startPeriod).</summary>
        public List<LeaveTransactionModel> GetEmployeeAttendanceForSchedule(int employeeCode, DateTime date, int startPeriod)
        {
            DateTime to;
            DateTime from = BLL.Base.CommonFunctions.GetFromToDateByYearAndPeriod(date.Year, date.Month, startPeriod, out to);
            if (date.Day < startPeriod)
                from = BLL.Base.CommonFunctions.GetFromToDateByYearAndPeriod(date.AddMonths(-1).Year, date.AddMonths(-1).Month, startPeriod, out to);
            return QueryList<LeaveTransactionModel>("SELECT l.EmployeeCode, l.VacationCode, " + NameColumn("v") + " AS VacationName, l.FromDate, l.ToDate, l.FromDateHijri, l.ToDateHijri, l.Days " +
                "FROM LeaveTransaction l LEFT JOIN VacationType v ON v.VacationCode = l.VacationCode WHERE l.EmployeeCode = @employeeCode AND l.FromDate <= @to AND l.ToDate >= @from ORDER BY l.FromDate",
                new { employeeCode, from, to });
        }
    }
}
