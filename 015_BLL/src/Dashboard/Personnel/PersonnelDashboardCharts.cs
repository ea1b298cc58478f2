using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Personnel;

namespace BLL.Dashboard.Personnel
{
    /// <summary>The figures of the personnel dashboard's charts (one ChartModel a bar/slice), read with Dapper; the drill-down lists are in the other parts.</summary>
    internal static class PersonnelChart
    {
        public static string Name(Languages language, string alias) => alias + (language == Languages.Arabic ? ".Arabic_Name" : ".Name");

        public static List<ChartModel> Query(string connectionString, string sql, object parameters)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<ChartModel>(sql, parameters).ToList();
            }
        }
    }

    public partial class EmployeeStatisticsRepository
    {
        /// <summary>
        /// The employees of the sections searched (among the user's employees, of the departments picked when any) by status, the codes of
        /// CommonHelper.GetEmployeeStatusType: 1 active now, 2 hired in the period, 3 left (inactive, quit date) in the period.
        /// </summary>
        public List<ChartModel> GetEmployeeStatistics(string sectionCodes, string employeeCodes, string countryCode, DateTime fromDate, DateTime toDate, List<string> departmentCodes)
        {
            var sections = PersonnelCodes.Strings(sectionCodes);
            var employees = PersonnelCodes.Ints(employeeCodes);
            var departments = (departmentCodes ?? new List<string>()).Where(d => !string.IsNullOrWhiteSpace(d)).ToList();
            string filter = " FROM Employee e WHERE e.SectionCode IN @sections AND e.EmployeeCode IN @employees" +
                            (departments.Count > 0 ? " AND e.DepartmentCode IN @departments" : "");
            return PersonnelChart.Query(ConnectionString,
                "SELECT 1 AS FieldCode, COUNT(*) AS Value" + filter + " AND e.Active = 1 UNION ALL " +
                "SELECT 2 AS FieldCode, COUNT(*) AS Value" + filter + " AND e.HiringDate BETWEEN @fromDate AND @toDate UNION ALL " +
                "SELECT 3 AS FieldCode, COUNT(*) AS Value" + filter + " AND e.Active = 0 AND e.QuitDate BETWEEN @fromDate AND @toDate",
                new { sections, employees, departments, fromDate, toDate });
        }

        /// <summary>The user's active employees by city, in the user's location.</summary>
        public List<ChartModel> GetEmployeesCities(string employeeCodes, int? locationCode)
        {
            var employees = PersonnelCodes.Ints(employeeCodes);
            return PersonnelChart.Query(ConnectionString,
                "SELECT c.CityCode AS FieldCode, " + PersonnelChart.Name(LanguageId, "c") + " AS FieldName, COUNT(*) AS Value " +
                "FROM Employee e INNER JOIN Cities c ON c.CityCode = e.CityCode " +
                "WHERE e.Active = 1 AND e.EmployeeCode IN @employees AND (@locationCode IS NULL OR e.LocationCode = @locationCode) " +
                "GROUP BY c.CityCode, " + PersonnelChart.Name(LanguageId, "c") + " ORDER BY Value DESC", new { employees, locationCode });
        }

        /// <summary>The user's active employees of each location picked (every location when none), male (Sex 1) and female (Sex 2).</summary>
        public List<EmployeesSexChartModel> GetNumberMaleAndFemaleBranch(DashboardModelSearch search)
        {
            var employees = PersonnelCodes.Ints(search.EmployeeCodes);
            var locations = PersonnelCodes.Ints(search.SrchLocations);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeesSexChartModel>(
                    "SELECT l.LocationCode, " + PersonnelChart.Name(LanguageId, "l") + " AS LocationName, " +
                    "SUM(CASE WHEN e.Sex = 1 THEN 1 ELSE 0 END) AS MaleCount, SUM(CASE WHEN e.Sex = 2 THEN 1 ELSE 0 END) AS FemaleCount " +
                    "FROM Employee e INNER JOIN Location l ON l.LocationCode = e.LocationCode " +
                    "WHERE e.Active = 1 AND e.EmployeeCode IN @employees" + (locations.Count > 0 ? " AND e.LocationCode IN @locations" : "") +
                    " GROUP BY l.LocationCode, " + PersonnelChart.Name(LanguageId, "l") + " ORDER BY l.LocationCode", new { employees, locations }).ToList();
            }
        }
    }

    public partial class SelfServiceRequestsRepository
    {
        /// <summary>The department's verdicts the chart shows (none chosen: every one).</summary>
        private static List<int> Approvals(DashboardModelSearch search)
        {
            var approvals = new List<int>();
            if (search.DeptPending) approvals.Add((int)RequestSignatureReply.None);
            if (search.DeptAccepted) approvals.Add((int)RequestSignatureReply.Approved);
            if (search.DeptRefused) approvals.Add((int)RequestSignatureReply.Rejected);
            return approvals;
        }

        private List<ChartModel> RequestsByType(DashboardModelSearch search, bool academic)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes);
            var approvals = Approvals(search);
            return PersonnelChart.Query(ConnectionString,
                "SELECT t.RequestTypeId AS FieldCode, " + (LanguageId == Languages.Arabic ? "t.RequestTypeName" : "t.RequestTypeNameEn") + " AS FieldName, COUNT(*) AS Value " +
                "FROM WF_MasterRequests r INNER JOIN Employee e ON e.EmployeeCode = r.EmployeeCode INNER JOIN WF_RequestType t ON t.RequestTypeId = r.RequestTypeCode " +
                "WHERE r.CreationDate >= @fromDate AND r.CreationDate < DATEADD(day, 1, @toDate) " +
                (search.HaveEmployee || academic ? "AND e.SectionCode IN @sections AND e.EmployeeCode IN @employees " : "AND e.SectionCode IN @sections ") +
                (approvals.Count > 0 ? "AND ISNULL(r.DepartmentApproval, 0) IN @approvals " : "") +
                (academic ? "AND r.RequestTypeCode IN (SELECT RequestTypeId FROM ConfigParameter WHERE ConfigCategoryCode = @academicCategory AND RequestTypeId IS NOT NULL) " : "") +
                "GROUP BY t.RequestTypeId, " + (LanguageId == Languages.Arabic ? "t.RequestTypeName" : "t.RequestTypeNameEn") + " ORDER BY Value DESC",
                new { sections, employees, approvals, fromDate = search.FromDate, toDate = search.ToDate, academicCategory = (int)Models.Base.Enums.ConfigParameterCategory.AcademicRequests });
        }

        /// <summary>The self-service requests of the period by request type.</summary>
        public List<ChartModel> GetSelfServiceRequests(DashboardModelSearch search) => RequestsByType(search, false);

        /// <summary>The academic requests (request types set up as academic) of the period by request type.</summary>
        public List<ChartModel> GetAcademicRequests(DashboardModelSearch search) => RequestsByType(search, true);
    }

    public partial class DailyAttandanceRepository
    {
        /// <summary>
        /// The attendance of the period: field 0 the employee-days with a registration, then the vacation days of each vacation type picked
        /// (every type when none) that fall in the period; of the active employees of the sections searched (career level when given).
        /// </summary>
        public List<ChartModel> GetDailyAttandance(DailyAttandanceSearch search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes).Union(PersonnelCodes.Ints(search.EmployeeCodesFullOption)).ToList();
            var vacations = PersonnelCodes.Ints(search.VacationTypeCodes);
            DateTime fromDate = (search.FromAttandanceDate ?? DateTime.Today).Date, toDate = (search.ToAttandanceDate ?? fromDate).Date;
            string filter = "e.Active = 1 AND e.SectionCode IN @sections AND e.EmployeeCode IN @employees AND (@careerLevel IS NULL OR e.LevelCode = @careerLevel)";
            return PersonnelChart.Query(ConnectionString,
                "SELECT 0 AS FieldCode, @attended AS FieldName, COUNT(DISTINCT CONCAT(t.EmployeeCode, '-', CONVERT(varchar(10), t.MyDate, 120))) AS Value " +
                "FROM TimeCheckInOutPureData t INNER JOIN Employee e ON e.EmployeeCode = t.EmployeeCode " +
                "WHERE t.MyDate BETWEEN @fromDate AND @toDate AND ISNULL(t.Ignored, 0) = 0 AND " + filter + " UNION ALL " +
                "SELECT v.VacationCode AS FieldCode, " + PersonnelChart.Name(LanguageId, "v") + " AS FieldName, " +
                "SUM(DATEDIFF(day, CASE WHEN l.FromDate > @fromDate THEN l.FromDate ELSE @fromDate END, CASE WHEN l.ToDate < @toDate THEN l.ToDate ELSE @toDate END) + 1) AS Value " +
                "FROM LeaveTransaction l INNER JOIN Employee e ON e.EmployeeCode = l.EmployeeCode INNER JOIN VacationType v ON v.VacationCode = l.VacationCode " +
                "WHERE l.FromDate <= @toDate AND l.ToDate >= @fromDate AND " + filter + (vacations.Count > 0 ? " AND l.VacationCode IN @vacations" : "") +
                " GROUP BY v.VacationCode, " + PersonnelChart.Name(LanguageId, "v"),
                new { sections, employees, vacations, fromDate, toDate, careerLevel = search.CareerLevelCode,
                      attended = LanguageId == Languages.Arabic ? "حضور" : "Attendance" });
        }
    }

    public partial class EmployeeDistributionRepository
    {
        /// <summary>The level's table, code and (for a drill-down) the column of the level above it: 1 location, 2 division, 3 department, 4 section.</summary>
        private static readonly Dictionary<int, Tuple<string, string>> Levels = new Dictionary<int, Tuple<string, string>>
        {
            { 1, Tuple.Create("Location", "LocationCode") },
            { 2, Tuple.Create("Division", "DivisionCode") },
            { 3, Tuple.Create("Department", "DepartmentCode") },
            { 4, Tuple.Create("Section", "SectionCode") }
        };

        /// <summary>The user's active employees of the location by the distribution level's unit (location, division, department, section).</summary>
        public List<ChartModel> GetEmployeeDistributionStatistics(string userEmployeeCodes, int distributionLevel, byte locationCode) =>
            Distribution(userEmployeeCodes, distributionLevel, locationCode, null, null);

        /// <summary>The same, inside the unit clicked: drillDownFlag is the level clicked, code its code (fieldCode when the code is a number).</summary>
        public List<ChartModel> GetEmployeeDistributionStatistics(string userEmployeeCodes, int distributionLevel, byte locationCode, int drillDownFlag, int fieldCode, string code) =>
            Distribution(userEmployeeCodes, distributionLevel, locationCode, drillDownFlag, string.IsNullOrEmpty(code) ? fieldCode.ToString() : code);

        private List<ChartModel> Distribution(string userEmployeeCodes, int distributionLevel, byte locationCode, int? parentLevel, string parentCode)
        {
            if (!Levels.ContainsKey(distributionLevel))
                return new List<ChartModel>();
            var employees = PersonnelCodes.Ints(userEmployeeCodes);
            var level = Levels[distributionLevel];
            string parentFilter = parentLevel.HasValue && Levels.ContainsKey(parentLevel.Value) ? " AND CAST(e." + Levels[parentLevel.Value].Item2 + " AS nvarchar(50)) = @parentCode" : "";
            return PersonnelChart.Query(ConnectionString,
                "SELECT CAST(u." + level.Item2 + " AS nvarchar(50)) AS Code, " + PersonnelChart.Name(LanguageId, "u") + " AS FieldName, COUNT(*) AS Value " +
                "FROM Employee e INNER JOIN " + level.Item1 + " u ON u." + level.Item2 + " = e." + level.Item2 + " " +
                "WHERE e.Active = 1 AND e.LocationCode = @locationCode AND e.EmployeeCode IN @employees" + parentFilter +
                " GROUP BY u." + level.Item2 + ", " + PersonnelChart.Name(LanguageId, "u") + " ORDER BY Value DESC",
                new { employees, locationCode, parentCode });
        }
    }

    public partial class EmployeeBirthDateRepository
    {
        /// <summary>The active employees of the sections searched whose birthday (month and day) falls in the period, by section.</summary>
        public List<ChartModel> GetBirthDatesEmpSections(DashboardModelSearch search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes).Union(PersonnelCodes.Ints(search.EmployeeCodesFullOption)).ToList();
            int from = search.FromDate.HasValue ? search.FromDate.Value.Month * 100 + search.FromDate.Value.Day : 101;
            int to = search.ToDate.HasValue ? search.ToDate.Value.Month * 100 + search.ToDate.Value.Day : 1231;
            string birthDay = "(MONTH(e.BirthDate) * 100 + DAY(e.BirthDate))";
            return PersonnelChart.Query(ConnectionString,
                "SELECT s.SectionCode AS Code, " + PersonnelChart.Name(LanguageId, "s") + " AS FieldName, COUNT(*) AS Value " +
                "FROM Employee e INNER JOIN Section s ON s.SectionCode = e.SectionCode " +
                "WHERE e.Active = 1 AND e.BirthDate IS NOT NULL AND e.SectionCode IN @sections AND e.EmployeeCode IN @employees AND " +
                (from <= to ? birthDay + " BETWEEN @from AND @to" : "(" + birthDay + " >= @from OR " + birthDay + " <= @to)") +
                " GROUP BY s.SectionCode, " + PersonnelChart.Name(LanguageId, "s") + " ORDER BY Value DESC", new { sections, employees, from, to });
        }
    }

    public partial class RequiredDocumentsRepository
    {
        /// <summary>Each required document type with the number of active employees of the sections searched who have not handed it in.</summary>
        public List<ChartModel> GetRequiredDocumentsTypes(DashboardModelSearch search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes).Union(PersonnelCodes.Ints(search.EmployeeCodesFullOption)).ToList();
            return PersonnelChart.Query(ConnectionString,
                "SELECT t.RequiredDocumentTypeCode AS FieldCode, " + PersonnelChart.Name(LanguageId, "t") + " AS FieldName, COUNT(*) AS Value " +
                "FROM Employee e CROSS JOIN RequiredDocumentType t " +
                "WHERE e.Active = 1 AND e.SectionCode IN @sections AND e.EmployeeCode IN @employees AND NOT EXISTS " +
                "(SELECT 1 FROM EmployeeRequiredDocument r WHERE r.EmployeeCode = e.EmployeeCode AND r.RequiredDocumentTypeCode = t.RequiredDocumentTypeCode) " +
                "GROUP BY t.RequiredDocumentTypeCode, " + PersonnelChart.Name(LanguageId, "t") + " ORDER BY t.RequiredDocumentTypeCode", new { sections, employees });
        }
    }

    public partial class DepartmentStatisticsRepository
    {
        /// <summary>The penalties of the period in the departments picked (every department when none) by penalty.</summary>
        public List<ChartModel> GetPenaltyTypeForDepartment(PenaltiesTypesSearch search)
        {
            var departments = PersonnelCodes.Strings(search.SrchDepartment);
            return PersonnelChart.Query(ConnectionString,
                "SELECT l.PenaltyCode AS FieldCode, " + Name("l") + " AS FieldName, COUNT(*) AS Value " +
                "FROM EmployeePenalty p INNER JOIN Employee e ON e.EmployeeCode = p.EmployeeCode INNER JOIN PenaltiesList l ON l.PenaltyCode = p.PenaltyCode " +
                "WHERE p.PenaltyDate BETWEEN @fromDate AND @toDate" + (departments.Count > 0 ? " AND e.DepartmentCode IN @departments" : "") +
                " GROUP BY l.PenaltyCode, " + Name("l") + " ORDER BY Value DESC", new { departments, fromDate = search.FromDate, toDate = search.ToDate });
        }

        /// <summary>The vacation days of the period (of the vacation types picked; every type when none) by department.</summary>
        public List<ChartModel> GetCountOfDepartmentVaction(DashboardModelSearch search)
        {
            var vacations = PersonnelCodes.Ints(search.SrcVacationCode);
            return PersonnelChart.Query(ConnectionString,
                "SELECT d.DepartmentCode AS Code, " + Name("d") + " AS FieldName, SUM(l.Days) AS Value " +
                "FROM LeaveTransaction l INNER JOIN Employee e ON e.EmployeeCode = l.EmployeeCode INNER JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
                "WHERE l.FromDate <= @toDate AND l.ToDate >= @fromDate" + (vacations.Count > 0 ? " AND l.VacationCode IN @vacations" : "") +
                " GROUP BY d.DepartmentCode, " + Name("d") + " ORDER BY Value DESC", new { vacations, fromDate = search.FromDate, toDate = search.ToDate });
        }

        /// <summary>The penalties of the period (of the penalties picked; every one when none) by department.</summary>
        public List<ChartModel> GetDepartmentPenaltiesStatistics(DashboardModelSearch search)
        {
            var penalties = PersonnelCodes.Ints(search.SrcPenaltyCode);
            return PersonnelChart.Query(ConnectionString,
                "SELECT d.DepartmentCode AS Code, " + Name("d") + " AS FieldName, COUNT(*) AS Value " +
                "FROM EmployeePenalty p INNER JOIN Employee e ON e.EmployeeCode = p.EmployeeCode INNER JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
                "WHERE p.PenaltyDate BETWEEN @fromDate AND @toDate" + (penalties.Count > 0 ? " AND p.PenaltyCode IN @penalties" : "") +
                " GROUP BY d.DepartmentCode, " + Name("d") + " ORDER BY Value DESC", new { penalties, fromDate = search.FromDate, toDate = search.ToDate });
        }
    }

    public partial class QualificationRepository
    {
        /// <summary>The active employees by qualification.</summary>
        public List<ChartModel> GetCountOfQualification()
        {
            return PersonnelChart.Query(ConnectionString,
                "SELECT ql.QualificationCode AS FieldCode, " + PersonnelChart.Name(LanguageId, "ql") + " AS FieldName, COUNT(DISTINCT e.EmployeeCode) AS Value " +
                "FROM EmployeeQualification q INNER JOIN Employee e ON e.EmployeeCode = q.EmployeeCode INNER JOIN Qualification ql ON ql.QualificationCode = q.QualificationCode " +
                "WHERE e.Active = 1 GROUP BY ql.QualificationCode, " + PersonnelChart.Name(LanguageId, "ql") + " ORDER BY Value DESC", null);
        }
    }

    /// <summary>Each section's self-service requests by the department's verdict (WF_MasterRequests.DepartmentApproval), read with Dapper.</summary>
    public partial class SectionsApprovalRepository : BaseRepository
    {
        public SectionsApprovalRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The sections of the search (comma-separated codes) with their requests pending, accepted and refused by the department.</summary>
        public List<SectionsApprovalModel> GetSectionsApproval(SectionsApprovalModel search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCode);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SectionsApprovalModel>(
                    "SELECT s.SectionCode, " + PersonnelChart.Name(LanguageId, "s") + " AS SectionName, " +
                    "SUM(CASE WHEN ISNULL(r.DepartmentApproval, 0) = @pending THEN 1 ELSE 0 END) AS PendingCount, " +
                    "SUM(CASE WHEN r.DepartmentApproval = @accepted THEN 1 ELSE 0 END) AS AcceptedCount, " +
                    "SUM(CASE WHEN r.DepartmentApproval = @refused THEN 1 ELSE 0 END) AS RefusedCount " +
                    "FROM WF_MasterRequests r INNER JOIN Employee e ON e.EmployeeCode = r.EmployeeCode INNER JOIN Section s ON s.SectionCode = e.SectionCode " +
                    "WHERE s.SectionCode IN @sections GROUP BY s.SectionCode, " + PersonnelChart.Name(LanguageId, "s") + " ORDER BY s.SectionCode",
                    new { sections, pending = (int)RequestSignatureReply.None, accepted = (int)RequestSignatureReply.Approved, refused = (int)RequestSignatureReply.Rejected }).ToList();
            }
        }
    }
}
