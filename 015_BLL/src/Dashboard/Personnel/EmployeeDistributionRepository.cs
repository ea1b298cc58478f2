using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard.Personnel;

namespace BLL.Dashboard.Personnel
{
    /// <summary>The employees behind the distribution chart of the personnel dashboard (by location and section), read with Dapper. Partial.</summary>
    public partial class EmployeeDistributionRepository : BaseRepository
    {
        public EmployeeDistributionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The user's active employees of the location and, when given, the section.</summary>
        public List<ExpiryNotificationModel> GetEmployeeDistributionDetails(string userEmployeeCodes, byte locationCode, string sectionCode)
        {
            var employees = PersonnelCodes.Ints(userEmployeeCodes);
            string name = LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ExpiryNotificationModel>(
                    "SELECT e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, s." + name +
                    " AS SectionName, d." + name + " AS DepartmentName, p." + name + " AS PositionName, e.HiringDate " +
                    "FROM Employee e LEFT JOIN Section s ON s.SectionCode = e.SectionCode LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
                    "LEFT JOIN Position p ON p.PositionCode = e.PositionCode " +
                    "WHERE e.Active = 1 AND e.LocationCode = @locationCode AND (@sectionCode IS NULL OR @sectionCode = '' OR e.SectionCode = @sectionCode) " +
                    "AND e.EmployeeCode IN @employees ORDER BY e.EmployeeCode", new { locationCode, sectionCode, employees }).ToList();
            }
        }
    }
}
