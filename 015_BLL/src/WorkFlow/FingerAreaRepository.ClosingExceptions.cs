using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;

namespace BLL.WorkFlow
{
    public partial class FingerAreaRepository
    {
        /// <summary>The active employees of the division, department and section searched for (each when given), or the one employee
        /// (the closing exceptions and finger area screens' employee pickers).</summary>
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
    }
}
