using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Personnel;
using Models.Dashboard.Resources;

namespace BLL.Dashboard.Personnel
{
    /// <summary>
    /// The employees' documents that expire (or are missing), for the personnel dashboard's expiry/missed notification screens and charts,
    /// read with Dapper. Each notification category (68-81, as CommonHelper.GetExpiryNotificationsCategories numbers them) is one date
    /// column of Employee. Partial.
    /// </summary>
    public partial class ExpiryNotificationsRepository : BaseRepository
    {
        public ExpiryNotificationsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The Employee date column of each notification category.</summary>
        private static readonly Dictionary<int, string> CategoryColumns = new Dictionary<int, string>
        {
            { 68, "ProbationEndDate" },
            { 69, "ContractExpireDate" },
            { 70, "IDExpireDate" },
            { 71, "MilitaryExpireDate" },
            { 72, "HealthCardExpireDate" },
            { 73, "DrivingLicenseExpireDate" },
            { 74, "MedicalInsuranceExpireDate" },
            { 75, "RescueCertificateExpireDate" },
            { 76, "SkillTestExpireDate" },
            { 77, "MarineCertificateExpireDate" },
            { 78, "CriminalInvestigationExpireDate" },
            { 79, "WorkPermitExpireDate" },
            { 80, "ResidenceExpireDate" },
            { 81, "RetirementDate" }
        };

        /// <summary>The categories whose document can be missing (CommonHelper.GetMissedNotificationsCategories).</summary>
        private static readonly int[] MissedCategories = { 72, 73, 75, 76, 77, 79 };

        /// <summary>The work permit category: only employees who are not citizens of the country need one.</summary>
        private const int WorkPermissionsCategory = 79;

        private static string CategoryName(int code)
        {
            switch (code)
            {
                case 68: return DashboardRes.MsgExpiredProbationPeriod;
                case 69: return DashboardRes.MsgContractExpiration;
                case 70: return DashboardRes.MsgIdPersonalExpiration;
                case 71: return DashboardRes.MsgMilitaryCertificate;
                case 72: return DashboardRes.MsgHealthCard;
                case 73: return DashboardRes.MsgDrivingLicense;
                case 74: return DashboardRes.MsgMedicalInsurance;
                case 75: return DashboardRes.MsgRescueCertificate;
                case 76: return DashboardRes.MsgSkillTestCertificate;
                case 77: return DashboardRes.MsgMarineCertificate;
                case 78: return DashboardRes.MsgCriminalInvestigation;
                case 79: return DashboardRes.MsgWorkPermissions;
                case 80: return DashboardRes.MsgResidenceExpiration;
                case 81: return DashboardRes.MsgRetirement;
                default: return string.Empty;
            }
        }

