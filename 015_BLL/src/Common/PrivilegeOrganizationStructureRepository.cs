using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The changes made to the employees a user gets from the organization units they head (table
    /// UserEmployeeOrganization: IsExcluded 1 takes an employee of those units out, 0 adds one from outside),
    /// on SQL Server with Dapper.
    /// </summary>
    public class PrivilegeOrganizationStructureRepository : BaseRepository
    {
        public PrivilegeOrganizationStructureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The employees of the searching user's locations, each marked when in the units the user heads, and
        /// selected when in them and not excluded, or outside them and added.
        /// </summary>
        public List<UserEmployeeOrganizationModel> GetUserEmployeeOrganization(PrivilegeOrganizationSearch search)
        {
            var orgEmployees = search.UserEmployees ?? new List<int>();
            var locations = search.UserLocations ?? new List<int>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                var employees = connection.Query<UserEmployeeOrganizationModel>(
                    "SELECT uo.UserEmployeeOrgCode, @userId AS SecurityUserCode, e.EmployeeCode, e.EmployeeCode AS EmpCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") +
                    " AS EmployeeName, e.SectionCode, ISNULL(uo.IsExcluded, 0) AS IsExcluded, CAST(CASE WHEN uo.UserEmployeeOrgCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected " +
                    "FROM Employee e LEFT JOIN UserEmployeeOrganization uo ON uo.EmployeeCode = e.EmployeeCode AND uo.SecurityUserCode = @userId " +
                    "WHERE e.LocationCode IN @locations ORDER BY e.EmployeeCode",
                    new { userId = search.UserId, locations = locations.Count == 0 ? new List<int> { -1 } : locations }).ToList();

                foreach (var employee in employees)
                {
                    employee.InOrganization = orgEmployees.Contains(employee.EmployeeCode);
                    employee.IsSelected = employee.InOrganization ? !employee.IsExcluded : employee.IsSelected && !employee.IsExcluded;
                }
                return employees;
            }
        }

        /// <summary>
        /// The user's exclusions and additions.
        /// </summary>
        public List<UserEmployeeOrganizationModel> GetUserEmployeeOrganizationByUserCode(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserEmployeeOrganizationModel>(
                    "SELECT UserEmployeeOrgCode, SecurityUserCode, EmployeeCode, IsExcluded FROM UserEmployeeOrganization WHERE SecurityUserCode = @userCode ORDER BY EmployeeCode",
                    new { userCode }).ToList();
            }
        }

        /// <summary>
        /// Replaces, in one transaction, the user's exclusions by the employees of the units taken out and the
        /// additions by the employees from outside. OperationResult is 1 once written.
        /// </summary>
        public void SaveUserEmployeeOrganization(List<UserEmployeeOrganizationModel> userEmployeeExcludeInOrgList, List<UserEmployeeOrganizationModel> userEmployeesFromOutOrgList,
            PrivilegeOrganizationSearch search)
        {
            int userId = search.UserId.GetValueOrDefault();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM UserEmployeeOrganization WHERE SecurityUserCode = @userId", new { userId }, transaction);
                    const string insert = "INSERT INTO UserEmployeeOrganization (SecurityUserCode, EmployeeCode, IsExcluded) VALUES (@userId, @EmployeeCode, @isExcluded)";
                    foreach (var employee in userEmployeeExcludeInOrgList ?? new List<UserEmployeeOrganizationModel>())
                        connection.Execute(insert, new { userId, employee.EmployeeCode, isExcluded = true }, transaction);
                    foreach (var employee in userEmployeesFromOutOrgList ?? new List<UserEmployeeOrganizationModel>())
                        connection.Execute(insert, new { userId, employee.EmployeeCode, isExcluded = false }, transaction);
                    transaction.Commit();
                    OperationResult = 1;
                }
            }
        }
    }
}
