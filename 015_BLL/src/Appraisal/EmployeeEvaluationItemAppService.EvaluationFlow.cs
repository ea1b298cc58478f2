using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;

namespace BLL.Appraisal
{
    public partial interface IEmployeeEvaluationItemAppService
    {
        EmployeeEvaluationItemModel GetById(int id);
        int Save(EmployeeEvaluationItemModel model);
        List<EmployeeEvaluationItemModel> GetEmployeeEvaluationItem(List<int> employeeEvaluationCategoryCodes, int evaluatorCode);
        int SaveComment(EvaluationItemCommentModel model);
        int SaveCourse(EvaluationItemCourseModel model, List<int> courseCodes);
        int SavePromotionStatus(EvaluationItemPromotionStatusModel model);
        EvaluationItemCommentModel GetEmployeeEvaluationComment(List<int> employeeEvaluationCategoryCodes, int employeeCode, int evaluatorCode);
        List<int> GetEmployeeEvaluationCourses(List<int> employeeEvaluationCategoryCodes, int employeeCode, int evaluatorCode);
        int? GetEmployeeEvaluationPromotionStatus(List<int> employeeEvaluationCategoryCodes, int employeeCode, int evaluatorCode);
        List<int> GetEmployeeIdzWhoEvaluatedYou(int evaluationTypeCode, int employeeCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode);
        bool CheckEmployeeEvaluatedCurrentEmployee(int evaluationTypeCode, int employeeCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode, int evaluatorCode);
    }

    /// <summary>
    /// The elements an evaluator evaluated (EmployeeEvaluationItem) with his comment and training note
    /// (EvaluationItemComment), recommended courses (EvaluationItemCourse) and promotion status (EvaluationItemPromotionStatus)
    /// per evaluation category. Saving an element works out its category's result again (see UpdateCategoryResult).
    /// </summary>
    public partial class EmployeeEvaluationItemAppService
    {
        private const string ItemColumns = "EmployeeEvaluationItemCode, EmployeeEvaluationCode, EmployeeEvaluationCategoryCode, AppraisalElementCode, EvaluatorCode, Degree, Weight, " +
            "ActualValue, TargetValue, ElementWeight, ISNULL(EvaluatedByEmpCode, 0) AS EvaluatedByEmpCode, CreatedBy, CreationDate, CreationDateHijri, ModifiedBy, ModificationDate, ModificationDateHijri";

        public EmployeeEvaluationItemModel GetById(int id)
        {
            using (var connection = OpenConnection())
            {
                return connection.QueryFirstOrDefault<EmployeeEvaluationItemModel>("SELECT " + ItemColumns + " FROM EmployeeEvaluationItem WHERE EmployeeEvaluationItemCode = @id", new { id });
            }
        }

