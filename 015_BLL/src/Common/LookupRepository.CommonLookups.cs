using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.Common
{
    /// <summary>
    /// The drop-down lists that CommonController serves (personal, payroll and workflow lookups), read with Dapper.
    /// Each list holds the code, both names, and DisplayName: the name in the user's language.
    /// </summary>
    public partial class LookupRepository
    {
        private string NameColumn => LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";

        private List<T> Lookup<T>(string codeColumn, string table, string where = null, object param = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<T>("SELECT " + codeColumn + ", Name, Arabic_Name, " + NameColumn + " AS DisplayName FROM " + table +
                    (where == null ? "" : " WHERE " + where) + " ORDER BY " + codeColumn, param).ToList();
            }
        }

        /// <summary>The same list with the code before the name: "code - name".</summary>
        private List<T> LookupWithCodes<T>(string codeColumn, string table)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<T>("SELECT " + codeColumn + ", Name, Arabic_Name, CAST(" + codeColumn + " AS nvarchar(20)) + ' - ' + " + NameColumn +
                    " AS DisplayName FROM " + table + " ORDER BY " + codeColumn).ToList();
            }
        }

        /// <summary>A list in the shape of LookupModel (LookupCode, LookupName, LookupNameAr).</summary>
        private List<LookupModel> LookupList(string codeColumn, string table)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT " + codeColumn + " AS LookupCode, " + NameColumn + " AS LookupName, Arabic_Name AS LookupNameAr FROM " +
                    table + " ORDER BY " + codeColumn).ToList();
            }
        }

        public List<EducationStatusModel> GetEducationStatus() => Lookup<EducationStatusModel>("EducationStatusCode", "EducationStatus");

        public List<ContractModel> GetContracts() => Lookup<ContractModel>("ContractCode, Period", "Contract");

        public List<GradeModel> GetGrades() => Lookup<GradeModel>("GradeCode", "Grade");

        public List<PromotionReasonModel> GetPromotionResons() => Lookup<PromotionReasonModel>("PromotionReasonCode", "PromotionReason");

        public List<CitiesModel> GetCities() => Lookup<CitiesModel>("CityCode", "Cities");

        /// <summary>The time permission types that the payroll counts (TimePermissionsType.FromPayroll).</summary>
        public List<TimePermissionsTypeModel> GetPermissionTypesFromPayroll() =>
            Lookup<TimePermissionsTypeModel>("TimePermissionTypeCode", "TimePermissionsType", "FromPayroll = 1");

        public List<BankModel> GetBanks() => Lookup<BankModel>("BankCode", "Bank");

        public List<MaritalStatusModel> GetMaritalStatus() => Lookup<MaritalStatusModel>("MaritalStatusCode", "MaritalStatus");

        public List<MilitaryModel> GetMilitary() => Lookup<MilitaryModel>("MilitaryCode", "Military");

        public List<NationalityModel> GetNationality() => Lookup<NationalityModel>("NationalityCode", "Nationality");

        public List<NationalityModel> GetNationalityWithCodes() => LookupWithCodes<NationalityModel>("NationalityCode", "Nationality");

        public List<LookupModel> GetReligion() => LookupList("ReligionCode", "Religion");

        public List<HRStatusModel> GetHRStatuses() => Lookup<HRStatusModel>("HRStatusCode", "HRStatus");

        public List<CurrencyModel> GetCurriences() => Lookup<CurrencyModel>("CurrencyCode", "Currency");

        public List<VacationCalculationWayModel> GetVacationCalculationWays() => Lookup<VacationCalculationWayModel>("VacationCalculationWayCode", "VacationCalculationWay");

        public List<IDTypesCodeModel> GetPassportIdType() => Lookup<IDTypesCodeModel>("IDTypeCode", "IDTypesCode");

        public List<InsuranceTypeModel> GetInsuranceTypes() => Lookup<InsuranceTypeModel>("InsuranceTypeCode", "InsuranceType");

        public List<InsurerModel> GetInsurers() => Lookup<InsurerModel>("InsurerCode", "Insurer");

        public List<InsurerModel> GetInsuranceWithCodes() => LookupWithCodes<InsurerModel>("InsurerCode", "Insurer");

        public List<ResignationReasonModel> GetResignationReasons() => Lookup<ResignationReasonModel>("ResignationReasonCode", "ResignationReason");

        public List<SetUpTypeModel> GetSetUpType() => Lookup<SetUpTypeModel>("SetUpTypeCode", "SetUpType");

        public List<LookupModel> GetTrainingCourses() => LookupList("CourseCode", "TR_Course");

        public List<LookupModel> GetQualifications() => LookupList("QualificationCode", "Qualification");

        public List<LookupModel> GetLanguages() => LookupList("LanguageCode", "Language");

        /// <summary>The user types a notification can be sent to: the ones with these codes.</summary>
        public List<UserTypeModel> GetUserTypesNotification(int[] userTypeCodes) => GetUserTypesAvailable(userTypeCodes);

        /// <summary>The outside users that were hired (linked to an employee) and are active.</summary>
        public List<ForeignerUserModel> GetIsHiredForeignerUser(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ForeignerUserModel>("SELECT ForeignerUserCode, UserName, Email, Name, Arabic_Name, PhoneNumber, EmployeeCode, IsActive FROM ForeignerUser " +
                    "WHERE EmployeeCode IS NOT NULL AND IsActive = 1 ORDER BY ForeignerUserCode").ToList();
            }
        }

        public List<GeneralTypeModel> GetGeneralTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<GeneralTypeModel>("SELECT GeneralTypeCode, " + NameColumn + " AS Name, Arabic_Name FROM GeneralType ORDER BY GeneralTypeCode").ToList();
            }
        }

        /// <summary>The reports of the consolidated dashboard that read one branch.</summary>
        public List<ConsolidatedReportModel> GetConsolidatedReport() => ConsolidatedReports(false);

        /// <summary>The reports of the consolidated dashboard that sum every branch.</summary>
        public List<ConsolidatedReportModel> GetConsolidatedReportForAllBranchs() => ConsolidatedReports(true);

        private List<ConsolidatedReportModel> ConsolidatedReports(bool forAllBranches)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ConsolidatedReportModel>("SELECT ReportCode, Name, Arabic_Name, " + NameColumn + " AS DisplayName, ForAllBranches FROM ConsolidatedReport " +
                    "WHERE ISNULL(ForAllBranches, 0) = @forAllBranches ORDER BY ReportCode", new { forAllBranches }).ToList();
            }
        }

        /// <summary>The accounts that are no parent of another account (the ones entries can be posted to), from the database given.</summary>
        public List<AccountsChartModel> GetAccountsChartNotParentId(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<AccountsChartModel>("SELECT a.AccountId, a.AccountCode, a.ParentId, a.Name, a.Arabic_Name, a." + NameColumn + " AS DisplayName FROM AccountsChart a " +
                    "WHERE NOT EXISTS (SELECT 1 FROM AccountsChart c WHERE c.ParentId = a.AccountId) ORDER BY a.AccountCode").ToList();
            }
        }
    }
}
