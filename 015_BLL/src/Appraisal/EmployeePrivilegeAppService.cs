using System.Collections.Generic;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;

namespace BLL.Appraisal
{
    public partial interface IEmployeePrivilegeAppService
    {
        List<SupervisorPrivilegeSectionModel> GetAllByLocation(int employeeCode, byte locationCode);
        List<SupervisorPrivilegeEmployeeModel> GetAllEmployee(int employeeCode);
        int SupervisorPrivilegeSections(List<SupervisorPrivilegeSectionModel> sections, byte locationCode, List<SupervisorPrivilegeEmployeeModel> employees);
    }

    /// <summary>
    /// Which employees a supervisor evaluates: whole sections (SupervisorPrivilegeSection.AllEmployee) or the
    /// employees picked in a section (SupervisorPrivilegeEmployee).
    /// </summary>
    public partial class EmployeePrivilegeAppService : IEmployeePrivilegeAppService
    {
        private static System.Data.SqlClient.SqlConnection OpenConnection() => new System.Data.SqlClient.SqlConnection(AppBranchProperties.BranchAppConnection);

        public List<SupervisorPrivilegeSectionModel> GetAllByLocation(int employeeCode, byte locationCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<SupervisorPrivilegeSectionModel>("SELECT EmployeeCode, LocationCode, SectionCode, AllEmployee, CAST(1 AS bit) AS IsSelected " +
                    "FROM SupervisorPrivilegeSection WHERE EmployeeCode = @employeeCode AND LocationCode = @locationCode", new { employeeCode, locationCode }).ToList();
            }
        }

        public List<SupervisorPrivilegeEmployeeModel> GetAllEmployee(int employeeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<SupervisorPrivilegeEmployeeModel>("SELECT SupervisorCode, EmployeeCode, SectionCode, CAST(1 AS bit) AS IsSelected " +
                    "FROM SupervisorPrivilegeEmployee WHERE SupervisorCode = @employeeCode", new { employeeCode }).ToList();
            }
        }

        /// <summary>
        /// Replaces the supervisor's sections in the location with the selected ones of the list, and the employees
        /// picked in them with the selected employees (a section with AllEmployee needs none). The supervisor is the
        /// EmployeeCode the sections carry. The rows written.
        /// </summary>
        public int SupervisorPrivilegeSections(List<SupervisorPrivilegeSectionModel> sections, byte locationCode, List<SupervisorPrivilegeEmployeeModel> employees)
        {
            var supervisorCode = sections.Select(s => s.EmployeeCode).FirstOrDefault(c => c != null) ?? employees?.Select(e => e.SupervisorCode).FirstOrDefault(c => c != null);
            if (supervisorCode == null)
                return 0;
            int rows = 0;
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM SupervisorPrivilegeEmployee WHERE SupervisorCode = @supervisorCode AND SectionCode IN " +
                        "(SELECT SectionCode FROM SupervisorPrivilegeSection WHERE EmployeeCode = @supervisorCode AND LocationCode = @locationCode)", new { supervisorCode, locationCode }, transaction);
                    connection.Execute("DELETE FROM SupervisorPrivilegeSection WHERE EmployeeCode = @supervisorCode AND LocationCode = @locationCode", new { supervisorCode, locationCode }, transaction);
                    foreach (var section in sections.Where(s => s.IsSelected))
                    {
                        rows += connection.Execute("INSERT INTO SupervisorPrivilegeSection (EmployeeCode, LocationCode, SectionCode, AllEmployee) VALUES (@supervisorCode, @locationCode, @SectionCode, @AllEmployee)",
                            new { supervisorCode, locationCode, section.SectionCode, section.AllEmployee }, transaction);
                        if (section.AllEmployee)
                            continue;
                        foreach (var employee in (employees ?? new List<SupervisorPrivilegeEmployeeModel>()).Where(e => e.IsSelected && e.SectionCode == section.SectionCode))
                            rows += connection.Execute("INSERT INTO SupervisorPrivilegeEmployee (SupervisorCode, EmployeeCode, SectionCode) VALUES (@supervisorCode, @EmployeeCode, @SectionCode)",
                                new { supervisorCode, employee.EmployeeCode, employee.SectionCode }, transaction);
                    }
                    transaction.Commit();
                }
            }
            return rows;
        }
    }
}
