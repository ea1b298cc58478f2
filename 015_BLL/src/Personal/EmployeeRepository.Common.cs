using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>
    /// The employee searches of the common drop-downs and auto-completes (CommonController): the lists follow the
    /// EmployeeSearch rules of EmployeeRepository.Search; the replacement and guarantor searches take the unit
    /// named by a configuration number.
    /// </summary>
    public partial class EmployeeRepository
    {
        public List<EmployeeModel> GetEmpsFilterForAdminCommByAuthourtyPriv(EmployeeSearch search, int userCode, string filter) => Search(search, true, null, filter, 0, 0);

        public List<EmployeeModel> GetAllEmployeesByPrivilage(EmployeeSearch search, bool financialPriv, string filter) => Search(search, true, null, filter, 0, 0);

        public List<EmployeeModel> GetEmployeesInfoBySecLevel(EmployeeSearch search, string country, string filter) => Search(search, true, null, filter, 0, 0);

        public List<EmployeeModel> GetEmployeesByFilter(EmployeeSearch search, string country, bool financialPriv, string filter) => Search(search, true, null, filter, 0, 0);

        public EmployeeModel GetEmpInfoBasedOnNationality(int employeeCode) => GetById(employeeCode);

        public EmployeeModel GetCurrentEmployeeUser(int employeeCode) => GetById(employeeCode);

        public List<EmployeeModel> GetCurrentEmployees(int employeeCode) => GetByIdz(new List<int> { employeeCode });

        /// <summary>The employee of user userCode (or the user itself when it is no employee).</summary>
        public List<EmployeeModel> GetCurrentUser(int userCode)
        {
            var employee = GetByUserCode(userCode);
            return employee == null ? new List<EmployeeModel>() : new List<EmployeeModel> { employee };
        }

        /// <summary>
        /// The code of the employee's unit that the configuration VacEmployeeReplacement names:
        /// 30 division, 31 department, 32 section, 92 location, 93-98 the organisation levels 4-9.
        /// </summary>
        public string GetEmpInfoByVacReplacement(int? employeeCode, byte configValue)
        {
            switch (configValue)
            {
                case 30: return UnitCode("DivisionCode", employeeCode);
                case 31: return UnitCode("DepartmentCode", employeeCode);
                case 32: return UnitCode("SectionCode", employeeCode);
                case 92: return UnitCode("LocationCode", employeeCode);
                case 93: return UnitCode("Org4Code", employeeCode);
                case 94: return UnitCode("Org5Code", employeeCode);
                case 95: return UnitCode("Org6Code", employeeCode);
                case 96: return UnitCode("Org7Code", employeeCode);
                case 97: return UnitCode("Org8Code", employeeCode);
                case 98: return UnitCode("Org9Code", employeeCode);
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The code of the employee's unit that the configuration WFGuarantor names: 56 division, 57 department,
        /// 58 section, 67 location.
        /// </summary>
        public string GetEmpInfoByWFGuarantor(int? employeeCode, byte configValue)
        {
            switch (configValue)
            {
                case 56: return UnitCode("DivisionCode", employeeCode);
                case 57: return UnitCode("DepartmentCode", employeeCode);
                case 58: return UnitCode("SectionCode", employeeCode);
                case 67: return UnitCode("LocationCode", employeeCode);
                default: return string.Empty;
            }
        }

        private string UnitCode(string column, int? employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<string>("SELECT CAST(" + column + " AS nvarchar(50)) FROM Employee WHERE EmployeeCode = @employeeCode",
                    new { employeeCode = employeeCode.GetValueOrDefault() }) ?? string.Empty;
            }
        }

        /// <summary>The locations a guarantor may come from: the employee's own location and the given one.</summary>
        public List<byte> GetEmpLocations(int employeeCode, int locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<byte>("SELECT CAST(LocationCode AS tinyint) FROM Employee WHERE EmployeeCode = @employeeCode AND LocationCode IS NOT NULL " +
                    "UNION SELECT CAST(@locationCode AS tinyint)", new { employeeCode, locationCode }).ToList();
            }
        }

        /// <summary>The active employees of the search; with searchByLocation the location alone bounds the list.</summary>
        public List<EmployeeModel> GetEmployeesReplacement(EmployeeSearch search, string country, bool searchByLocation) =>
            Search(searchByLocation ? OnlyLocation(search) : search, true, null, null, 0, 0);

        /// <summary>The active employees of the search; with searchByLocation the locations alone bound the list.</summary>
        public List<EmployeeModel> GetEmployeesGuarantor(EmployeeSearch search, string country, bool searchByLocation) =>
            Search(searchByLocation ? OnlyLocation(search) : search, true, null, null, 0, 0);

        private static EmployeeSearch OnlyLocation(EmployeeSearch search) =>
            new EmployeeSearch { LocationCode = search.LocationCode, SrchUserLocations = search.SrchUserLocations };

        /// <summary>The salary items (table BandSalary): every item the user may see in the lists.</summary>
        public List<LookupModel> GetAllBandSalary() => BandSalary("WHERE ISNULL(IsHidden, 0) = 0", null);

        /// <summary>The salary items, hidden ones too.</summary>
        public List<LookupModel> GetAllBandSalaryWithoutFilter() => BandSalary("", null);

        /// <summary>The deduction items (BandSalary.BandType 2).</summary>
        public List<LookupModel> GetAllDeductionsBandSalary() => BandSalary("WHERE BandType = 2", null);

        /// <summary>The salary items for a budget comparison, but the excluded ones.</summary>
        public List<LookupModel> GetBandSalaryForBudget(List<int> excludedCodes) =>
            BandSalary("WHERE ISNULL(IsHidden, 0) = 0 AND BandCode NOT IN @excludedCodes", new { excludedCodes });

        private List<LookupModel> BandSalary(string where, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT BandCode AS LookupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS LookupName, Arabic_Name AS LookupNameAr FROM BandSalary " + where + " ORDER BY BandCode", parameters).ToList();
            }
        }
    }
}
