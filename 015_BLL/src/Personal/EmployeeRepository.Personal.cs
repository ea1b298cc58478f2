using System.Collections.Generic;
using System.Linq;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The employee drop-down lists of the personnel employee screen (EmployeeController).</summary>
    public partial class EmployeeRepository
    {
        private static string Trimmed(string filter) => (filter ?? string.Empty).Trim();

        private const string FilterWhere =
            "(@filter = '' OR CAST(e.EmployeeCode AS nvarchar(20)) LIKE @like OR e.English_Name LIKE @like OR e.Arabic_Name LIKE @like)";

        /// <summary>The user's active employees of a location whose code or name holds the filter.</summary>
        public List<EmployeeModel> GetEmployeesBySecEmpAndFilter(List<int> userEmployees, int? locationCode, string country, string filter)
        {
            return GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode) AND e.EmployeeCode IN @userEmployees AND " + FilterWhere,
                new { locationCode, userEmployees = userEmployees ?? new List<int>(), filter = Trimmed(filter), like = "%" + Trimmed(filter) + "%" });
        }

        /// <summary>The user's active employees of a location.</summary>
        public List<EmployeeModel> GetEmployeesBySecEmp(List<int> userEmployees, int? locationCode, string country)
        {
            return GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode) AND e.EmployeeCode IN @userEmployees",
                new { locationCode, userEmployees = userEmployees ?? new List<int>() });
        }

        /// <summary>The user's active employees of the departments searched, in the user's locations.</summary>
        public List<EmployeeModel> GetEmployeesByDepartments(EmployeeSearch search)
        {
            var locations = search.SrchUserLocations ?? new List<int>();
            return GetActive("e.DepartmentCode IN @departments AND e.EmployeeCode IN @userEmployees" + (locations.Count > 0 ? " AND e.LocationCode IN @locations" : ""),
                new { departments = search.DepartmentCode ?? new List<string>(), userEmployees = search.UserEmployees ?? new List<int>(), locations });
        }

        /// <summary>The employee searched and the active employees of the sections searched in the location; the text as the kind asks ("code - name" for the kinds with the code).</summary>
        public List<EmployeeModel> GetEmployeeAndSectionEmployees(EmployeeSearch search, DropDownTextKinds textKind)
        {
            var employees = GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode) AND (e.SectionCode IN @sections OR e.EmployeeCode = @employeeCode)",
                new { locationCode = search.LocationCode, sections = search.SectionCode ?? new List<string>(), employeeCode = search.EmpCode });
            if (textKind.ToString().Contains("Code"))
                employees.ForEach(e => e.Name = e.EmployeeCode + " - " + e.Name);
            return employees;
        }

        /// <summary>The user's active employees of every location whose code or name holds the filter.</summary>
        public List<EmployeeModel> GetAllFilter(List<int> userEmployees, string filter)
        {
            return GetActive("e.EmployeeCode IN @userEmployees AND " + FilterWhere,
                new { userEmployees = userEmployees ?? new List<int>(), filter = Trimmed(filter), like = "%" + Trimmed(filter) + "%" });
        }

        /// <summary>The active employees of a section of the location, among those user userCode may see, whose code or name holds the filter.</summary>
        public List<EmployeeModel> GetEmployeesBySectionAndFilter(int? locationCode, string sectionCode, int userCode, string filter)
        {
            return GetActive("(@locationCode IS NULL OR e.LocationCode = @locationCode) AND (@sectionCode IS NULL OR @sectionCode = '' OR e.SectionCode = @sectionCode) " +
                "AND e.EmployeeCode IN (SELECT EmployeeCode FROM SecurityUserEmployee WHERE SecurityUserCode = @userCode) AND " + FilterWhere,
                new { locationCode, sectionCode, userCode, filter = Trimmed(filter), like = "%" + Trimmed(filter) + "%" });
        }
    }
}
