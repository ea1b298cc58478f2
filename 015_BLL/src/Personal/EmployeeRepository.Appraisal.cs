using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;
using Models.Personal;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>
        /// The active employees of the sections in a location (the appraisal supervisors' employee lists). The
        /// branch's country is taken for the callers' sake; the list is the same in every country.
        /// </summary>
        public List<EmployeeModel> GetEmployeesBySectionList(byte locationCode, List<string> sectionCodes, string countryCode)
        {
            if (sectionCodes == null || sectionCodes.Count == 0)
                return new List<EmployeeModel>();
            return GetActive("e.LocationCode = @locationCode AND e.SectionCode IN @sectionCodes", new { locationCode, sectionCodes });
        }

        /// <summary>The active employees of a division in a location.</summary>
        public List<EmployeeModel> GetEmployeesByDivisionCode(int? locationCode, string divisionCode)
        {
            return GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode) AND e.DivisionCode = @divisionCode", new { locationCode, divisionCode });
        }

        /// <summary>Whether the employee works in HR as its manager: his active user is an HR user (IsHr) and he manages a department.</summary>
        public bool IsHrManger(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityUser u WHERE u.EmployeeCode = @employeeCode AND u.IsHr = 1 AND u.IsActive = 1 " +
                    "AND EXISTS (SELECT 1 FROM Department d WHERE d.ManagerCode = @employeeCode)", new { employeeCode }) > 0;
            }
        }
    }
}