        /// <summary>Adds the item (its code set on the model) or updates it, then works out its category's result; the rows written.</summary>
        public int Save(EmployeeEvaluationItemModel model)
        {
            using (var connection = OpenConnection())
            {
                model.EmployeeEvaluationCode = connection.ExecuteScalar<int?>("SELECT EmployeeEvaluationCode FROM EmployeeEvaluationCategory WHERE EmployeeEvaluationCategoryCode = @EmployeeEvaluationCategoryCode", model);
                model.EvaluatorCode = model.EvaluatedByEmpCode;
                int rows;
                if (model.EmployeeEvaluationItemCode.GetValueOrDefault() == 0)
                {
                    model.EmployeeEvaluationItemCode = connection.ExecuteScalar<int>("INSERT INTO EmployeeEvaluationItem (EmployeeEvaluationCode, EmployeeEvaluationCategoryCode, AppraisalElementCode, EvaluatorCode, " +
                        "ActualValue, TargetValue, ElementWeight, EvaluatedByEmpCode, CreatedBy, CreationDate, CreationDateHijri) VALUES (@EmployeeEvaluationCode, @EmployeeEvaluationCategoryCode, @AppraisalElementCode, " +
                        "@EvaluatorCode, @ActualValue, @TargetValue, @ElementWeight, @EvaluatedByEmpCode, @CreatedBy, @CreationDate, @CreationDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                    rows = 1;
                }
                else
                    rows = connection.Execute("UPDATE EmployeeEvaluationItem SET ActualValue = @ActualValue, TargetValue = @TargetValue, ElementWeight = @ElementWeight, " +
                        "ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE EmployeeEvaluationItemCode = @EmployeeEvaluationItemCode", model);
                UpdateCategoryResult(connection, model.EmployeeEvaluationCategoryCode);
                return rows;
            }
        }

        /// <summary>
        /// The category's result from its items: ActualValue and TargetValue their sums; the achievement is the actual
        /// against the target, each element counting by its weight when the elements have weights; ActualPercentage is the
        /// achievement of the category's share of the evaluation type (TargetPercentage, EvaluationTypeCategory.Percentage,
        /// 100 when the type gives none), so that the categories' ActualPercentage add up to the evaluation's percentage.
        /// </summary>
        private static void UpdateCategoryResult(System.Data.SqlClient.SqlConnection connection, int employeeEvaluationCategoryCode)
        {
            var items = connection.Query<EmployeeEvaluationItemModel>("SELECT ActualValue, TargetValue, ElementWeight FROM EmployeeEvaluationItem WHERE EmployeeEvaluationCategoryCode = @employeeEvaluationCategoryCode",
                new { employeeEvaluationCategoryCode }).ToList();
            var share = connection.ExecuteScalar<decimal?>("SELECT TOP 1 tc.Percentage FROM EmployeeEvaluationCategory ec INNER JOIN EmployeeEvaluation ee ON ee.EmployeeEvaluationCode = ec.EmployeeEvaluationCode " +
                "INNER JOIN EvaluationTypeCategory tc ON tc.EvaluationTypeCode = ee.EvaluationTypeCode AND tc.AppraisalCategoryCode = ec.AppraisalCategoryCode " +
                "WHERE ec.EmployeeEvaluationCategoryCode = @employeeEvaluationCategoryCode", new { employeeEvaluationCategoryCode }) ?? 100m;
            decimal actual = items.Sum(i => i.ActualValue ?? 0), target = items.Sum(i => i.TargetValue ?? 0);
            var weighted = items.Where(i => (i.ElementWeight ?? 0) > 0 && (i.TargetValue ?? 0) > 0).ToList();
            decimal achievement = weighted.Count > 0
                ? weighted.Sum(i => i.ActualValue.GetValueOrDefault() / i.TargetValue.Value * (decimal)i.ElementWeight.Value) / weighted.Sum(i => (decimal)i.ElementWeight.Value)
                : target > 0 ? actual / target : 0;
            connection.Execute("UPDATE EmployeeEvaluationCategory SET ActualValue = @actual, TargetValue = @target, TargetPercentage = @share, ActualPercentage = @percentage " +
                "WHERE EmployeeEvaluationCategoryCode = @employeeEvaluationCategoryCode",
                new { actual, target, share, percentage = Math.Round(achievement * share, 4), employeeEvaluationCategoryCode });
        }

        /// <summary>The items the evaluator gave in the evaluation categories.</summary>
        public List<EmployeeEvaluationItemModel> GetEmployeeEvaluationItem(List<int> employeeEvaluationCategoryCodes, int evaluatorCode)
        {
            if (employeeEvaluationCategoryCodes == null || employeeEvaluationCategoryCodes.Count == 0)
                return new List<EmployeeEvaluationItemModel>();
            using (var connection = OpenConnection())
            {
                return connection.Query<EmployeeEvaluationItemModel>("SELECT " + ItemColumns + " FROM EmployeeEvaluationItem WHERE EmployeeEvaluationCategoryCode IN @employeeEvaluationCategoryCodes " +
                    "AND EvaluatedByEmpCode = @evaluatorCode ORDER BY EmployeeEvaluationItemCode", new { employeeEvaluationCategoryCodes, evaluatorCode }).ToList();
            }
        }

        /// <summary>Writes the evaluator's comment and training note on the category (one a category and evaluator).</summary>
        public int SaveComment(EvaluationItemCommentModel model)
        {
            using (var connection = OpenConnection())
            {
                var rows = connection.Execute("UPDATE EvaluationItemComment SET Comment = @Comment, TrainingNote = @TrainingNote, CommentDate = GETDATE() " +
                    "WHERE EmployeeEvaluationCategoryCode = @EmployeeEvaluationCategoryCode AND EvaluatorCode = @EvaluatorCode", model);
                if (rows == 0)
                    rows = connection.Execute("INSERT INTO EvaluationItemComment (EmployeeEvaluationCategoryCode, EvaluatorCode, EmployeeCode, Comment, TrainingNote, CommentDate, IsShowForEmployee) " +
                        "VALUES (@EmployeeEvaluationCategoryCode, @EvaluatorCode, @EmployeeCode, @Comment, @TrainingNote, GETDATE(), 0)", model);
                return rows;
            }
        }

        /// <summary>Replaces the evaluator's recommended courses on the category.</summary>
        public int SaveCourse(EvaluationItemCourseModel model, List<int> courseCodes)
        {
            using (var connection = OpenConnection())
            {
                connection.Execute("DELETE FROM EvaluationItemCourse WHERE EmployeeEvaluationCategoryCode = @EmployeeEvaluationCategoryCode AND EvaluatedByEmpCode = @EvaluatedByEmpCode", model);
                return (courseCodes ?? new List<int>()).Distinct().Sum(courseCode => connection.Execute("INSERT INTO EvaluationItemCourse (EmployeeEvaluationCategoryCode, EmployeeCode, EvaluatedByEmpCode, CourseCode) " +
                    "VALUES (@EmployeeEvaluationCategoryCode, @EmployeeCode, @EvaluatedByEmpCode, @courseCode)", new { model.EmployeeEvaluationCategoryCode, model.EmployeeCode, model.EvaluatedByEmpCode, courseCode }));
            }
        }

        /// <summary>Replaces the evaluator's recommended promotion status on the category (none when the code is 0).</summary>
        public int SavePromotionStatus(EvaluationItemPromotionStatusModel model)
        {
            using (var connection = OpenConnection())
            {
                connection.Execute("DELETE FROM EvaluationItemPromotionStatus WHERE EmployeeEvaluationCategoryCode = @EmployeeEvaluationCategoryCode AND EvaluatedByEmpCode = @EvaluatedByEmpCode", model);
                if (model.PromotionStatusCode == 0)
                    return 0;
                return connection.Execute("INSERT INTO EvaluationItemPromotionStatus (EmployeeEvaluationCategoryCode, EmployeeCode, EvaluatedByEmpCode, PromotionStatusCode) " +
                    "VALUES (@EmployeeEvaluationCategoryCode, @EmployeeCode, @EvaluatedByEmpCode, @PromotionStatusCode)", model);
            }
        }

        /// <summary>The evaluator's comment on the employee in the categories (an empty one when none).</summary>
        public EvaluationItemCommentModel GetEmployeeEvaluationComment(List<int> employeeEvaluationCategoryCodes, int employeeCode, int evaluatorCode)
        {
            if (employeeEvaluationCategoryCodes == null || employeeEvaluationCategoryCodes.Count == 0)
                return new EvaluationItemCommentModel();
            using (var connection = OpenConnection())
            {
                return connection.QueryFirstOrDefault<EvaluationItemCommentModel>("SELECT TOP 1 EvaluationItemCommentCode, EmployeeEvaluationCategoryCode, EvaluatorCode, EmployeeCode, Comment, TrainingNote " +
                    "FROM EvaluationItemComment WHERE EmployeeEvaluationCategoryCode IN @employeeEvaluationCategoryCodes AND EvaluatorCode = @evaluatorCode ORDER BY EvaluationItemCommentCode",
                    new { employeeEvaluationCategoryCodes, evaluatorCode }) ?? new EvaluationItemCommentModel();
            }
        }

        public List<int> GetEmployeeEvaluationCourses(List<int> employeeEvaluationCategoryCodes, int employeeCode, int evaluatorCode)
        {
            if (employeeEvaluationCategoryCodes == null || employeeEvaluationCategoryCodes.Count == 0)
                return new List<int>();
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT DISTINCT CourseCode FROM EvaluationItemCourse WHERE EmployeeEvaluationCategoryCode IN @employeeEvaluationCategoryCodes AND EvaluatedByEmpCode = @evaluatorCode",
                    new { employeeEvaluationCategoryCodes, evaluatorCode }).ToList();
            }
        }

