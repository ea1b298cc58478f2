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
    public partial interface IEmployeeEvaluationAppService
    {
        int GetEmployeeEvaluationCode(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode);
        List<EmployeeEvaluationCategoryModel> GetemployeeEvaluationCategory(int employeeEvaluationCode, Languages language, int employeeCode);
        List<int> GetAllemployeeEvaluationCategories(PositionsAppraisalElementSrch search);
    }

    /// <summary>
    /// An employee's evaluation in a period of an evaluation type (table EmployeeEvaluation) and its result in each
    /// appraisal category (table EmployeeEvaluationCategory).
    /// </summary>
    public partial class EmployeeEvaluationAppService : IEmployeeEvaluationAppService
    {
        protected static SqlConnection OpenConnection() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        protected static string NameColumn(Languages language, string alias) => alias + (language == Languages.Arabic ? ".Arabic_Name" : ".Name");

        /// <summary>The employee's evaluation in the period of the type; 0 when there is none.</summary>
        public int GetEmployeeEvaluationCode(int evaluationTypeCode, int evaluationPeriodCode, int employeeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 EmployeeEvaluationCode FROM EmployeeEvaluation WHERE EvaluationTypeCode = @evaluationTypeCode " +
                    "AND EvaluationPeriodCode = @evaluationPeriodCode AND EmployeeCode = @employeeCode ORDER BY EmployeeEvaluationCode DESC",
                    new { evaluationTypeCode, evaluationPeriodCode, employeeCode }) ?? 0;
            }
        }

        /// <summary>The categories of the evaluation with their results, the category names in the language; for the employee's own evaluation only.</summary>
        public List<EmployeeEvaluationCategoryModel> GetemployeeEvaluationCategory(int employeeEvaluationCode, Languages language, int employeeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationCategoryModel>("SELECT ec.EmployeeEvaluationCategoryCode, ec.EmployeeEvaluationCode, ec.AppraisalCategoryCode, " +
                    NameColumn(language, "ac") + " AS AppraisalCategoryName, ec.ActualValue, ec.TargetValue, ec.ActualPercentage, ec.TargetPercentage, ec.Notes, ee.EmployeeCode, ee.EvaluatorCode " +
                    "FROM EmployeeEvaluationCategory ec INNER JOIN EmployeeEvaluation ee ON ee.EmployeeEvaluationCode = ec.EmployeeEvaluationCode " +
                    "INNER JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = ec.AppraisalCategoryCode " +
                    "WHERE ec.EmployeeEvaluationCode = @employeeEvaluationCode AND ee.EmployeeCode = @employeeCode ORDER BY ec.AppraisalCategoryCode",
                    new { employeeEvaluationCode, employeeCode }).ToList();
            }
        }

        /// <summary>The evaluation categories (EmployeeEvaluationCategoryCode) of the period of the type, of one employee or all.</summary>
        public List<int> GetAllemployeeEvaluationCategories(PositionsAppraisalElementSrch search)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT ec.EmployeeEvaluationCategoryCode FROM EmployeeEvaluationCategory ec " +
                    "INNER JOIN EmployeeEvaluation ee ON ee.EmployeeEvaluationCode = ec.EmployeeEvaluationCode " +
                    "WHERE ee.EvaluationTypeCode = @EvaluationTypeCode AND ee.EvaluationPeriodCode = @EvaluationPeriodCode " +
                    "AND (@EmployeeIdNull IS NULL OR ee.EmployeeCode = @EmployeeIdNull)",
                    new { search.EvaluationTypeCode, search.EvaluationPeriodCode, search.EmployeeIdNull }).ToList();
            }
        }
    }
}
