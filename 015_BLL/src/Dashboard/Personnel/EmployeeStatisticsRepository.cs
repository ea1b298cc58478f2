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
    /// <summary>The employees behind the personnel dashboard's counts (by sex, city, status), read with Dapper. Partial.</summary>
    public partial class EmployeeStatisticsRepository : BaseRepository
    {
        public EmployeeStatisticsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string EmployeeColumns =>
            "e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
            (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS SectionName, e.DepartmentCode, " +
            (LanguageId == Languages.Arabic ? "d.Arabic_Name" : "d.Name") + " AS DepartmentName ";

        private const string EmployeeTables = "FROM Employee e LEFT JOIN Section s ON s.SectionCode = e.SectionCode LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode ";

        /// <summary>The active employees of one sex among the user's employees, in the locations picked (all when none).</summary>
        public List<EmployeeDashboardModel> GetEmployeesSex(DashboardModelSearch search)
        {
            var employees = PersonnelCodes.Ints(search.EmployeeCodes);
            var locations = PersonnelCodes.Ints(search.SrchLocations);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>("SELECT " + EmployeeColumns + EmployeeTables +
                    "WHERE e.Active = 1 AND e.Sex = @sex AND e.EmployeeCode IN @employees" + (locations.Count > 0 ? " AND e.LocationCode IN @locations" : "") +
                    " ORDER BY e.EmployeeCode", new { sex = search.Sex, employees, locations }).ToList();
            }
        }

        /// <summary>The active employees of a city among the user's employees, in the user's location.</summary>
        public List<EmployeeDashboardModel> GetEmployeesByCityCode(int cityCode, string userEmployeeCodes, string countryCode, int? locationCode)
        {
            var employees = PersonnelCodes.Ints(userEmployeeCodes);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>("SELECT " + EmployeeColumns + ", " + (LanguageId == Languages.Arabic ? "c.Arabic_Name" : "c.Name") +
                    " AS CityName " + EmployeeTables + "LEFT JOIN Cities c ON c.CityCode = e.CityCode " +
                    "WHERE e.Active = 1 AND e.CityCode = @cityCode AND e.EmployeeCode IN @employees AND (@locationCode IS NULL OR e.LocationCode = @locationCode) " +
                    "ORDER BY e.EmployeeCode", new { cityCode, employees, locationCode }).ToList();
            }
        }

        /// <summary>The user's employees of the sections searched, with their HR status, for the employee statistics list.</summary>
        public List<EmployeeDashboardModel> GetStatusEmployeesDetials(DashboardModelSearch search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>("SELECT " + EmployeeColumns + ", " + (LanguageId == Languages.Arabic ? "h.Arabic_Name" : "h.Name") +
                    " AS StatusName " + EmployeeTables + "LEFT JOIN HRStatus h ON h.HRStatusCode = e.HRStatusCode " +
                    "WHERE e.SectionCode IN @sections AND e.EmployeeCode IN @employees ORDER BY e.EmployeeCode", new { sections, employees }).ToList();
            }
        }
    }
}
