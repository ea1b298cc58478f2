using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The request lookups that CommonController serves (vacation and permission types, air tickets, penalties, shifts,
    /// cost centres, the lower organisation levels), read with Dapper.
    /// </summary>
    public partial class LookupRepository
    {
        private List<T> Lookup<T>(string codeColumn, string table, string where = null, object param = null, string extraColumns = "")
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<T>("SELECT " + codeColumn + extraColumns + ", Name, Arabic_Name, " + DisplayName + " AS DisplayName FROM " + table +
                    (where == null ? "" : " WHERE " + where) + " ORDER BY " + codeColumn, param).ToList();
            }
        }

        /// <summary>A list in the shape of LookupModel (LookupCode, LookupName, LookupNameAr).</summary>
        private List<LookupModel> LookupList(string codeColumn, string table, string where = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT " + codeColumn + " AS LookupCode, " + DisplayName + " AS LookupName, Arabic_Name AS LookupNameAr FROM " +
                    table + (where == null ? "" : " WHERE " + where) + " ORDER BY " + codeColumn).ToList();
            }
        }

        private const string VacationColumns = ", Abbreviation, MYColor";

        public List<LookupModel> GetEmployeeGrade() => LookupList("EmployeeGradeCode", "EmployeeGrade");

        /// <summary>The vacation types that can't be joined with others in one combined request.</summary>
        public List<VacationTypeModel> GetVacationTypesNotMultiSelect() =>
            Lookup<VacationTypeModel>("VacationCode", "VacationType", "ISNULL(IsMultiSelect, 0) = 0", null, VacationColumns);

        /// <summary>The vacation types shown on the attendance sheet.</summary>
        public List<VacationTypeModel> GetVacationTypesAttendance() =>
            Lookup<VacationTypeModel>("VacationCode", "VacationType", "ShowInAttendance = 1", null, VacationColumns);

        /// <summary>The vacation types shown on the attendance sheet that are not closed.</summary>
        public List<VacationTypeModel> GetVacationTypesAttendanceNotClosed() =>
            Lookup<VacationTypeModel>("VacationCode", "VacationType", "ShowInAttendance = 1 AND ISNULL(IsClosed, 0) = 0", null, VacationColumns);

        /// <summary>The vacation types that are not closed and are shown in the employee movements.</summary>
        public List<VacationTypeModel> GetVacationTypeNotClosedDisplayinMovements() =>
            Lookup<VacationTypeModel>("VacationCode", "VacationType", "ISNULL(IsClosed, 0) = 0 AND DisplayInMovements = 1", null, VacationColumns);

        /// <summary>Whether a request of this vacation type must carry an attached file.</summary>
        public bool IsVacationTypeAttachedFileMandatory(byte vacationTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<bool?>("SELECT IsAttachedFileMandatory FROM VacationType WHERE VacationCode = @vacationTypeCode",
                    new { vacationTypeCode }) ?? false;
            }
        }

        /// <summary>The time permission types; with haveDifferentTrack only those that go through a track of their own.</summary>
        public List<TimePermissionsTypeModel> GetPermissionTypes(bool haveDifferentTrack) =>
            Lookup<TimePermissionsTypeModel>("TimePermissionTypeCode", "TimePermissionsType", "(@haveDifferentTrack = 0 OR HaveDifferentTrack = 1)", new { haveDifferentTrack },
                ", TimePermissionTypeCode AS TimePermissionCode");

        public TimePermissionsTypeModel GetPermissionType(int timePermissionCode) =>
            Lookup<TimePermissionsTypeModel>("TimePermissionTypeCode", "TimePermissionsType", "TimePermissionTypeCode = @timePermissionCode", new { timePermissionCode }).FirstOrDefault();

        public List<PermissionStatusModel> GetPermissionStatuses() => Lookup<PermissionStatusModel>("PermissionStatusCode", "PermissionStatus");

        public List<AirlinesCompanyModel> GetAirlinesCompanies() => Lookup<AirlinesCompanyModel>("AirlinesCompanyCode", "AirlinesCompany");

        public List<AirlineModel> GetAirlines() => Lookup<AirlineModel>("AirlineCode", "Airline");

        public List<AirTicketConditionModel> GetAirTicketConditions() => Lookup<AirTicketConditionModel>("AirTicketConditionCode", "AirTicketCondition");

        public List<PenaltiesListModel> GetPenalitiesList() => Lookup<PenaltiesListModel>("PenaltyCode", "PenaltiesList");

        public List<OvertimeEventTypeModel> GetOvertimeEventTypes() => Lookup<OvertimeEventTypeModel>("OvertimeEventTypeCode", "OvertimeEventType");

        public List<LookupModel> GetInsteadTimeSign() => LookupList("InsteadTimeSignCode", "InsteadTimeSign");

        public List<LookupModel> GetPartShift() => LookupList("PartShiftCode", "PartShift");

        public List<LookupModel> GetCostCenter() => LookupList("CostCenterCode", "CostCenter");

        /// <summary>The cost centres with the code before the name.</summary>
        public List<LookupModel> GetCostCenterWithCode()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT CostCenterCode AS LookupCode, CAST(CostCenterCode AS nvarchar(20)) + ' - ' + " + DisplayName +
                    " AS LookupName, Arabic_Name AS LookupNameAr FROM CostCenter ORDER BY CostCenterCode").ToList();
            }
        }

        /// <summary>The name of the manager of a cost centre.</summary>
        public string GetMangerCostCenter(string costCenter)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<string>("SELECT e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " FROM CostCenter c INNER JOIN Employee e ON e.EmployeeCode = c.ManagerCode " +
                    "WHERE CAST(c.CostCenterCode AS nvarchar(20)) = @costCenter", new { costCenter });
            }
        }

        public List<LookupModel> GetFaculties() => LookupList("FacultyCode", "Faculty");

        public List<LookupModel> GetRelativeTypes() => LookupList("RelativeTypeCode", "RelativeTypes");

        public List<LookupModel> GetShiftTypesAttendance() => LookupList("ShiftTypeCode", "ShiftType");

        public List<LookupModel> GetJobTypes() => LookupList("JobTypeCode", "JobType");

        public List<Org4Model> GetOrg4() => Lookup<Org4Model>("Org4Code", "Org4", null, null, ", FatherCode");

        public List<Org5Model> GetOrg5() => Lookup<Org5Model>("Org5Code", "Org5", null, null, ", FatherCode");

        public List<Org6Model> GetOrg6() => Lookup<Org6Model>("Org6Code", "Org6", null, null, ", FatherCode");
    }
}
