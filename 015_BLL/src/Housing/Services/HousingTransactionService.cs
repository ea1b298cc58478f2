using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Housing;

namespace BLL.Housing.Services
{
    public interface IHousingTransactionService
    {
        /// <summary>The result of the last Save or Remove: above 0 done, -1 the room is full, -2 the employee is housed in another room, 0 failed.</summary>
        int OperationResult { get; }
        List<HousingTransactionModel> GetAll(HousingTransactionModel search, Languages language);
        HousingTransactionModel GetById(int serial, Languages language);
        HousingTransactionModel GetById(HousingTransactionModel search, Languages language);
        void Save(HousingTransactionModel model);
        void Remove(int serial);
        int GetNumberOfAvailablePlacesOfRoom(string roomNumber);
    }

    /// <summary>
    /// The employees' housing in the staff rooms (table HousingTransaction) in the signed-in branch's database. An employee is
    /// housed in one room at a time, and a room holds no more employees than its capacity.
    /// </summary>
    public class HousingTransactionService : IHousingTransactionService
    {
        private static string ConnectionString => AppBranchProperties.BranchAppConnection;

        public int OperationResult { get; private set; }

        private static string Select(Languages language) =>
            "SELECT h.Serial, h.EmployeeCode, " + (language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, e.SectionCode, " +
            "h.RoomNumber, r.BuildingCode, h.HousingTypeCode, " + (language == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS HousingTypeName, h.Position, h.HousingDate " +
            "FROM HousingTransaction h LEFT JOIN Employee e ON e.EmployeeCode = h.EmployeeCode LEFT JOIN StaffRoom r ON r.RoomNumber = h.RoomNumber " +
            "LEFT JOIN HousingType t ON t.HousingTypeCode = h.HousingTypeCode ";

        /// <summary>The housing of the employee, or of the room, within the sections (comma separated) when given.</summary>
        public List<HousingTransactionModel> GetAll(HousingTransactionModel search, Languages language)
        {
            var sections = (search?.SectionCode ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<HousingTransactionModel>(Select(language) +
                    "WHERE (@employeeCode IS NULL OR h.EmployeeCode = @employeeCode) AND (@roomNumber IS NULL OR h.RoomNumber = @roomNumber) " +
                    (sections.Count > 0 ? "AND e.SectionCode IN @sections " : "") + "ORDER BY h.RoomNumber, h.Serial",
                    new { employeeCode = search?.EmployeeCode, roomNumber = string.IsNullOrEmpty(search?.RoomNumber) ? null : search.RoomNumber, sections }).ToList();
            }
        }

        public HousingTransactionModel GetById(int serial, Languages language)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<HousingTransactionModel>(Select(language) + "WHERE h.Serial = @serial", new { serial });
            }
        }

        public HousingTransactionModel GetById(HousingTransactionModel search, Languages language) => GetById(search.Serial.GetValueOrDefault(), language);

        public void Save(HousingTransactionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (model.EmployeeCode > 0 && connection.ExecuteScalar<int>("SELECT COUNT(1) FROM HousingTransaction WHERE EmployeeCode = @EmployeeCode AND RoomNumber <> @RoomNumber " +
                    "AND (@Serial IS NULL OR Serial <> @Serial)", model) > 0)
                {
                    OperationResult = -2;
                    return;
                }
                if (FreePlaces(connection, model.RoomNumber, model.Serial) <= 0)
                {
                    OperationResult = -1;
                    return;
                }
                if (model.Serial.HasValue)
                {
                    OperationResult = connection.Execute("UPDATE HousingTransaction SET EmployeeCode = @EmployeeCode, RoomNumber = @RoomNumber, HousingTypeCode = @HousingTypeCode, " +
                        "Position = @Position, HousingDate = @HousingDate WHERE Serial = @Serial", model);
                }
                else
                {
                    model.Serial = connection.ExecuteScalar<int>("INSERT INTO HousingTransaction (EmployeeCode, RoomNumber, HousingTypeCode, Position, HousingDate) " +
                        "VALUES (@EmployeeCode, @RoomNumber, @HousingTypeCode, @Position, @HousingDate); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                    OperationResult = model.Serial > 0 ? 1 : 0;
                }
            }
        }

        public void Remove(int serial)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM HousingTransaction WHERE Serial = @serial", new { serial });
            }
        }

        public int GetNumberOfAvailablePlacesOfRoom(string roomNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return FreePlaces(connection, roomNumber, null);
            }
        }

        /// <summary>The room's capacity less the employees housed in it (the housing being edited left out).</summary>
        private static int FreePlaces(SqlConnection connection, string roomNumber, int? serial) =>
            connection.ExecuteScalar<int>("SELECT ISNULL((SELECT Capacity FROM StaffRoom WHERE RoomNumber = @roomNumber), 0) - " +
                "(SELECT COUNT(1) FROM HousingTransaction WHERE RoomNumber = @roomNumber AND (@serial IS NULL OR Serial <> @serial))", new { roomNumber, serial });
    }
}
