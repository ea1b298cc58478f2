using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Housing;

namespace BLL.Housing.Services
{
    public interface IHousingLookupService
    {
        IEnumerable<HousingTypeModel> GetHousingTypes();
        IEnumerable<HousingTypeModel> GetHousingTypesWithCodes();
        IEnumerable<HousingBuildingModel> GetHousingBuildings();
        IEnumerable<HousingBuildingModel> GetHousingBuildingsWithCodes();
        IEnumerable<StaffRoomModel> GetStaffRooms(string buildingCode, string roomNumber);
        IEnumerable<StaffRoomModel> GetStaffRoomsWithCode();
        IEnumerable<StaffRoomsTypesModel> GetStaffRoomsTypesWithCode();
    }

    /// <summary>
    /// The lists of the staff housing (housing types, buildings, rooms with their occupation, room types) from the signed-in
    /// branch's database, named in the user's language; the "WithCode(s)" lists put the code before the name.
    /// </summary>
    public class HousingLookupService : IHousingLookupService
    {
        private static string ConnectionString => AppBranchProperties.BranchAppConnection;

        private static string Name(string alias) => (AppBranchProperties.CurrentLanguage == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name");

        private static List<T> Query<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<T>(sql, parameters).ToList();
            }
        }

        private static string HousingTypes(bool withCode) =>
            "SELECT t.HousingTypeCode, t.Name, t.Arabic_Name, " + (withCode ? "CAST(t.HousingTypeCode AS nvarchar(20)) + ' - ' + " : "") + Name("t") + " AS DisplayName FROM HousingType t ORDER BY t.HousingTypeCode";

        private static string Buildings(bool withCode) =>
            "SELECT b.BuildingCode, b.Name, b.Arabic_Name, " + (withCode ? "b.BuildingCode + ' - ' + " : "") + Name("b") + " AS DisplayName FROM HousingBuilding b ORDER BY b.BuildingCode";

        private static string Rooms =>
            "SELECT r.RoomNumber, r.BuildingCode, " + Name("b") + " AS BuildingName, r.RoomTypeCode, r.Capacity, " +
            "(SELECT COUNT(1) FROM HousingTransaction h WHERE h.RoomNumber = r.RoomNumber) AS Occupied, r.RoomNumber AS DisplayName " +
            "FROM StaffRoom r LEFT JOIN HousingBuilding b ON b.BuildingCode = r.BuildingCode ";

        public IEnumerable<HousingTypeModel> GetHousingTypes() => Query<HousingTypeModel>(HousingTypes(false));

        public IEnumerable<HousingTypeModel> GetHousingTypesWithCodes() => Query<HousingTypeModel>(HousingTypes(true));

        public IEnumerable<HousingBuildingModel> GetHousingBuildings() => Query<HousingBuildingModel>(Buildings(false));

        public IEnumerable<HousingBuildingModel> GetHousingBuildingsWithCodes() => Query<HousingBuildingModel>(Buildings(true));

        /// <summary>The rooms of the building and/or the room with the number (either may be null: no filter).</summary>
        public IEnumerable<StaffRoomModel> GetStaffRooms(string buildingCode, string roomNumber) =>
            Query<StaffRoomModel>(Rooms + "WHERE (@buildingCode IS NULL OR r.BuildingCode = @buildingCode) AND (@roomNumber IS NULL OR r.RoomNumber = @roomNumber) ORDER BY r.RoomNumber",
                new { buildingCode, roomNumber });

        public IEnumerable<StaffRoomModel> GetStaffRoomsWithCode() =>
            Query<StaffRoomModel>(Rooms + "ORDER BY r.RoomNumber").Select(r => { r.DisplayName = r.RoomNumber + " - " + r.BuildingName; return r; }).ToList();

        public IEnumerable<StaffRoomsTypesModel> GetStaffRoomsTypesWithCode() =>
            Query<StaffRoomsTypesModel>("SELECT t.RoomTypeCode, t.Name, t.Arabic_Name, CAST(t.RoomTypeCode AS nvarchar(20)) + ' - ' + " + Name("t") + " AS DisplayName FROM StaffRoomType t ORDER BY t.RoomTypeCode");
    }
}
