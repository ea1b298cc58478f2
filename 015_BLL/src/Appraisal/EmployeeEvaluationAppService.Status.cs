using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface IEmployeeEvaluationAppService
    {
        EmployeeEvaluationModel GetById(int employeeEvaluationCode);
        int UpdateEmployeeEvaluationStatus(EmployeeEvaluationModel model, bool calculateByWeightedElements);
        bool EmployeeIsHaveEvaluation(List<int> employeeEvaluationCodes);
        List<EmployeeEvaluationModel> GetEmployeeEvaluationStatusLst(bool isPending, int evaluationTypeCode, Languages language, int evaluationPeriodCode, string departmentCodes,
            List<int> employeeCodes, int? blockEvaluateStatus, int? evaluateStatus, byte? locationCode);
        List<EmployeeEvaluationCategoryModel> GetEvaluationCategoryList(int evaluationTypeCode, int evaluationPeriodCode, string departmentCode, string sectionCode, List<int> employeeCodes);
        int UpdateEmployeeEvaluationCategory(List<EmployeeEvaluationCategoryModel> categories);
        bool IsEvaluationPeriodUsed(int evaluationPeriodCode);
        bool IsEvaluationTypeUsed(int evaluationTypeCode);
    }

    /// <summary>
    /// The evaluation status screen and the department evaluations: an evaluation's Status (1 open to its evaluators
    /// again, 0 closed by the calculation), BlockEvaluate (no more changes) and its result, Percentage, from its
    /// categories' results.
    /// </summary>
    public partial class EmployeeEvaluationAppService
    {
        private const string EvaluationColumns = "ee.EmployeeEvaluationCode, ee.EvaluationTypeCode, ee.EvaluationPeriodCode, ee.EmployeeCode, ee.EvaluatorCode, ee.EvaluationDate, " +
            "ee.EmployeeEvaluationStatusCode, ee.DivisionCode, ee.DepartmentCode, ee.SectionCode, ee.CreatedBy, ee.CreationDate, ee.ModifiedBy, ee.ModificationDate, ee.ModificationDateHijri, " +
            "ISNULL(ee.Status, 0) AS Status, ISNULL(ee.BlockEvaluate, 0) AS BlockEvaluate, ee.Percentage ";

        public EmployeeEvaluationModel GetById(int employeeEvaluationCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.QueryFirstOrDefault<EmployeeEvaluationModel>("SELECT " + EvaluationColumns + ", ee.EmployeeName FROM EmployeeEvaluation ee WHERE ee.EmployeeEvaluationCode = @employeeEvaluationCode",
                    new { employeeEvaluationCode });
            }
        }

        /// <summary>
        /// Writes the evaluation's Status and BlockEvaluate with its result: the sum of its categories' ActualPercentage
        /// when the evaluation is calculated by the elements' weights, else the average achievement (actual against
        /// target) of its categories. The evaluation is Evaluated (3) once it has items, Approved (4) when blocked.
        /// </summary>
        public int UpdateEmployeeEvaluationStatus(EmployeeEvaluationModel model, bool calculateByWeightedElements)
        {
            using (var connection = OpenConnection())
            {
                var categories = connection.Query<EmployeeEvaluationCategoryModel>("SELECT ActualValue, TargetValue, ActualPercentage FROM EmployeeEvaluationCategory WHERE EmployeeEvaluationCode = @EmployeeEvaluationCode",
                    model).ToList();
                decimal? percentage = null;
                if (categories.Any())
                    percentage = calculateByWeightedElements
                        ? categories.Sum(c => c.ActualPercentage ?? 0)
                        : categories.Average(c => (c.TargetValue ?? 0) > 0 ? (c.ActualValue ?? 0) / c.TargetValue.Value * 100 : 0);
                var hasItems = EmployeeIsHaveEvaluation(new List<int> { model.EmployeeEvaluationCode.GetValueOrDefault() });
                var statusCode = model.BlockEvaluate ? 4 : hasItems ? 3 : model.EmployeeEvaluationStatusCode;
                return connection.Execute("UPDATE EmployeeEvaluation SET Status = @Status, BlockEvaluate = @BlockEvaluate, Percentage = @percentage, EmployeeEvaluationStatusCode = @statusCode, " +
                    "ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE EmployeeEvaluationCode = @EmployeeEvaluationCode",
                    new { model.Status, model.BlockEvaluate, percentage = percentage.HasValue ? System.Math.Round(percentage.Value, 4) : (decimal?)null, statusCode,
                        model.ModifiedBy, model.ModificationDate, model.ModificationDateHijri, model.EmployeeEvaluationCode });
            }
        }

        /// <summary>True when every one of the evaluations has been given items (evaluated); true for none.</summary>
        public bool EmployeeIsHaveEvaluation(List<int> employeeEvaluationCodes)
        {
            var codes = (employeeEvaluationCodes ?? new List<int>()).Distinct().ToList();
            if (codes.Count == 0)
                return true;
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(DISTINCT ec.EmployeeEvaluationCode) FROM EmployeeEvaluationCategory ec " +
                    "WHERE ec.EmployeeEvaluationCode IN @codes AND EXISTS (SELECT 1 FROM EmployeeEvaluationItem i WHERE i.EmployeeEvaluationCategoryCode = ec.EmployeeEvaluationCategoryCode)",
                    new { codes }) == codes.Count;
            }
        }

        /// <summary>
        /// The evaluations of the period of the type in the departments (a comma list) or of the employees: the pending
        /// ones (not blocked yet) or all; blocked or not (blockEvaluateStatus 1/0), by evaluation status, by location.
        /// </summary>
        public List<EmployeeEvaluationModel> GetEmployeeEvaluationStatusLst(bool isPending, int evaluationTypeCode, Languages language, int evaluationPeriodCode, string departmentCodes,
            List<int> employeeCodes, int? blockEvaluateStatus, int? evaluateStatus, byte? locationCode)
        {
            var departments = (departmentCodes ?? "").Split(',').Select(d => d.Trim()).Where(d => d.Length > 0).ToList();
            var where = "WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode = @evaluationPeriodCode " +
                (isPending ? "AND ISNULL(ee.BlockEvaluate, 0) = 0 " : "") +
                (blockEvaluateStatus.HasValue ? "AND ISNULL(ee.BlockEvaluate, 0) = @blockEvaluate " : "") +
                (evaluateStatus.HasValue ? "AND ee.EmployeeEvaluationStatusCode = @evaluateStatus " : "") +
                (locationCode.HasValue ? "AND e.LocationCode = @locationCode " : "");
            if (employeeCodes != null)
                where += employeeCodes.Count > 0 ? "AND ee.EmployeeCode IN @employeeCodes " : "AND 1 = 0 ";
            else if (departments.Count > 0)
                where += "AND ISNULL(ee.DepartmentCode, e.DepartmentCode) IN @departments ";
            else
                where += "AND 1 = 0 ";
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationModel>("SELECT " + EvaluationColumns + ", " + (language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName " +
                    "FROM EmployeeEvaluation ee LEFT JOIN Employee e ON e.EmployeeCode = ee.EmployeeCode " + where + "ORDER BY ee.EmployeeCode",
                    new { evaluationTypeCode, evaluationPeriodCode, blockEvaluate = blockEvaluateStatus == 1, evaluateStatus, locationCode = (int?)locationCode, employeeCodes, departments }).ToList();
            }
        }

        /// <summary>The evaluation categories of the period of the type in the department (and section, and of the employees when given).</summary>
        public List<EmployeeEvaluationCategoryModel> GetEvaluationCategoryList(int evaluationTypeCode, int evaluationPeriodCode, string departmentCode, string sectionCode, List<int> employeeCodes)
        {
            employeeCodes = employeeCodes ?? new List<int>();
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationCategoryModel>("SELECT ec.EmployeeEvaluationCategoryCode, ec.EmployeeEvaluationCode, ec.AppraisalCategoryCode, ec.ActualValue, ec.TargetValue, " +
                    "ec.ActualPercentage, ec.TargetPercentage, ec.Notes, ee.EmployeeCode, ec.EvaluatorCode, ec.ModifiedBy, ec.ModificationDate FROM EmployeeEvaluationCategory ec " +
                    "INNER JOIN EmployeeEvaluation ee ON ee.EmployeeEvaluationCode = ec.EmployeeEvaluationCode " +
                    "WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode = @evaluationPeriodCode AND ee.DepartmentCode = @departmentCode " +
                    "AND (@sectionCode IS NULL OR @sectionCode = '' OR ee.SectionCode = @sectionCode)" + (employeeCodes.Count > 0 ? " AND ee.EmployeeCode IN @employeeCodes" : ""),
                    new { evaluationTypeCode, evaluationPeriodCode, departmentCode, sectionCode, employeeCodes }).ToList();
            }
        }

        /// <summary>Writes the categories' target percentages; the rows written.</summary>
        public int UpdateEmployeeEvaluationCategory(List<EmployeeEvaluationCategoryModel> categories)
        {
            using (var connection = OpenConnection())
            {
                return connection.Execute("UPDATE EmployeeEvaluationCategory SET TargetPercentage = @TargetPercentage, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate " +
                    "WHERE EmployeeEvaluationCategoryCode = @EmployeeEvaluationCategoryCode", categories ?? new List<EmployeeEvaluationCategoryModel>());
            }
        }

        public bool IsEvaluationPeriodUsed(int evaluationPeriodCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeeEvaluation WHERE EvaluationPeriodCode = @evaluationPeriodCode", new { evaluationPeriodCode }) > 0;
            }
        }

        public bool IsEvaluationTypeUsed(int evaluationTypeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeeEvaluation WHERE EvaluationTypeCode = @evaluationTypeCode", new { evaluationTypeCode }) > 0;
            }
        }
    }
}
