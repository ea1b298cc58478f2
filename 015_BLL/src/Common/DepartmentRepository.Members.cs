using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The department lists of the screens: by division or location, the user's departments and the departments
    /// an employee manages. In a list for a drop-down, Name holds the text the kind asks for and Arabic_Name the
    /// Arabic name as stored.
    /// </summary>
    public partial class DepartmentRepository
    {
        private const string SelectUnits = "SELECT d.DepartmentCode, d.Name, d.Arabic_Name, d.DivisionCode FROM Department d LEFT JOIN Division v ON v.DivisionCode = d.DivisionCode ";

        /// <summary>The departments of a division (every department when the code is empty).</summary>
        public List<DepartmentModel> GetDepartments(string divisionCode, DropDownTextKinds textKind)
        {
            return Query("WHERE @divisionCode IS NULL OR @divisionCode = '' OR d.DivisionCode = @divisionCode", new { divisionCode }, textKind);
        }

        /// <summary>The departments of a location (every location when null).</summary>
        public List<DepartmentModel> GetDepartments(int? locationCode, DropDownTextKinds textKind)
        {
            return Query("WHERE @locationCode IS NULL OR v.LocationCode = @locationCode", new { locationCode }, textKind);
        }

        /// <summary>The departments of these divisions, with the code in the text.</summary>
        public List<DepartmentModel> GetDepartmentsWithCodeByDivisions(List<string> divisionCodes)
        {
            return Query("WHERE d.DivisionCode IN @divisionCodes", new { divisionCodes = divisionCodes ?? new List<string>() }, DropDownTextKinds.TextWithCode);
        }

        public List<DepartmentModel> GetDepartmentsByCodes(List<string> departmentCodes, DropDownTextKinds textKind)
        {
            return Query("WHERE d.DepartmentCode IN @departmentCodes", new { departmentCodes = departmentCodes ?? new List<string>() }, textKind);
        }

        /// <summary>The user's departments, of one division when divisionCode is given.</summary>
        public List<DepartmentModel> GetUserDepartments(List<string> userDepartments, string divisionCode, DropDownTextKinds textKind)
        {
            return Query("WHERE d.DepartmentCode IN @userDepartments AND (@divisionCode IS NULL OR @divisionCode = '' OR d.DivisionCode = @divisionCode)",
                new { userDepartments = userDepartments ?? new List<string>(), divisionCode }, textKind);
        }

        /// <summary>The departments of the employee: the employee's own and those the employee manages.</summary>
        public List<DepartmentModel> GetUserDepartments(int employeeCode)
        {
            return Query("WHERE d.ManagerCode = @employeeCode OR d.DepartmentCode = (SELECT DepartmentCode FROM Employee WHERE EmployeeCode = @employeeCode)",
                new { employeeCode }, DropDownTextKinds.ARWithCode);
        }

        /// <summary>The user's departments together with those the employee manages.</summary>
        public List<DepartmentModel> GetUserDepartmentsByManagerCode(List<string> userDepartments, int employeeCode, DropDownTextKinds textKind = DropDownTextKinds.None)
        {
            return Query("WHERE d.DepartmentCode IN @userDepartments OR d.ManagerCode = @employeeCode",
                new { userDepartments = userDepartments ?? new List<string>(), employeeCode }, textKind);
        }

        /// <summary>The departments the employee manages, with the code in the text.</summary>
        public List<DepartmentModel> GetDepartmentEmpManger(int employeeCode)
        {
            return Query("WHERE d.ManagerCode = @employeeCode", new { employeeCode }, DropDownTextKinds.ARWithCode);
        }

        /// <summary>The user's departments in a location.</summary>
        public List<DepartmentModel> GetDepartmentsByLocationAndUSerDep(int? locationCode, List<string> userDepartments, DropDownTextKinds textKind)
        {
            return Query("WHERE (@locationCode IS NULL OR v.LocationCode = @locationCode) AND d.DepartmentCode IN @userDepartments",
                new { locationCode, userDepartments = userDepartments ?? new List<string>() }, textKind);
        }

        /// <summary>The departments whose code or name holds the filter, with the code in the text.</summary>
        public List<DepartmentModel> GetFilterAllDepartments(string filter)
        {
            return Query("WHERE @filter IS NULL OR d.DepartmentCode LIKE @filter OR d.Name LIKE @filter OR d.Arabic_Name LIKE @filter",
                new { filter = string.IsNullOrWhiteSpace(filter) ? null : "%" + filter.Trim() + "%" }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The department as a one-item list for a multi-select, with the code in the text.</summary>
        public List<DepartmentModel> GetDepartmentByCodeForMulSelect(string departmentCode)
        {
            return Query("WHERE d.DepartmentCode = @departmentCode", new { departmentCode }, DropDownTextKinds.TextWithCode);
        }

        private List<DepartmentModel> Query(string where, object parameters, DropDownTextKinds textKind)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var departments = connection.Query<DepartmentModel>(SelectUnits + where + " ORDER BY d.DepartmentCode", parameters).ToList();
                if (textKind != DropDownTextKinds.None)
                    departments.ForEach(p => p.Name = DropDownText.Of(p.DepartmentCode, p.Name, p.Arabic_Name, LanguageId, textKind));
                return departments;
            }
        }
    }
}