        private string EmployeeColumns =>
            "e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
            (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS SectionName, " +
            (LanguageId == Languages.Arabic ? "d.Arabic_Name" : "d.Name") + " AS DepartmentName, " +
            (LanguageId == Languages.Arabic ? "p.Arabic_Name" : "p.Name") + " AS PositionName, e.HiringDate";

        private const string EmployeeTables = " FROM Employee e LEFT JOIN Section s ON s.SectionCode = e.SectionCode LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode" +
                                              " LEFT JOIN Position p ON p.PositionCode = e.PositionCode";

        /// <summary>The filter every query shares: active employees of the sections searched, among the user's employees.</summary>
        private const string EmployeeFilter = " WHERE e.Active = 1 AND e.SectionCode IN @sections AND e.EmployeeCode IN @employees";

        /// <summary>The work permit is missing only for an employee whose nationality is not of the user's country.</summary>
        private const string NotCitizen = " AND NOT EXISTS (SELECT 1 FROM Nationality n WHERE n.NationalityCode = e.NationalityCode AND n.CountryCode = @countryCode)";

        private static IEnumerable<int> Chosen(IEnumerable<int> categories, int? code) =>
            code.HasValue && code.Value > 0 ? categories.Where(c => c == code.Value) : categories;

        private static object Parameters(ExpiryNotificationSearch search, string countryCode = null) => new
        {
            sections = PersonnelCodes.Strings(search.SectionCodes),
            employees = PersonnelCodes.Ints(search.EmployeeCodes).Union(PersonnelCodes.Ints(search.EmployeeCodesFullOption)).ToList(),
            fromDate = search.FromDate,
            toDate = search.ToDate,
            countryCode
        };

        /// <summary>Expired-in-the-period condition of a category's column.</summary>
        private static string ExpiresBetween(string column) =>
            " AND e." + column + " IS NOT NULL AND (@fromDate IS NULL OR e." + column + " >= @fromDate) AND (@toDate IS NULL OR e." + column + " <= @toDate)";

        private static string MissedCondition(int category) =>
            " AND e." + CategoryColumns[category] + " IS NULL" + (category == WorkPermissionsCategory ? NotCitizen : "");

        /// <summary>The documents of the category searched (all categories when none) that expire between the search dates.</summary>
        public List<ExpiryNotificationModel> GetExpiryNotifications(ExpiryNotificationSearch search)
        {
            var categories = Chosen(CategoryColumns.Keys, search.ExpiryNotificationCode).ToList();
            if (categories.Count == 0)
                return new List<ExpiryNotificationModel>();

            string sql = string.Join(" UNION ALL ", categories.Select(c =>
                "SELECT " + c + " AS ExpiryNotificationCode, e." + CategoryColumns[c] + " AS ExpireDate, " + EmployeeColumns + EmployeeTables + EmployeeFilter +
                ExpiresBetween(CategoryColumns[c]))) + " ORDER BY ExpireDate, EmployeeCode";

            using (var connection = new SqlConnection(ConnectionString))
            {
                var result = connection.Query<ExpiryNotificationModel>(sql, Parameters(search)).ToList();
                result.ForEach(r => r.ExpiryNotificationName = CategoryName(r.ExpiryNotificationCode));
                return result;
            }
        }

        /// <summary>The employees with no document of the missed category searched (all of them when none).</summary>
        public List<ExpiryNotificationModel> GetMissedNotifications(ExpiryNotificationSearch search, string countryCode)
        {
            var categories = Chosen(MissedCategories, search.ExpiryNotificationCode).ToList();
            if (categories.Count == 0)
                return new List<ExpiryNotificationModel>();

            string sql = string.Join(" UNION ALL ", categories.Select(c =>
                "SELECT " + c + " AS ExpiryNotificationCode, " + EmployeeColumns + EmployeeTables + EmployeeFilter + MissedCondition(c))) +
                " ORDER BY ExpiryNotificationCode, EmployeeCode";

            using (var connection = new SqlConnection(ConnectionString))
            {
                var result = connection.Query<ExpiryNotificationModel>(sql, Parameters(search, countryCode)).ToList();
                result.ForEach(r => r.ExpiryNotificationName = CategoryName(r.ExpiryNotificationCode));
                return result;
            }
        }

        /// <summary>One bar per category: how many documents expire between the search dates.</summary>
        public List<ChartModel> GetExpiryNotificationsExpiredStatistics(ExpiryNotificationSearch search)
        {
            var categories = Chosen(CategoryColumns.Keys, search.ExpiryNotificationCode).ToList();
            return Count(categories, c => ExpiresBetween(CategoryColumns[c]), Parameters(search));
        }

        /// <summary>One bar per missed category: how many employees have no such document.</summary>
        public List<ChartModel> GetExpiryNotificationsMissedStatistics(ExpiryNotificationSearch search, string countryCode)
        {
            var categories = Chosen(MissedCategories, search.ExpiryNotificationCode).ToList();
            return Count(categories, MissedCondition, Parameters(search, countryCode));
        }

        private List<ChartModel> Count(List<int> categories, Func<int, string> condition, object parameters)
        {
            if (categories.Count == 0)
                return new List<ChartModel>();

            string sql = string.Join(" UNION ALL ", categories.Select(c =>
                "SELECT " + c + " AS FieldCode, COUNT(*) AS Value FROM Employee e" + EmployeeFilter + condition(c)));

            using (var connection = new SqlConnection(ConnectionString))
            {
                var result = connection.Query<ChartModel>(sql, parameters).ToList();
                result.ForEach(r => r.FieldName = CategoryName(r.FieldCode));
                return result;
            }
        }
    }
}
