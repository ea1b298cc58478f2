using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Attendance.Shifts;
using Models.Base;
using Models.Personal;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        private string AttendanceNameColumns => LanguageId == Languages.Arabic ? "Arabic_Name AS Name, Arabic_Name" : "Name, Arabic_Name";

        /// <summary>The vacation types shown on the attendance sheet (with the show-only ones when withShowOnly).</summary>
        public List<VacationTypeModel> GetVacationTypesAttendance(bool withShowOnly)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VacationTypeModel>("SELECT VacationCode, " + AttendanceNameColumns + ", Abbreviation, MYColor, " +
                    "ISNULL(ForShowOnlyInAttendanceSystem, 0) AS ForShowOnlyInAttendanceSystem FROM VacationType " +
                    "WHERE ShowInAttendance = 1 AND (@withShowOnly = 1 OR ISNULL(ForShowOnlyInAttendanceSystem, 0) = 0) ORDER BY VacationCode",
                    new { withShowOnly }).ToList();
            }
        }

        /// <summary>The shift types the attendance sheet writes in its day cells.</summary>
        public List<ShiftTypeModel> GetShiftTypesAttendance()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ShiftTypeModel>("SELECT ShiftTypeCode, ShiftCode, " + AttendanceNameColumns + ", MYColor FROM ShiftType ORDER BY ShiftCode").ToList();
            }
        }

        /// <summary>The shift types the sections' employees work (Employee.DefaultShiftCode).</summary>
        public List<ShiftTypeModel> GetShiftTypesBySections(List<string> sectionCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ShiftTypeModel>("SELECT ShiftTypeCode, ShiftCode, " + AttendanceNameColumns + ", MYColor FROM ShiftType " +
                    "WHERE CAST(ShiftCode AS nvarchar(20)) IN (SELECT DefaultShiftCode FROM Employee WHERE SectionCode IN @sectionCodes) ORDER BY ShiftCode",
                    new { sectionCodes = sectionCodes ?? new List<string>() }).ToList();
            }
        }
    }
}
