using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.WorkFlow
{
    /// <summary>Employees chosen by organisation unit for the fingerprint areas and the closing exceptions screens.
    /// Partial: an area adds its own members in its own file.</summary>
    public partial class FingerAreaRepository : BaseRepository, IDisposable
    {
        public FingerAreaRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The active employees of the division, department and section searched for (each when given), or the one employee.</summary>
        public List<EmployeeModel> GetEmployeesFilteres(EmployeeSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(
                    "SELECT e.EmployeeCode, e.Arabic_Name, e.English_Name, e.SectionCode, e.DepartmentCode FROM Employee e WHERE e.Active = 1 " +
                    "AND (@division IS NULL OR e.DivisionCode = @division) AND (@department IS NULL OR e.DepartmentCode = @department) " +
                    "AND (@section IS NULL OR e.SectionCode = @section) AND (@employeeCode IS NULL OR e.EmployeeCode = @employeeCode) ORDER BY e.EmployeeCode",
                    new { division = search.SrchDivisionCode, department = search.SrchDepartmentCode, section = search.SrchSectionCode, employeeCode = search.EmpCode }).ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
