using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;
using SSTArchitectureBase.Paging;

namespace BLL.Personal
{
    /// <summary>
    /// The employee lists searched by an EmployeeSearch. The user's scope is the union of its sections,
    /// departments, divisions and employees with its own code; without any of these, EmpCode is a plain search
    /// field. SrchUserLocations, when given, stands for LocationCode. The country code does not change a list.
    /// </summary>
    public partial class EmployeeRepository
    {
        private static readonly string[] SortColumns = { "EmployeeCode", "English_Name", "Arabic_Name", "Name", "SectionName", "DepartmentName", "PositionName", "LevelName", "HiringDate" };

        /// <summary>
        /// Whether the user may pick employees for a request: the user's employees hold someone other than the
        /// user's own employee, or (includeSelf) anyone.
        /// </summary>
        public bool CheckEmployeePrivilageRequest(int userCode, int employeeCode, List<int> userEmployees, string country, bool includeSelf)
        {
            return userEmployees != null && userEmployees.Any(p => includeSelf || p != employeeCode);
        }

        /// <summary>
        /// The active employees of the search; only those of employeeCodes when given; whose code or name holds
        /// the filter; with year and month, only those hired by the month's end.
        /// </summary>
        public List<EmployeeModel> GetEmployees(EmployeeSearch search, string country, List<int> employeeCodes = null, string filter = null, int year = 0, int month = 0)
        {
            return Search(search, true, employeeCodes, filter, year, month);
        }

        /// <summary>The employees of the search that are no longer active, as GetEmployees selects them.</summary>
        public List<EmployeeModel> GetEmployeesNotActive(EmployeeSearch search, string country, List<int> employeeCodes = null, string filter = null, int year = 0, int month = 0)
        {
            return Search(search, false, employeeCodes, filter, year, month);
        }

        /// <summary>The active employees of the search whose code or name holds the filter, as GetEmployees selects them.</summary>
        public List<EmployeeModel> GetEmployeesBySearch(EmployeeSearch search, string country, string filter, int year = 0, int month = 0)
        {
            return Search(search, true, null, filter, year, month);
        }

        /// <summary>The employees of the search, active ones or (isActive false) the others, whose code or name holds the filter.</summary>
        public List<EmployeeModel> GetEmployeesLst(EmployeeSearch search, string country, string filter, bool isActive = true)
        {
            return Search(search, isActive, null, filter, 0, 0);
        }

        /// <summary>The codes of the active employees of the search whose code or name holds the filter.</summary>
        public List<int> GetLstEmployeesCodeOnly(EmployeeSearch search, string country, string filter)
        {
            return Search(search, true, null, filter, 0, 0).Select(p => p.EmployeeCode).ToList();
        }

        /// <summary>The employees of the search who left (are no longer active) whose code or name holds the filter.</summary>
        public List<EmployeeModel> GetResignedEmployees(EmployeeSearch search, string country, string filter)
        {
            return Search(search, false, null, filter, 0, 0);
        }

        /// <summary>The active employees of every location whose code or name holds the filter.</summary>
        public List<EmployeeModel> GetAllEmployeeByFilter(string filter)
        {
            return Search(null, true, null, filter, 0, 0);
        }

        /// <summary>The active employees of a section.</summary>
        public List<EmployeeModel> GetEmployeesBySectionCode(string sectionCode)
        {
            return Search(new EmployeeSearch { SrchSectionCode = sectionCode ?? string.Empty }, true, null, null, 0, 0);
        }

        /// <summary>The active employees of these locations.</summary>
        public List<EmployeeModel> GetEmployeesByLocations(List<byte?> locationCodes, string country)
        {
            var codes = (locationCodes ?? new List<byte?>()).Where(p => p.HasValue).Select(p => (int)p.Value).ToList();
            return codes.Count == 0 ? new List<EmployeeModel>() : Search(new EmployeeSearch { SrchUserLocations = codes }, true, null, null, 0, 0);
        }

        /// <summary>The employees that have their own track for the request type (table WF_EmployeeTrack).</summary>
        public List<int> GetEmployeesByRequestType(int? requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT DISTINCT EmployeeCode FROM WF_EmployeeTrack WHERE RequestTypeId = @requestTypeId", new { requestTypeId }).ToList();
            }
        }

        private List<EmployeeModel> Search(EmployeeSearch search, bool isActive, List<int> employeeCodes, string filter, int year, int month)
        {
            var parameters = new DynamicParameters();
            var where = SearchWhere(search, parameters);
            where.Add("ISNULL(e.Active, 0) = @isActive");
            parameters.Add("isActive", isActive);
            if (employeeCodes != null && employeeCodes.Count > 0)
            {
                where.Add("e.EmployeeCode IN @employeeCodes");
                parameters.Add("employeeCodes", employeeCodes);
            }
            if (!string.IsNullOrWhiteSpace(filter))
            {
                where.Add("(CAST(e.EmployeeCode AS nvarchar(20)) LIKE @filter OR e.English_Name LIKE @filter OR e.Arabic_Name LIKE @filter)");
                parameters.Add("filter", "%" + filter.Trim() + "%");
            }
            if (year > 0 && month >= 1 && month <= 12)
            {
                where.Add("(e.HiringDate IS NULL OR e.HiringDate < @monthEnd)");
                parameters.Add("monthEnd", new DateTime(year, month, 1).AddMonths(1));
            }
            return Query(where, parameters);
        }

