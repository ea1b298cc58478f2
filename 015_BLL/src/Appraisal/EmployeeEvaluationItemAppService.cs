using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    /// <summary>PARTIAL: the members other screens call go in their own part.</summary>
    public partial interface IEmployeeEvaluationItemAppService
    {
        List<EvaluationItemCommentModel> GetEmployeeShowCommentLst(List<int> employeeEvaluationCategoryCodes, int employeeCode);
        List<EvaluationItemCommentModel> GetEmployeeEvaluationCommentLst(List<int> employeeEvaluationCategoryCodes, int? employeeId, string departmentCode, Languages language);
        EvaluationItemCommentModel GetEvaluationCommentByCode(int evaluationItemCommentCode);
        int UpdateComment(EvaluationItemCommentModel model);
    }

    /// <summary>
    /// The items of the evaluations: the evaluators' comments on an evaluation category (table EvaluationItemComment),
    /// which HR may show to the evaluated employee (IsShowForEmployee).
    /// </summary>
    public partial class EmployeeEvaluationItemAppService : IEmployeeEvaluationItemAppService
    {
        protected static SqlConnection OpenConnection() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        private static string CommentSelect(Languages language) =>
            "SELECT c.EvaluationItemCommentCode, c.EmployeeEvaluationCategoryCode, c.EvaluatorCode, " + (language == Languages.Arabic ? "ev.Arabic_Name" : "ev.English_Name") + " AS EvaluatorName, " +
            "ee.EmployeeCode, " + (language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, e.DepartmentCode, ec.AppraisalCategoryCode, " +
            (language == Languages.Arabic ? "ac.Arabic_Name" : "ac.Name") + " AS AppraisalCategoryName, c.Comment, c.CommentDate, c.IsShowForEmployee " +
            "FROM EvaluationItemComment c INNER JOIN EmployeeEvaluationCategory ec ON ec.EmployeeEvaluationCategoryCode = c.EmployeeEvaluationCategoryCode " +
            "INNER JOIN EmployeeEvaluation ee ON ee.EmployeeEvaluationCode = ec.EmployeeEvaluationCode " +
            "INNER JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = ec.AppraisalCategoryCode " +
            "INNER JOIN Employee e ON e.EmployeeCode = ee.EmployeeCode LEFT JOIN Employee ev ON ev.EmployeeCode = c.EvaluatorCode ";

        /// <summary>The comments on the categories that HR allowed the evaluated employee (employeeCode) to see.</summary>
        public List<EvaluationItemCommentModel> GetEmployeeShowCommentLst(List<int> employeeEvaluationCategoryCodes, int employeeCode)
        {
            if (employeeEvaluationCategoryCodes == null || employeeEvaluationCategoryCodes.Count == 0)
                return new List<EvaluationItemCommentModel>();
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationItemCommentModel>(CommentSelect(AppBranchProperties.CurrentLanguage) +
                    "WHERE c.EmployeeEvaluationCategoryCode IN @employeeEvaluationCategoryCodes AND ee.EmployeeCode = @employeeCode AND c.IsShowForEmployee = 1 ORDER BY c.EvaluationItemCommentCode",
                    new { employeeEvaluationCategoryCodes, employeeCode }).ToList();
            }
        }

        /// <summary>The comments on the categories, of one employee or all, of one department or all.</summary>
        public List<EvaluationItemCommentModel> GetEmployeeEvaluationCommentLst(List<int> employeeEvaluationCategoryCodes, int? employeeId, string departmentCode, Languages language)
        {
            if (employeeEvaluationCategoryCodes == null || employeeEvaluationCategoryCodes.Count == 0)
                return new List<EvaluationItemCommentModel>();
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationItemCommentModel>(CommentSelect(language) +
                    "WHERE c.EmployeeEvaluationCategoryCode IN @employeeEvaluationCategoryCodes AND (@employeeId IS NULL OR ee.EmployeeCode = @employeeId) " +
                    "AND (ISNULL(@departmentCode, '') = '' OR e.DepartmentCode = @departmentCode) ORDER BY ee.EmployeeCode, c.EvaluationItemCommentCode",
                    new { employeeEvaluationCategoryCodes, employeeId, departmentCode }).ToList();
            }
        }

        public EvaluationItemCommentModel GetEvaluationCommentByCode(int evaluationItemCommentCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.QueryFirstOrDefault<EvaluationItemCommentModel>(CommentSelect(AppBranchProperties.CurrentLanguage) +
                    "WHERE c.EvaluationItemCommentCode = @evaluationItemCommentCode", new { evaluationItemCommentCode });
            }
        }

        /// <summary>Writes the comment's text and whether the employee sees it; the rows changed.</summary>
        public int UpdateComment(EvaluationItemCommentModel model)
        {
            using (var connection = OpenConnection())
            {
                return connection.Execute("UPDATE EvaluationItemComment SET Comment = @Comment, IsShowForEmployee = @IsShowForEmployee WHERE EvaluationItemCommentCode = @EvaluationItemCommentCode", model);
            }
        }
    }
}
