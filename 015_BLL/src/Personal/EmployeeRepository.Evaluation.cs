using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>
    /// The employees an evaluator sees on the evaluation screens (Appraisal): the employees in the evaluation narrowed by
    /// whom the evaluator evaluates (the category type: his section's employees, himself, his department's colleagues,
    /// the related sections' employees, his department's manager).
    /// </summary>
    public partial class EmployeeRepository
    {
        private List<EmployeeModel> EvaluationEmployees(List<int> employeeCodes, string where, object parameters)
        {
            if (employeeCodes == null || employeeCodes.Count == 0)
                return new List<EmployeeModel>();
            var dynamicParameters = new DynamicParameters(parameters);
            dynamicParameters.Add("employeeCodes", employeeCodes);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(Select + "WHERE e.EmployeeCode IN @employeeCodes " + (where == null ? "" : "AND " + where + " ") + "ORDER BY e.EmployeeCode",
                    dynamicParameters).ToList();
            }
        }

        /// <summary>The employees of the list (who evaluated an employee).</summary>
        public List<EmployeeModel> GetAllowedEvaluateByLevelCode(List<int> employeeCodes, string country, byte? levelCode) =>
            EvaluationEmployees(employeeCodes, null, null);

        /// <summary>The employees of the list, of the department when given, the one employee when given.</summary>
        public List<EmployeeModel> GetAllowedEvaluateByLevelCode(List<int> employeeCodes, string country, int? employeeCode, byte? levelCode, string departmentCode) =>
            EvaluationEmployees(employeeCodes, "(@employeeCode IS NULL OR e.EmployeeCode = @employeeCode) AND (ISNULL(@departmentCode, '') = '' OR e.DepartmentCode = @departmentCode)",
                new { employeeCode, departmentCode });

        /// <summary>The employees of the list but the evaluator himself (an evaluator allowed to evaluate them all).</summary>
        public List<EmployeeModel> GetAllowedEvaluateForEvaluation(List<int> employeeCodes, string country, int currentEmployeeCode) =>
            EvaluationEmployees(employeeCodes, "e.EmployeeCode <> @currentEmployeeCode", new { currentEmployeeCode });

        /// <summary>The managers of the evaluator's department among the list.</summary>
        public List<EmployeeModel> GetDepartmentMangerForEvaluation(List<int> employeeCodes, int currentEmployeeCode, string country) =>
            EvaluationEmployees(employeeCodes, "e.EmployeeCode <> @currentEmployeeCode AND e.EmployeeCode IN (SELECT d.ManagerCode FROM Department d " +
                "INNER JOIN Employee c ON c.DepartmentCode = d.DepartmentCode WHERE c.EmployeeCode = @currentEmployeeCode)", new { currentEmployeeCode });

        /// <summary>
        /// The employees of the list the evaluator evaluates in a category type: 1 those he manages (directly or as his
        /// section's manager), 2 himself, 3 his department's colleagues, 4 the related sections' employees, 5 his
        /// department's manager, 6 his department's employees.
        /// </summary>
        public List<EmployeeModel> GetTargetEmployeeForEvaluation(List<int> employeeCodes, int categoryTypeCode, int currentEmployeeCode, List<string> relatedSections,
            string country, string currentDepartmentCode, string currentSectionCode)
        {
            var parameters = new { currentEmployeeCode, currentDepartmentCode, relatedSections = relatedSections ?? new List<string>() };
            switch (categoryTypeCode)
            {
                case 1:
                    return EvaluationEmployees(employeeCodes, "e.EmployeeCode <> @currentEmployeeCode AND (e.DirectManger = @currentEmployeeCode " +
                        "OR e.SectionCode IN (SELECT SectionCode FROM Section WHERE ManagerCode = @currentEmployeeCode))", parameters);
                case 2:
                    return EvaluationEmployees(employeeCodes, "e.EmployeeCode = @currentEmployeeCode", parameters);
                case 3:
                    return EvaluationEmployees(employeeCodes, "e.EmployeeCode <> @currentEmployeeCode AND e.DepartmentCode = @currentDepartmentCode", parameters);
                case 4:
                    if (parameters.relatedSections.Count == 0)
                        return new List<EmployeeModel>();
                    return EvaluationEmployees(employeeCodes, "e.EmployeeCode <> @currentEmployeeCode AND e.SectionCode IN @relatedSections", parameters);
                case 5:
                    return GetDepartmentMangerForEvaluation(employeeCodes, currentEmployeeCode, country);
                default:
                    return EvaluationEmployees(employeeCodes, "e.EmployeeCode <> @currentEmployeeCode AND e.DepartmentCode = @currentDepartmentCode", parameters);
            }
        }
    }
}