        /// <summary>The active employees of the search.</summary>
        public List<EmployeeModel> GetAll(EmployeeSearch search)
        {
            return GetEmployees(search, search?.SrcCountry);
        }

        /// <summary>The active employees of the search's sections.</summary>
        public List<EmployeeModel> GetEmployeesBySection(EmployeeSearch search)
        {
            return GetEmployees(search, search?.SrcCountry);
        }

        /// <summary>
        /// The employees, active or not, that user userCode is given (its sections and employees, table
        /// SecurityUserSection and SecurityUserEmployee) and that match the search, a page at a time.
        /// </summary>
        public PagingResult<EmployeeModel> GetAllEmployeesBySecUser(EmployeeSearch search, int userCode, PagingRequest paging)
        {
            var parameters = new DynamicParameters();
            var where = SearchWhere(search, parameters);
            where.Add("(e.SectionCode IN (SELECT SectionCode FROM SecurityUserSection WHERE SecurityUserCode = @userCode) " +
                "OR e.EmployeeCode IN (SELECT EmployeeCode FROM SecurityUserEmployee WHERE SecurityUserCode = @userCode))");
            parameters.Add("userCode", userCode);
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = " ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "EmployeeCode");
            parameters.Add("skip", paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0);
            parameters.Add("take", paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue);
            string whereText = "WHERE " + string.Join(" AND ", where);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<EmployeeModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Employee e " + whereText, parameters),
                    Items = connection.Query<EmployeeModel>("SELECT * FROM (" + Select + whereText + ") x" + orderBy + " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        private static List<string> SearchWhere(EmployeeSearch search, DynamicParameters parameters)
        {
            var where = new List<string> { "1 = 1" };
            if (search == null)
                return where;

            if (search.SrchUserLocations != null && search.SrchUserLocations.Count > 0)
            {
                where.Add("e.LocationCode IN @SrchUserLocations");
                parameters.Add("SrchUserLocations", search.SrchUserLocations.Select(p => (int)p).ToList());
            }
            else if (search.LocationCode.HasValue)
            {
                where.Add("e.LocationCode = @LocationCode");
                parameters.Add("LocationCode", search.LocationCode);
            }

            var scope = new List<string>();
            AddScope(scope, parameters, "e.SectionCode", "SectionCode", search.SectionCode);
            AddScope(scope, parameters, "e.DepartmentCode", "DepartmentCode", search.DepartmentCode);
            AddScope(scope, parameters, "e.DivisionCode", "DivisionCode", search.DivisionCode);
            AddScope(scope, parameters, "e.EmployeeCode", "UserEmployees", search.UserEmployees);
            if (search.EmpCode.HasValue)
            {
                scope.Add("e.EmployeeCode = @EmpCode");
                parameters.Add("EmpCode", search.EmpCode);
            }
            if (scope.Count > 0)
                where.Add("(" + string.Join(" OR ", scope) + ")");

            AddEqual(where, parameters, "e.DivisionCode", "SrchDivisionCode", search.SrchDivisionCode);
            AddEqual(where, parameters, "e.DepartmentCode", "SrchDepartmentCode", search.SrchDepartmentCode);
            AddEqual(where, parameters, "e.SectionCode", "SrchSectionCode", search.SrchSectionCode);
            AddEqual(where, parameters, "e.PositionCode", "SrcPositionCode", search.SrcPositionCode);
            AddEqual(where, parameters, "e.Org4Code", "Org4", search.Org4);
            AddEqual(where, parameters, "e.Org5Code", "Org5", search.Org5);
            AddEqual(where, parameters, "e.Org6Code", "Org6", search.Org6);
            AddEqual(where, parameters, "e.Org7Code", "Org7", search.Org7);
            AddEqual(where, parameters, "e.Org8Code", "Org8", search.Org8);
            AddEqual(where, parameters, "e.Org9Code", "Org9", search.Org9);
            if (search.SrchGeneralTypeCode.HasValue)
            {
                where.Add("e.GeneralTypeCode = @SrchGeneralTypeCode");
                parameters.Add("SrchGeneralTypeCode", search.SrchGeneralTypeCode);
            }
            if (search.SrchLevelCode.HasValue)
            {
                where.Add("e.LevelCode = @SrchLevelCode");
                parameters.Add("SrchLevelCode", search.SrchLevelCode);
            }
            if (search.IsQuickSearch && !string.IsNullOrWhiteSpace(search.SrchQuickSearch))
            {
                where.Add("(CAST(e.EmployeeCode AS nvarchar(20)) LIKE @SrchQuickSearch OR e.English_Name LIKE @SrchQuickSearch OR e.Arabic_Name LIKE @SrchQuickSearch)");
                parameters.Add("SrchQuickSearch", "%" + search.SrchQuickSearch.Trim() + "%");
            }
            return where;
        }

        private static void AddScope<T>(List<string> scope, DynamicParameters parameters, string column, string name, List<T> values)
        {
            if (values == null || values.Count == 0)
                return;
            scope.Add(column + " IN @" + name);
            parameters.Add(name, values);
        }

        private static void AddEqual(List<string> where, DynamicParameters parameters, string column, string name, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return;
            where.Add(column + " = @" + name);
            parameters.Add(name, value);
        }

        private List<EmployeeModel> Query(List<string> where, DynamicParameters parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(Select + "WHERE " + string.Join(" AND ", where) + " ORDER BY e.EmployeeCode", parameters).ToList();
            }
        }
    }
}
