using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The appraisal set-up screens' employee reads (elements, department evaluations, evaluation status); the branch's country is taken for the callers' sake.</summary>
    public partial class EmployeeRepository
    {
        /// <summary>The active employees in the positions.</summary>
        public List<EmployeeModel> GetEmployeesByPositions(List<string> positionCodes, string countryCode)
        {
            if (positionCodes == null || positionCodes.Count == 0)
                return new List<EmployeeModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(Select + "WHERE e.Active = 1 AND e.PositionCode IN @positionCodes ORDER BY e.EmployeeCode", new { positionCodes }).ToList();
            }
        }

        /// <summary>The active employees in the positions and the sections.</summary>
        public List<EmployeeModel> GetEmployeesByPositionsAndSections(List<string> positionCodes, List<string> sectionCodes, string countryCode)
        {
            if (positionCodes == null || positionCodes.Count == 0 || sectionCodes == null || sectionCodes.Count == 0)
                return new List<EmployeeModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(Select + "WHERE e.Active = 1 AND e.PositionCode IN @positionCodes AND e.SectionCode IN @sectionCodes ORDER BY e.EmployeeCode",
                    new { positionCodes, sectionCodes }).ToList();
            }
        }

        /// <summary>
        /// The active employees in the chosen locations, divisions, departments, sections, positions and levels (a list
        /// left empty does not narrow), with their general type; the user's location when no location is chosen.
        /// </summary>
        public List<EmployeeModel> GetEmployeesList(int? userLocationCode, List<byte?> locationCodes, List<string> divisionCodes, List<string> departmentCodes,
            List<string> sectionCodes, List<string> positionCodes, List<byte?> levelCodes, string countryCode)
        {
            var locations = (locationCodes ?? new List<byte?>()).Where(c => c.HasValue).Select(c => (int)c.Value).ToList();
            if (locations.Count == 0 && userLocationCode.HasValue)
                locations.Add(userLocationCode.Value);
            var levels = (levelCodes ?? new List<byte?>()).Where(c => c.HasValue).Select(c => (int)c.Value).ToList();
            var where = "WHERE e.Active = 1";
            var filters = new Dictionary<string, object> { { "e.LocationCode", locations }, { "e.DivisionCode", divisionCodes }, { "e.DepartmentCode", departmentCodes },
                { "e.SectionCode", sectionCodes }, { "e.PositionCode", positionCodes }, { "e.LevelCode", levels } };
            var parameters = new DynamicParameters();
            var n = 0;
            foreach (var filter in filters)
            {
                var values = (filter.Value as System.Collections.IEnumerable)?.Cast<object>().Where(v => v != null && v.ToString() != "").ToList();
                if (values == null || values.Count == 0)
                    continue;
                where += " AND " + filter.Key + " IN @f" + n;
                parameters.Add("f" + n++, filter.Value is List<int> ? (object)values.Cast<int>().ToList() : values.Select(v => v.ToString()).ToList());
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>("SELECT e.GeneralTypeCode, " + Select.Substring("SELECT ".Length) + where + " ORDER BY e.EmployeeCode", parameters).ToList();
            }
        }

        /// <summary>The general types of the codes.</summary>
        public List<Models.Common.GeneralTypeModel> GetGeneralTypeByCode(List<int> generalTypeCodes)
        {
            if (generalTypeCodes == null || generalTypeCodes.Count == 0)
                return new List<Models.Common.GeneralTypeModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<Models.Common.GeneralTypeModel>("SELECT GeneralTypeCode, Name, Arabic_Name FROM GeneralType WHERE GeneralTypeCode IN @generalTypeCodes", new { generalTypeCodes }).ToList();
            }
        }

        /// <summary>True when the employee manages a department.</summary>
        public bool IsDepartmentManager(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Department WHERE ManagerCode = @employeeCode", new { employeeCode }) > 0;
            }
        }
    }
}
