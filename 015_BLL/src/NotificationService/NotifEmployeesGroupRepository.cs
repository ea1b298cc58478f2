using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.NotificationService;
using Models.NotificationService.Resources;

namespace BLL.NotificationService
{
    /// <summary>
    /// The named employee groups that notification mails go to (tables NotifEmployeesGroup and NotifEmployeesGroupDetails, one row
    /// an employee), with Dapper; employees are read from Employee (EmployeeCode, Name, Arabic_Name, EMail, SectionCode, Active,
    /// EmployeeType).
    /// </summary>
    public class NotifEmployeesGroupRepository : BaseRepository
    {
        private const string Columns = "NotifEmployeesGroupId, GroupName, GroupArabic_Name, EMail, EmployeeType";

        public NotifEmployeesGroupRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<NotifEmployeesGroupModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotifEmployeesGroupModel>("SELECT " + Columns + " FROM NotifEmployeesGroup ORDER BY NotifEmployeesGroupId").ToList();
            }
        }

        public NotifEmployeesGroupModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QuerySingle<NotifEmployeesGroupModel>("SELECT " + Columns + " FROM NotifEmployeesGroup WHERE NotifEmployeesGroupId = @id", new { id });
                model.NotifEmployeesGroupDetails = connection.Query<NotifEmployeesGroupDetailsModel>(
                    "SELECT NotifEmployeesGroupDetailsId, NotifEmployeesGroupId, EmployeeCode, 1 AS IsSelected FROM NotifEmployeesGroupDetails WHERE NotifEmployeesGroupId = @id",
                    new { id }).ToList();
                return model;
            }
        }

        /// <summary>Adds the group with its employees; returns its new id (OperationResult 1 when written).</summary>
        public int Add(NotifEmployeesGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var id = connection.ExecuteScalar<int>(
                        "INSERT INTO NotifEmployeesGroup (GroupName, GroupArabic_Name, EMail, EmployeeType) VALUES (@GroupName, @GroupArabic_Name, @EMail, @EmployeeType); " +
                        "SELECT CAST(SCOPE_IDENTITY() AS int)", model, transaction);
                    InsertDetails(connection, transaction, id, model);
                    transaction.Commit();
                    OperationResult = id > 0 ? 1 : 0;
                    return id;
                }
            }
        }

        /// <summary>Writes the group and replaces its employees with the model's selected ones; OperationResult 1 when the group exists.</summary>
        public void Edit(NotifEmployeesGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var rows = connection.Execute(
                        "UPDATE NotifEmployeesGroup SET GroupName = @GroupName, GroupArabic_Name = @GroupArabic_Name, EMail = @EMail, EmployeeType = @EmployeeType " +
                        "WHERE NotifEmployeesGroupId = @NotifEmployeesGroupId", model, transaction);
                    connection.Execute("DELETE FROM NotifEmployeesGroupDetails WHERE NotifEmployeesGroupId = @NotifEmployeesGroupId", model, transaction);
                    InsertDetails(connection, transaction, model.NotifEmployeesGroupId.GetValueOrDefault(), model);
                    transaction.Commit();
                    OperationResult = rows > 0 ? 1 : 0;
                }
            }
        }

        private static void InsertDetails(SqlConnection connection, SqlTransaction transaction, int id, NotifEmployeesGroupModel model)
        {
            foreach (var employeeCode in (model.NotifEmployeesGroupDetails ?? new List<NotifEmployeesGroupDetailsModel>())
                .Where(d => d.IsSelected).Select(d => d.EmployeeCode).Distinct())
            {
                connection.Execute("INSERT INTO NotifEmployeesGroupDetails (NotifEmployeesGroupId, EmployeeCode) VALUES (@id, @employeeCode)",
                    new { id, employeeCode }, transaction);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM NotifEmployeesGroupDetails WHERE NotifEmployeesGroupId = @id", new { id }, transaction);
                    OperationResult = connection.Execute("DELETE FROM NotifEmployeesGroup WHERE NotifEmployeesGroupId = @id", new { id }, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// The active employees (Active 1 or 3) of the given team that no other group holds, of the sections (all when none) and of the
        /// employee type (0 permanent, 1 casual, other values both); IsSelected marks those of this group.
        /// </summary>
        public List<NotifEmployeesGroupDetailsModel> GetNotifEmployeesGroupDetails(int notifEmployeesGroupId, List<string> sectionCode, byte employeeType, List<int> teamEmployees)
        {
            sectionCode = sectionCode ?? new List<string>();
            teamEmployees = teamEmployees ?? new List<int>();
            if (teamEmployees.Count == 0)
                return new List<NotifEmployeesGroupDetailsModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotifEmployeesGroupDetailsModel>(
                    "SELECT e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.EMail, @id AS NotifEmployeesGroupId, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM NotifEmployeesGroupDetails d WHERE d.NotifEmployeesGroupId = @id AND d.EmployeeCode = e.EmployeeCode) THEN 1 ELSE 0 END AS bit) AS IsSelected " +
                    "FROM Employee e WHERE e.EmployeeCode IN @teamEmployees AND e.Active IN (1, 3) " +
                    "AND NOT EXISTS (SELECT 1 FROM NotifEmployeesGroupDetails o WHERE o.NotifEmployeesGroupId <> @id AND o.EmployeeCode = e.EmployeeCode) " +
                    "AND (@anySection = 1 OR e.SectionCode IN @sections) AND (@employeeType NOT IN (0, 1) OR e.EmployeeType = @employeeType) ORDER BY e.EmployeeCode",
                    new
                    {
                        id = notifEmployeesGroupId,
                        teamEmployees = teamEmployees.Distinct().ToList(),
                        anySection = sectionCode.Count == 0 ? 1 : 0,
                        sections = sectionCode.Count == 0 ? new List<string> { string.Empty } : sectionCode,
                        employeeType = (int)employeeType
                    }).ToList();
            }
        }

        /// <summary>The sections of the group's employees.</summary>
        public List<string> GetEmailGroupSections(int notifEmployeesGroupId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>(
                    "SELECT DISTINCT e.SectionCode FROM NotifEmployeesGroupDetails d INNER JOIN Employee e ON e.EmployeeCode = d.EmployeeCode " +
                    "WHERE d.NotifEmployeesGroupId = @notifEmployeesGroupId", new { notifEmployeesGroupId }).ToList();
            }
        }

        /// <summary>The employee types a group may take: 0 permanent, 1 casual, 2 all.</summary>
        public static List<LookupModel> GetEmployeesTypes()
        {
            return new List<LookupModel>
            {
                new LookupModel { LookupCode = 0, LookupName = EmailEmployeesGroupRes.PermanentLabel },
                new LookupModel { LookupCode = 1, LookupName = EmailEmployeesGroupRes.CasualLabel },
                new LookupModel { LookupCode = 2, LookupName = EmailEmployeesGroupRes.AllEmployeeLabel }
            };
        }
    }
}
