using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The division lists of the screens: by location and parent division, the user's divisions and the
    /// divisions an employee manages. In a list for a drop-down, Name holds the text the kind asks for and
    /// Arabic_Name the Arabic name as stored.
    /// </summary>
    public partial class DivisionRepository
    {
        /// <summary>The divisions of a location (every location when null) under a parent division when fatherCode is given.</summary>
        public List<DivisionModel> GetDivisions(int? locationCode, string fatherCode)
        {
            return Query("WHERE (@locationCode IS NULL OR LocationCode = @locationCode) AND (@fatherCode IS NULL OR @fatherCode = '' OR FatherCode = @fatherCode)",
                new { locationCode, fatherCode }, DropDownTextKinds.Name);
        }

        /// <summary>The divisions of a location (every location when null), with the code in the text.</summary>
        public List<DivisionModel> GetDivisionsWithCodes(int? locationCode)
        {
            return Query("WHERE @locationCode IS NULL OR LocationCode = @locationCode", new { locationCode }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The divisions of these locations, with the code in the text.</summary>
        public List<DivisionModel> GetDivisionsWithCodeByLocations(List<int?> locationCodes)
        {
            var codes = (locationCodes ?? new List<int?>()).Where(p => p.HasValue).Select(p => p.Value).ToList();
            return Query("WHERE LocationCode IN @codes", new { codes }, DropDownTextKinds.TextWithCode);
        }

        public List<DivisionModel> GetAllDivisions()
        {
            return Query(string.Empty, null, DropDownTextKinds.None);
        }

        /// <summary>The user's divisions.</summary>
        public List<DivisionModel> GetUserDivisions(List<string> userDivisions, DropDownTextKinds textKind)
        {
            return Query("WHERE DivisionCode IN @userDivisions", new { userDivisions = userDivisions ?? new List<string>() }, textKind);
        }

        /// <summary>The divisions of the employee: the employee's own and those the employee manages.</summary>
        public List<DivisionModel> GetUserDivisions(int employeeCode)
        {
            return Query("WHERE ManagerCode = @employeeCode OR DivisionCode = (SELECT DivisionCode FROM Employee WHERE EmployeeCode = @employeeCode)",
                new { employeeCode }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The user's divisions in a location (every location when null).</summary>
        public List<DivisionModel> GetDivisionsByUser(List<string> userDivisions, int? locationCode)
        {
            return Query("WHERE DivisionCode IN @userDivisions AND (@locationCode IS NULL OR LocationCode = @locationCode)",
                new { userDivisions = userDivisions ?? new List<string>(), locationCode }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The divisions the employee manages, with the code in the text.</summary>
        public List<DivisionModel> GetDivisionEmpManger(int employeeCode)
        {
            return Query("WHERE ManagerCode = @employeeCode", new { employeeCode }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The divisions whose code or name holds the filter, with the code in the text.</summary>
        public List<DivisionModel> GetFilterAllDivisions(string filter)
        {
            return Query("WHERE @filter IS NULL OR DivisionCode LIKE @filter OR Name LIKE @filter OR Arabic_Name LIKE @filter",
                new { filter = string.IsNullOrWhiteSpace(filter) ? null : "%" + filter.Trim() + "%" }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The division as a one-item list for a multi-select, with the code in the text.</summary>
        public List<DivisionModel> GetDivisionByCode(string divisionCode)
        {
            return Query("WHERE DivisionCode = @divisionCode", new { divisionCode }, DropDownTextKinds.TextWithCode);
        }

        public DivisionModel GetDivision(string divisionCode)
        {
            return GetDivisionByDivCode(divisionCode);
        }

        private List<DivisionModel> Query(string where, object parameters, DropDownTextKinds textKind)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var divisions = connection.Query<DivisionModel>(Select + where + " ORDER BY DivisionCode", parameters).ToList();
                if (textKind != DropDownTextKinds.None)
                    divisions.ForEach(p => p.Name = DropDownText.Of(p.DivisionCode, p.Name, p.Arabic_Name, LanguageId, textKind));
                return divisions;
            }
        }
    }
}
