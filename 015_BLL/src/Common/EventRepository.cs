using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The calendar's events and their invited employees (tables Event and EventEmployee) on SQL Server,
    /// read and written with Dapper. Writes join the caller's TransactionScope, if any.
    /// </summary>
    public class EventRepository : BaseRepository, IRepository<EventModel, int>
    {
        public EventRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn
        {
            get { return LanguageId == Languages.Arabic ? "Arabic_Name" : "Name"; }
        }

        private string Select
        {
            get
            {
                return "SELECT ev.EventCode, ev.Title, ev.Description, ev.Start, ev.[End], ev.Start AS StartWithTime, ev.[End] AS EndWithTime, ev.IsAllDay, " +
                    "ev.CreatedBy, u.UserName AS CreatorName, ev.CreationDate, ev.CreationDateHijri, ev.ModifiedBy, ev.ModificationDate, ev.ModificationDateHijri " +
                    "FROM [Event] ev LEFT JOIN SecurityUser u ON u.SecurityUserCode = ev.CreatedBy ";
            }
        }

        public List<EventModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EventModel>(Select + "ORDER BY ev.Start").ToList();
            }
        }

        /// <summary>
        /// The events the user created and those the user's employee is invited to.
        /// </summary>
        public List<EventModel> GetAll(int userCode, int? employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EventModel>(Select +
                    "WHERE ev.CreatedBy = @userCode OR EXISTS (SELECT 1 FROM EventEmployee ee WHERE ee.EventCode = ev.EventCode AND ee.EmployeeCode = @employeeCode) " +
                    "ORDER BY ev.Start", new { userCode, employeeCode }).ToList();
            }
        }

        public EventModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EventModel>(Select + "WHERE ev.EventCode = @id", new { id });
            }
        }

        /// <summary>
        /// The event with its invited employees (what the audit log records).
        /// </summary>
        public EventModel GetEventById(int id)
        {
            var model = GetById(id);
            if (model != null) model.EventEmployees = GetEventEmployees(id);
            return model;
        }

        /// <summary>
        /// The employees invited to the event.
        /// </summary>
        public List<EventEmployeeModel> GetEventEmployees(int eventCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EventEmployeeModel>(
                    "SELECT e.EmployeeCode, e.EmployeeCode AS EmpCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, CAST(1 AS bit) AS IsChecked " +
                    "FROM EventEmployee ee INNER JOIN Employee e ON e.EmployeeCode = ee.EmployeeCode WHERE ee.EventCode = @eventCode ORDER BY e.EmployeeCode",
                    new { eventCode }).ToList();
            }
        }

        /// <summary>
        /// The employees of the given sections, IsChecked when invited to the event; with
        /// <paramref name="isChecked"/> only the invited (true) or the others (false).
        /// </summary>
        public List<EventEmployeeModel> GetEventEmployees(int? eventCode, IEnumerable<string> sections, bool? isChecked)
        {
            var sectionList = sections.ToList();
            if (sectionList.Count == 0) return new List<EventEmployeeModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                var employees = connection.Query<EventEmployeeModel>(
                    "SELECT e.EmployeeCode, e.EmployeeCode AS EmpCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
                    "CAST(CASE WHEN ee.EmployeeCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsChecked FROM Employee e " +
                    "LEFT JOIN EventEmployee ee ON ee.EmployeeCode = e.EmployeeCode AND ee.EventCode = @eventCode " +
                    "WHERE e.SectionCode IN @sectionList ORDER BY e.EmployeeCode", new { eventCode, sectionList }).ToList();
                return isChecked.HasValue ? employees.Where(p => p.IsChecked == isChecked.Value).ToList() : employees;
            }
        }

        /// <summary>
        /// The user's sections, IsChecked when an employee of the section is invited to the event.
        /// </summary>
        public List<EventSectionModel> GetEventSections(int? eventCode, List<string> userSections)
        {
            if (userSections == null || userSections.Count == 0) return new List<EventSectionModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EventSectionModel>(
                    "SELECT s.SectionCode, s." + NameColumn + " AS SectionName, CAST(CASE WHEN EXISTS (SELECT 1 FROM EventEmployee ee " +
                    "INNER JOIN Employee e ON e.EmployeeCode = ee.EmployeeCode WHERE ee.EventCode = @eventCode AND e.SectionCode = s.SectionCode) " +
                    "THEN 1 ELSE 0 END AS bit) AS IsChecked FROM Section s WHERE s.SectionCode IN @userSections ORDER BY s.SectionCode",
                    new { eventCode, userSections }).ToList();
            }
        }

        public int Add(EventModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO [Event] (Title, Description, Start, [End], IsAllDay, CreatedBy, CreationDate, CreationDateHijri) " +
                    "VALUES (@Title, @Description, @StartWithTime, @EndWithTime, @IsAllDay, @CreatedBy, @CreationDate, @CreationDateHijri); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                SaveEmployees(connection, code, model.EventEmployees);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(EventModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE [Event] SET Title = @Title, Description = @Description, Start = @StartWithTime, [End] = @EndWithTime, IsAllDay = @IsAllDay, " +
                    "ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE EventCode = @EventCode", model);
                SaveEmployees(connection, model.EventCode.GetValueOrDefault(), model.EventEmployees);
            }
        }

        private static void SaveEmployees(SqlConnection connection, int eventCode, List<EventEmployeeModel> employees)
        {
            connection.Execute("DELETE FROM EventEmployee WHERE EventCode = @eventCode", new { eventCode });
            if (employees == null) return;
            connection.Execute("INSERT INTO EventEmployee (EventCode, EmployeeCode) VALUES (@eventCode, @EmployeeCode)",
                employees.Select(p => new { eventCode, p.EmployeeCode }));
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM EventEmployee WHERE EventCode = @id", new { id });
                OperationResult = connection.Execute("DELETE FROM [Event] WHERE EventCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