        public int? GetEmployeeEvaluationPromotionStatus(List<int> employeeEvaluationCategoryCodes, int employeeCode, int evaluatorCode)
        {
            if (employeeEvaluationCategoryCodes == null || employeeEvaluationCategoryCodes.Count == 0)
                return null;
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 PromotionStatusCode FROM EvaluationItemPromotionStatus WHERE EmployeeEvaluationCategoryCode IN @employeeEvaluationCategoryCodes " +
                    "AND EvaluatedByEmpCode = @evaluatorCode ORDER BY EvaluationItemPromotionStatusCode DESC", new { employeeEvaluationCategoryCodes, evaluatorCode });
            }
        }

        /// <summary>The evaluators who evaluated the employee in the categories in the period of the type.</summary>
        public List<int> GetEmployeeIdzWhoEvaluatedYou(int evaluationTypeCode, int employeeCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode)
        {
            var categories = appraisalCategoryCodes != null && appraisalCategoryCodes.Count > 0 ? appraisalCategoryCodes : new List<int> { -1 };
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT DISTINCT i.EvaluatedByEmpCode FROM EmployeeEvaluationItem i " +
                    "INNER JOIN EmployeeEvaluationCategory ec ON ec.EmployeeEvaluationCategoryCode = i.EmployeeEvaluationCategoryCode " +
                    "INNER JOIN EmployeeEvaluation ee ON ee.EmployeeEvaluationCode = ec.EmployeeEvaluationCode WHERE ee.EvaluationTypeCode = @evaluationTypeCode " +
                    "AND ee.EvaluationPeriodCode = @evaluationPeriodCode AND ee.EmployeeCode = @employeeCode AND ec.AppraisalCategoryCode IN @categories AND i.EvaluatedByEmpCode IS NOT NULL",
                    new { evaluationTypeCode, evaluationPeriodCode, employeeCode, categories }).ToList();
            }
        }

        /// <summary>True when the evaluator (evaluatorCode) was evaluated by the employee in the categories in the period of the type.</summary>
        public bool CheckEmployeeEvaluatedCurrentEmployee(int evaluationTypeCode, int employeeCode, List<int> appraisalCategoryCodes, int evaluationPeriodCode, int evaluatorCode) =>
            GetEmployeeIdzWhoEvaluatedYou(evaluationTypeCode, employeeCode, appraisalCategoryCodes, evaluationPeriodCode).Contains(evaluatorCode);
    }
}
