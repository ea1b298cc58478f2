using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;

namespace BLL.Appraisal
{
    public partial interface IEmployeeEvaluationAppService
    {
        List<int> GetemployeeEvaluationCategory(PositionsAppraisalElementSrch search);
        List<int> GetEmployeeEvaluationCategoryList(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode, List<int> appraisalCategoryCodes);
        EmployeeEvaluationModel GetEmployeeEvaluation(PositionsAppraisalElementSrch search);
        List<int> GetEmployeeIdzByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode);
        List<int> GetEmployeeIdzByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, List<int> appraisalCategoryCodes);
        List<int> GetEmployeeIdzEvaluatedByCurrentEmployee(int evaluationTypeCode, int evaluatorCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode);
        List<int> GetEmployeeIdzNotEvaluatedByCurrentEmployee(int evaluationTypeCode, int evaluatorCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode);
        List<int> GetEmployeeIdzEvaluated(int evaluationTypeCode, int evaluatorCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode);
        bool CheckIsEvaluatedBeforByCurrentEmployee(int evaluationTypeCode, int evaluatorCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode, int employeeCode);
        List<int> GetWhoEvaluateEmployee(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode);
        int GetEmployeeEvaluationCountForSameDepartment(int evaluationTypeCode, int evaluationPeriodCode, List<string> departmentCodes);
        string GetDepartmentByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode);
        string GetSectionByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode);
        List<string> GetDepartmentIdzByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode);
    }

    /// <summary>
    /// The evaluation screen's reads and writes: an employee is in the evaluation of a period of a type when he has an
    /// evaluation (EmployeeEvaluation) there or is active; his evaluation and its categories are made the
    /// first time an evaluator opens them; the items (EmployeeEvaluationItem) record who evaluated whom.
    /// </summary>
    public partial class EmployeeEvaluationAppService
    {
        private const string ItemsOfEvaluation =
            "FROM EmployeeEvaluationItem i INNER JOIN EmployeeEvaluationCategory ec ON ec.EmployeeEvaluationCategoryCode = i.EmployeeEvaluationCategoryCode " +
            "INNER JOIN EmployeeEvaluation ee ON ee.EmployeeEvaluationCode = ec.EmployeeEvaluationCode ";

        /// <summary>The employee's evaluation categories for the search's categories (in their order), made when missing.</summary>
        public List<int> GetemployeeEvaluationCategory(PositionsAppraisalElementSrch search)
        {
            var categories = search.appraisalCategoryCodesList ?? new List<int>();
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var employeeEvaluationCode = connection.ExecuteScalar<int?>("SELECT TOP 1 EmployeeEvaluationCode FROM EmployeeEvaluation WHERE EvaluationTypeCode = @EvaluationTypeCode " +
                        "AND EvaluationPeriodCode = @EvaluationPeriodCode AND EmployeeCode = @EmployeeId ORDER BY EmployeeEvaluationCode",
                        new { search.EvaluationTypeCode, search.EvaluationPeriodCode, search.EmployeeId }, transaction);
                    if (employeeEvaluationCode == null)
                        employeeEvaluationCode = connection.ExecuteScalar<int>("INSERT INTO EmployeeEvaluation (EvaluationTypeCode, EvaluationPeriodCode, EmployeeCode, EmployeeName, " +
                            "EmployeeEvaluationStatusCode, DivisionCode, DepartmentCode, SectionCode, CreationDate) SELECT @EvaluationTypeCode, @EvaluationPeriodCode, EmployeeCode, Arabic_Name, 1, " +
                            "DivisionCode, DepartmentCode, SectionCode, GETDATE() FROM Employee WHERE EmployeeCode = @EmployeeId; SELECT CAST(SCOPE_IDENTITY() AS int);",
                            new { search.EvaluationTypeCode, search.EvaluationPeriodCode, search.EmployeeId }, transaction);
                    var codes = new List<int>();
                    foreach (var appraisalCategoryCode in categories)
                    {
                        var code = connection.ExecuteScalar<int?>("SELECT TOP 1 EmployeeEvaluationCategoryCode FROM EmployeeEvaluationCategory WHERE EmployeeEvaluationCode = @employeeEvaluationCode " +
                            "AND AppraisalCategoryCode = @appraisalCategoryCode", new { employeeEvaluationCode, appraisalCategoryCode }, transaction);
                        if (code == null)
                            code = connection.ExecuteScalar<int>("INSERT INTO EmployeeEvaluationCategory (EmployeeEvaluationCode, AppraisalCategoryCode, EmployeeCode) " +
                                "VALUES (@employeeEvaluationCode, @appraisalCategoryCode, @EmployeeId); SELECT CAST(SCOPE_IDENTITY() AS int);",
                                new { employeeEvaluationCode, appraisalCategoryCode, search.EmployeeId }, transaction);
                        codes.Add(code.Value);
                    }
                    transaction.Commit();
                    return codes;
                }
            }
        }

        /// <summary>The employee's evaluation categories of the period of the type for the categories.</summary>
        public List<int> GetEmployeeEvaluationCategoryList(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode, List<int> appraisalCategoryCodes)
        {
            if (appraisalCategoryCodes == null || appraisalCategoryCodes.Count == 0)
                return new List<int>();
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT ec.EmployeeEvaluationCategoryCode FROM EmployeeEvaluationCategory ec INNER JOIN EmployeeEvaluation ee ON ee.EmployeeEvaluationCode = ec.EmployeeEvaluationCode " +
                    "WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode = @evaluationPeriodCode AND ee.EmployeeCode = @employeeCode AND ec.AppraisalCategoryCode IN @appraisalCategoryCodes",
                    new { evaluationTypeCode, evaluationPeriodCode, employeeCode, appraisalCategoryCodes }).ToList();
            }
        }

        /// <summary>
        /// The employee's evaluation of the period of the type (an empty one when none): Status Evaluate while the period is
        /// open and has begun, else ReadOnly; BlockEvaluate once the evaluation is approved (status 4).
        /// </summary>
        public EmployeeEvaluationModel GetEmployeeEvaluation(PositionsAppraisalElementSrch search)
        {
            using (var connection = OpenConnection())
            {
                var model = connection.QueryFirstOrDefault<EmployeeEvaluationModel>("SELECT TOP 1 * FROM EmployeeEvaluation WHERE EvaluationTypeCode = @EvaluationTypeCode " +
                    "AND EvaluationPeriodCode = @EvaluationPeriodCode AND EmployeeCode = @EmployeeId ORDER BY EmployeeEvaluationCode",
                    new { search.EvaluationTypeCode, search.EvaluationPeriodCode, search.EmployeeId })
                    ?? new EmployeeEvaluationModel { EvaluationTypeCode = search.EvaluationTypeCode, EvaluationPeriodCode = search.EvaluationPeriodCode, EmployeeCode = search.EmployeeId };
                var open = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationPeriod WHERE EvaluationPeriodCode = @EvaluationPeriodCode AND ISNULL(IsClosed, 0) = 0 " +
                    "AND (PeriodFromDate IS NULL OR PeriodFromDate <= GETDATE())", new { search.EvaluationPeriodCode }) > 0;
                model.Status = (int)(open ? EvaluationStatus.Evaluate : EvaluationStatus.ReadOnly);
                model.BlockEvaluate = model.EmployeeEvaluationStatusCode == 4;
                return model;
            }
        }

        public List<int> GetEmployeeIdzByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode) =>
            GetEmployeeIdzByEvaluationType(evaluationTypeCode, evaluationPeriodCode, null);

        /// <summary>
        /// The employees in the evaluation of the period of the type: those with an evaluation there, the type's named employees
        /// (EvaluationTypeEmployee) and the active employees of the units, positions and levels the type chooses (its comma
        /// lists, each list narrowing when given), or every active employee when the type chooses neither.
        /// </summary>
        public List<int> GetEmployeeIdzByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, List<int> appraisalCategoryCodes)
        {
            using (var connection = OpenConnection())
            {
                var evaluated = connection.Query<int>("SELECT DISTINCT EmployeeCode FROM EmployeeEvaluation WHERE EvaluationTypeCode = @evaluationTypeCode AND EvaluationPeriodCode = @evaluationPeriodCode " +
                    "AND EmployeeCode IS NOT NULL", new { evaluationTypeCode, evaluationPeriodCode }).ToList();
                var named = connection.Query<int>("SELECT EmployeeCode FROM EvaluationTypeEmployee WHERE EvaluationTypeCode = @evaluationTypeCode AND EmployeeCode IS NOT NULL",
                    new { evaluationTypeCode }).ToList();
                var type = connection.QueryFirstOrDefault("SELECT LocationCodes, DivisionCodes, DepartmentCodes, SectionCodes, PositionCodes, LevelCodes FROM EvaluationType " +
                    "WHERE EvaluationTypeCode = @evaluationTypeCode", new { evaluationTypeCode });
                var units = new[] { "LocationCode", "DivisionCode", "DepartmentCode", "SectionCode", "PositionCode", "LevelCode" }
                    .ToDictionary(c => c, c => ((string)(type == null ? null : ((IDictionary<string, object>)type)[c + "s"]) ?? "")
                        .Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToList());
                var employees = connection.Query("SELECT EmployeeCode, LocationCode, DivisionCode, DepartmentCode, SectionCode, PositionCode, LevelCode FROM Employee WHERE ISNULL(Active, 1) = 1")
                    .Cast<IDictionary<string, object>>().ToList();
                var anyUnit = units.Values.Any(v => v.Count > 0);
                var chosen = anyUnit || named.Count > 0
                    ? employees.Where(e => anyUnit && units.All(u => u.Value.Count == 0 || u.Value.Contains(Convert.ToString(e[u.Key])))).Select(e => (int)e["EmployeeCode"]).Union(named)
                    : employees.Select(e => (int)e["EmployeeCode"]);
                return evaluated.Union(chosen).OrderBy(c => c).ToList();
            }
        }

        /// <summary>The employees the evaluator gave items to in the categories in the period of the type.</summary>
        public List<int> GetEmployeeIdzEvaluatedByCurrentEmployee(int evaluationTypeCode, int evaluatorCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT DISTINCT ee.EmployeeCode " + ItemsOfEvaluation + "WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode = @evaluationPeriodCode " +
                    "AND i.EvaluatedByEmpCode = @evaluatorCode AND ec.AppraisalCategoryCode IN @categories",
                    new { evaluationTypeCode, evaluationPeriodCode, evaluatorCode, categories = Categories(appraisalCategoryCodes) }).ToList();
            }
        }

        public List<int> GetEmployeeIdzNotEvaluatedByCurrentEmployee(int evaluationTypeCode, int evaluatorCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode)
        {
            var evaluated = GetEmployeeIdzEvaluatedByCurrentEmployee(evaluationTypeCode, evaluatorCode, appraisalCategoryCodes, evaluationPeriodCode);
            return GetEmployeeIdzByEvaluationType(evaluationTypeCode, evaluationPeriodCode, appraisalCategoryCodes).Where(c => !evaluated.Contains(c)).ToList();
        }

        /// <summary>The employees the evaluator evaluated in the categories in the type's other (earlier) periods.</summary>
        public List<int> GetEmployeeIdzEvaluated(int evaluationTypeCode, int evaluatorCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT DISTINCT ee.EmployeeCode " + ItemsOfEvaluation + "WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode <> @evaluationPeriodCode " +
                    "AND i.EvaluatedByEmpCode = @evaluatorCode AND ec.AppraisalCategoryCode IN @categories",
                    new { evaluationTypeCode, evaluationPeriodCode, evaluatorCode, categories = Categories(appraisalCategoryCodes) }).ToList();
            }
        }

        public bool CheckIsEvaluatedBeforByCurrentEmployee(int evaluationTypeCode, int evaluatorCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode, int employeeCode) =>
            GetEmployeeIdzEvaluated(evaluationTypeCode, evaluatorCode, appraisalCategoryCodes, evaluationPeriodCode).Contains(employeeCode);

        /// <summary>The evaluators who gave the employee items in the period of the type.</summary>
        public List<int> GetWhoEvaluateEmployee(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT DISTINCT i.EvaluatedByEmpCode " + ItemsOfEvaluation + "WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode = @evaluationPeriodCode " +
                    "AND ee.EmployeeCode = @employeeCode AND i.EvaluatedByEmpCode IS NOT NULL", new { evaluationTypeCode, evaluationPeriodCode, employeeCode }).ToList();
            }
        }

        /// <summary>The employees in the evaluation of the period of the type who work in the departments.</summary>
        public int GetEmployeeEvaluationCountForSameDepartment(int evaluationTypeCode, int evaluationPeriodCode, List<string> departmentCodes)
        {
            var employees = GetEmployeeIdzByEvaluationType(evaluationTypeCode, evaluationPeriodCode);
            if (employees.Count == 0 || departmentCodes == null || departmentCodes.Count == 0)
                return 0;
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Employee WHERE EmployeeCode IN @employees AND DepartmentCode IN @departmentCodes", new { employees, departmentCodes });
            }
        }

        /// <summary>The department the employee's evaluation of the period of the type records; null when he has none.</summary>
        public string GetDepartmentByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode) =>
            EvaluationUnit("DepartmentCode", evaluationTypeCode, evaluationPeriodCode, employeeCode);

        public string GetSectionByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode) =>
            EvaluationUnit("SectionCode", evaluationTypeCode, evaluationPeriodCode, employeeCode);

        private string EvaluationUnit(string column, int evaluationTypeCode, int evaluationPeriodCode, int employeeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<string>("SELECT TOP 1 " + column + " FROM EmployeeEvaluation WHERE EvaluationTypeCode = @evaluationTypeCode AND EvaluationPeriodCode = @evaluationPeriodCode " +
                    "AND EmployeeCode = @employeeCode ORDER BY EmployeeEvaluationCode", new { evaluationTypeCode, evaluationPeriodCode, employeeCode });
            }
        }

        /// <summary>The departments of the employees in the evaluation of the period of the type.</summary>
        public List<string> GetDepartmentIdzByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode)
        {
            var employees = GetEmployeeIdzByEvaluationType(evaluationTypeCode, evaluationPeriodCode);
            if (employees.Count == 0)
                return new List<string>();
            using (var connection = OpenConnection())
            {
                return connection.Query<string>("SELECT DISTINCT DepartmentCode FROM Employee WHERE EmployeeCode IN @employees AND DepartmentCode IS NOT NULL", new { employees }).ToList();
            }
        }

        private static List<int> Categories(List<int> appraisalCategoryCodes) =>
            appraisalCategoryCodes != null && appraisalCategoryCodes.Count > 0 ? appraisalCategoryCodes : new List<int> { -1 };
    }
}
