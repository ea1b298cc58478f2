using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The replacement employees screen (ReplacementEmployeeController): table WF_ReplacementEmployee (EmployeeCode, ReplacementEmployeeCode).</summary>
    public partial class ReplacementEmployeeRepository
    {
        /// <summary>The active employees of the sections (the employee himself left out), ticked where already his replacement.</summary>
        public List<ReplacementEmployeeModel> GetReplacementEmployeesBySections(int? employeeId, List<string> sections)
        {
            if (!employeeId.HasValue || sections == null || !sections.Any())
                return new List<ReplacementEmployeeModel>();
            var nameColumn = LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReplacementEmployeeModel>("SELECT e.EmployeeCode, " + nameColumn + " AS Name, e.English_Name, e.Arabic_Name, e.SectionCode, " +
                    "@employeeId AS ForEmployeeCode, CAST(CASE WHEN r.ReplacementEmployeeCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected FROM Employee e " +
                    "LEFT JOIN WF_ReplacementEmployee r ON r.EmployeeCode = @employeeId AND r.ReplacementEmployeeCode = e.EmployeeCode " +
                    "WHERE e.SectionCode IN @sections AND e.EmployeeCode <> @employeeId AND ISNULL(e.Active, 0) = 1 ORDER BY e.EmployeeCode",
                    new { employeeId = employeeId.Value, sections }).ToList();
            }
        }

        /// <summary>
        /// For each employee in the list (ForEmployeeCode), his replacements among the listed sections become the ticked rows;
        /// OperationResult is 1 when saved, 0 for an empty list.
        /// </summary>
        public void SaveReplacementEmployee(List<ReplacementEmployeeModel> replacementEmployeeList)
        {
            OperationResult = 0;
            var rows = (replacementEmployeeList ?? new List<ReplacementEmployeeModel>()).Where(p => p.ForEmployeeCode.HasValue).ToList();
            if (!rows.Any())
                return;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var group in rows.GroupBy(p => p.ForEmployeeCode.Value))
                    {
                        var employeeCodes = group.Select(p => p.EmployeeCode).Distinct().ToList();
                        connection.Execute("DELETE FROM WF_ReplacementEmployee WHERE EmployeeCode = @employeeCode AND ReplacementEmployeeCode IN @employeeCodes",
                            new { employeeCode = group.Key, employeeCodes }, transaction);
                        foreach (var row in group.Where(p => p.IsSelected).GroupBy(p => p.EmployeeCode).Select(g => g.First()))
                        {
                            connection.Execute("INSERT INTO WF_ReplacementEmployee (EmployeeCode, ReplacementEmployeeCode) VALUES (@employeeCode, @replacementEmployeeCode)",
                                new { employeeCode = group.Key, replacementEmployeeCode = row.EmployeeCode }, transaction);
                        }
                    }
                    transaction.Commit();
                    OperationResult = 1;
                }
            }
        }

        /// <summary>The sections of the employee's current replacements.</summary>
        public List<string> GetReplacementSectionCodes(int? employeeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>("SELECT DISTINCT e.SectionCode FROM WF_ReplacementEmployee r INNER JOIN Employee e ON e.EmployeeCode = r.ReplacementEmployeeCode " +
                    "WHERE r.EmployeeCode = @employeeId AND e.SectionCode IS NOT NULL", new { employeeId = employeeId.GetValueOrDefault() }).ToList();
            }
        }
    }
}
