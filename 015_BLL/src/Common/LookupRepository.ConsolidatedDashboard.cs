using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;

namespace BLL.Common
{
    /// <summary>
    /// The central lookups of the consolidated dashboard: the codes every branch shares (tables Central<X> of the application
    /// database). Divisions, departments, sections and positions have text codes (LookUpCodeStr), the others numbers.
    /// </summary>
    public partial class LookupRepository
    {
        private List<LookupModel> CentralLookupList(string codeColumn, string table, bool textCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT " + codeColumn + (textCode ? " AS LookUpCodeStr, " : " AS LookupCode, ") + NameColumn +
                    " AS LookupName, Arabic_Name AS LookupNameAr FROM " + table + " ORDER BY " + codeColumn).ToList();
            }
        }

        public List<LookupModel> GetCentralDivisions() => CentralLookupList("CentralDivisionCode", "CentralDivision", true);

        public List<LookupModel> GetCentralDepartments() => CentralLookupList("CentralDepartmentCode", "CentralDepartment", true);

        public List<LookupModel> GetCentralSections() => CentralLookupList("CentralSectionCode", "CentralSection", true);

        public List<LookupModel> GetCentralPositions() => CentralLookupList("CentralPositionCode", "CentralPosition", true);

        public List<LookupModel> GetCentralVacationType() => CentralLookupList("CentralVacationCode", "CentralVacationType", false);

        public List<LookupModel> GetCentralLevels() => CentralLookupList("CentralCareerLevelCode", "CentralCareerLevel", false);

        public List<LookupModel> GetCentralContracts() => CentralLookupList("CentralContractCode", "CentralContract", false);

        public List<LookupModel> GetCentralSalaryBasis() => CentralLookupList("CentralSalaryBasisCode", "CentralSalaryBasis", false);
    }
}
