using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;
using Models.WorkFlow.ApiDto;

namespace BLL.Common
{
    /// <summary>The section lists of the basic-data area: for the API screens, by section group, and a section's manager.</summary>
    public partial class SectionRepository
    {
        /// <summary>The user's sections in a location, as the API screens' drop-downs take them.</summary>
        public List<ApiSectionModel> GetUserSectionsByLocationForApi(List<string> userSections, int? locationCode)
        {
            return GetUserSectionsByLocation(userSections, locationCode).Select(p => new ApiSectionModel
            {
                SectionCode = p.SectionCode,
                SectionName = LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                DepartmentCode = p.DepartmentCode
            }).ToList();
        }

        /// <summary>Every section group (table SectionGroup), its name in the repository's language.</summary>
        public List<LookupModel> GetSectionsGroupList()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT SectionGroupCode AS LookupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS LookupName FROM SectionGroup ORDER BY LookupName").ToList();
            }
        }

        /// <summary>The sections of these departments, of these section groups when some are given, with the code in the text.</summary>
        public List<SectionModel> GetSectionsByDepartmentsAndGroups(List<string> departmentCodes, List<int?> groupCodes)
        {
            var groups = (groupCodes ?? new List<int?>()).Where(p => p.HasValue).Select(p => p.Value).ToList();
            return Query("WHERE s.DepartmentCode IN @departmentCodes" + (groups.Count > 0 ? " AND s.SectionGroupCode IN @groups" : string.Empty),
                new { departmentCodes = departmentCodes ?? new List<string>(), groups }, DropDownTextKinds.TextWithCode);
        }

        /// <summary>The manager of the section: his employee code and name in the language asked for.</summary>
        public List<LookupModel> GetManagerEmpSection(string sectionCode, Languages language)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT e.EmployeeCode AS LookupCode, e.EmployeeCode, " + (language == Languages.Arabic ? "e.Arabic_Name" : "e.Name") +
                    " AS LookupName FROM Section s INNER JOIN Employee e ON e.EmployeeCode = s.ManagerCode WHERE s.SectionCode = @sectionCode", new { sectionCode }).ToList();
            }
        }
    }
}
