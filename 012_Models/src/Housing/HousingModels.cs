using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Housing
{
    /// <summary>An employee's housing in a room of the staff housing (table HousingTransaction); also the search of the housing list.</summary>
    public class HousingTransactionModel
    {
        public int? Serial { get; set; }

        public int? EmployeeCode { get; set; }

        public string EmployeeName { get; set; }

        /// <summary>The employee's section; in a search, the sections (comma separated) to list.</summary>
        public string SectionCode { get; set; }

        [Required]
        public string RoomNumber { get; set; }

        public string BuildingCode { get; set; }

        public int? HousingTypeCode { get; set; }

        public string HousingTypeName { get; set; }

        /// <summary>The employee's place (bed) in the room.</summary>
        public string Position { get; set; }

        public DateTime? HousingDate { get; set; }
    }

    /// <summary>A room of the staff housing (table StaffRoom) with its capacity and the number of employees housed in it.</summary>
    public class StaffRoomModel
    {
        public string RoomNumber { get; set; }
        public string BuildingCode { get; set; }
        public string BuildingName { get; set; }
        public int? RoomTypeCode { get; set; }
        public int Capacity { get; set; }
        public int Occupied { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>A type of housing (table HousingType).</summary>
    public class HousingTypeModel
    {
        public int HousingTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>A building of the staff housing (table HousingBuilding).</summary>
    public class HousingBuildingModel
    {
        public string BuildingCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>A type of the staff rooms (table StaffRoomType).</summary>
    public class StaffRoomsTypesModel
    {
        public int RoomTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }
}
