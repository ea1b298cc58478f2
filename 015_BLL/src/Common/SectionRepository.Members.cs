using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The section lists of the screens: by department, by the user's sections, by filter. In a list for a
    /// drop-down, Name holds the text the kind asks for and Arabic_Name the Arabic name as stored.
    /// </summary>
    public partial class SectionRepository
    {
        /// <summary>The sections of a department.</summary>
        public List<SectionModel> GetSections(string departmentCode, DropDownTextKinds textKind)
        {
            return Query("WHERE s.DepartmentCode = @departmentCode", new { departmentCode }, textKind);
        }

        /// <summary>The sections of a location (every location when null) and of a department when one is given.</summary>
        public List<SectionModel> GetSections(int? locationCode, string departmentCode)
        {
            return Query("WHERE (@locationCode IS NULL OR v.LocationCode = @locationCode) AND (@departmentCode IS NULL OR s.DepartmentCode = @departmentCode)",
                new { locationCode, departmentCode }, DropDownTextKinds.None);
        }

        /// <summary>The sections of these departments, with the code in the text.</summary>
        public List<SectionModel> GetSectionsWithCodeByDepartments(List<string> departmentCodes)
        {
            return Query("WHERE s.DepartmentCode IN @departmentCodes", new { departmentCodes = departmentCodes ?? new List<string>() }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The codes of a department's sections.</summary>
        public List<string> GetSectionCodes(string departmentCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>("SELECT SectionCode FROM Section WHERE DepartmentCode = @departmentCode ORDER BY SectionCode", new { departmentCode }).ToList();
            }
        }

        /// <summary>The user's sections, of one department when departmentCode is given.</summary>
        public List<SectionModel> GetUserSections(List<string> userSections, string departmentCode, DropDownTextKinds textKind)
        {
            return Query("WHERE s.SectionCode IN @userSections AND (@departmentCode IS NULL OR @departmentCode = '' OR s.DepartmentCode = @departmentCode)",
                new { userSections = userSections ?? new List<string>(), departmentCode }, textKind);
        }

        /// <summary>The user's sections in a location.</summary>
        public List<SectionModel> GetUserSectionsByLocation(List<string> userSections, int? locationCode)
        {
            return Query("WHERE s.SectionCode IN @userSections AND (@locationCode IS NULL OR v.LocationCode = @locationCode)",
                new { userSections = userSections ?? new List<string>(), locationCode }, DropDownTextKinds.None);
        }

        /// <summary>The user's sections of a department in a location whose code or name (or division's) holds the filter.</summary>
        public List<SectionModel> GetSectionsByDepartmentFilter(int? locationCode, List<string> userSections, string departmentCode, string filter)
        {
            return Query("WHERE (@locationCode IS NULL OR v.LocationCode = @locationCode) AND s.SectionCode IN @userSections " +
                "AND (@departmentCode IS NULL OR @departmentCode = '' OR s.DepartmentCode = @departmentCode) AND " + FilterWhere,
                new { locationCode, userSections = userSections ?? new List<string>(), departmentCode, filter = Like(filter) }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The sections of a location, of a division and department when given, whose code or name (or division's) holds the filter.</summary>
        public List<SectionModel> GetSectionsByFilter(int? locationCode, string filter, string divisionCode, string departmentCode)
        {
            return Query("WHERE (@locationCode IS NULL OR v.LocationCode = @locationCode) AND (@divisionCode IS NULL OR @divisionCode = '' OR d.DivisionCode = @divisionCode) " +
                "AND (@departmentCode IS NULL OR @departmentCode = '' OR s.DepartmentCode = @departmentCode) AND " + FilterWhere,
                new { locationCode, divisionCode, departmentCode, filter = Like(filter) }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The code of the section's cost center, or null.</summary>
        public string GetCostCenterBySectionCode(string sectionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<string>("SELECT CostCenterCode FROM Section WHERE SectionCode = @sectionCode", new { sectionCode });
            }
        }

        /// <summary>The sections the employee manages, as the section drop-downs show them (code and name).</summary>
        public List<SecurityUserSectionModel> GetEmpSectionManger(int employeeCode)
        {
            return Query("WHERE s.ManagerCode = @employeeCode", new { employeeCode }, DropDownTextKinds.None)
                .Select(p => new SecurityUserSectionModel
                {
                    SectionCode = p.SectionCode,
                    SectionName = LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                    Text = DropDownText.Of(p.SectionCode, p.Name, p.Arabic_Name, LanguageId, DropDownTextKinds.TextWithCode),
                    DepartmentCode = p.DepartmentCode,
                    DivisionCode = p.DivisionCode,
                    LocationCode = p.LocationCode ?? 0
                }).ToList();
        }

        private const string FilterWhere = "(@filter IS NULL OR s.SectionCode LIKE @filter OR s.Name LIKE @filter OR s.Arabic_Name LIKE @filter " +
            "OR d.DivisionCode LIKE @filter OR v.Name LIKE @filter OR v.Arabic_Name LIKE @filter)";

        private static string Like(string filter)
        {
            return string.IsNullOrWhiteSpace(filter) ? null : "%" + filter.Trim() + "%";
        }

        private List<SectionModel> Query(string where, object parameters, DropDownTextKinds textKind)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var sections = connection.Query<SectionModel>(Select + where + " ORDER BY s.SectionCode", parameters).ToList();
                if (textKind != DropDownTextKinds.None)
                    sections.ForEach(p => p.Name = DropDownText.Of(p.SectionCode, p.Name, p.Arabic_Name, LanguageId, textKind));
                return sections;
            }
        }
    }
}
