using System.Collections.Generic;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    /// <summary>
    /// The categories, with their shares, a department (or a section or position of it) uses for a period of an
    /// evaluation type instead of the type's own (table DepartmentEvaluation, its categories in DepartmentEvaluationCategory).
    /// </summary>
    public partial class DepartmentEvaluationAppService : AppraisalTableService<DepartmentEvaluationModel>, IDepartmentEvaluationAppService
    {
        public DepartmentEvaluationAppService() : base("DepartmentEvaluation", "DepartmentEvaluationCode")
        {
        }

        public override DepartmentEvaluationModel GetById(int id)
        {
            var model = base.GetById(id);
            if (model != null)
            {
                using (var connection = OpenConnection())
                {
                    model.DepartmentEvaluationCategories = connection.Query<DepartmentEvaluationCategoryModel>("SELECT DepartmentEvaluationCategoryCode, DepartmentEvaluationCode, AppraisalCategoryCode, " +
                        "ISNULL(IsMandatory, 0) AS IsMandatory, Percentage FROM DepartmentEvaluationCategory WHERE DepartmentEvaluationCode = @id ORDER BY AppraisalCategoryCode", new { id }).ToList();
                }
            }
            return model;
        }

        /// <summary>Adds or updates the department's evaluation and replaces its categories with the given ones; the code (added) or rows (updated).</summary>
        public override int Save(DepartmentEvaluationModel model)
        {
            var result = base.Save(model);
            if (result <= 0)
                return result;
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM DepartmentEvaluationCategory WHERE DepartmentEvaluationCode = @DepartmentEvaluationCode", model, transaction);
                    foreach (var category in model.DepartmentEvaluationCategories ?? new List<DepartmentEvaluationCategoryModel>())
                    {
                        category.DepartmentEvaluationCode = model.DepartmentEvaluationCode.GetValueOrDefault();
                        connection.Execute("INSERT INTO DepartmentEvaluationCategory (DepartmentEvaluationCode, AppraisalCategoryCode, IsMandatory, Percentage) " +
                            "VALUES (@DepartmentEvaluationCode, @AppraisalCategoryCode, @IsMandatory, @Percentage)", category, transaction);
                    }
                    transaction.Commit();
                }
            }
            return result;
        }

        public DepartmentEvaluationModel GetDepartmentEvaluationType(DepartmentEvaluationSearch search)
        {
            using (var connection = OpenConnection())
            {
                var code = connection.ExecuteScalar<int?>("SELECT MAX(DepartmentEvaluationCode) FROM DepartmentEvaluation WHERE EvaluationTypeCode = @SrchEvaluationTypeCode " +
                    "AND EvaluationPeriodCode = @SrchEvaluationPeriod AND DepartmentCode = @SrchDepartmentCode AND ISNULL(SectionCode, '') = ISNULL(@SrchSectionCode, '') " +
                    "AND ISNULL(PositionCode, '') = ISNULL(@SrchPositionCode, '')", search);
                return code.HasValue ? GetById(code.Value) : null;
            }
        }

        private static IList<EvaluationTypeCategoryModel> Categories(string departmentCode, int evaluationTypeCode, Languages language, string where, object parameters)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                var p = new DynamicParameters(parameters);
                p.AddDynamicParams(new { departmentCode, evaluationTypeCode });
                return connection.Query<EvaluationTypeCategoryModel>("SELECT c.DepartmentEvaluationCode, d.EvaluationTypeCode, c.AppraisalCategoryCode, " +
                    (language == Languages.Arabic ? "ac.Arabic_Name" : "ac.Name") + " AS AppraisalCategoryName, ISNULL(c.IsMandatory, 0) AS IsMandatory, c.Percentage, " +
                    "ac.CalculationMethodCode, ac.IsCalculated, CAST(1 AS bit) AS IsSelected FROM DepartmentEvaluationCategory c " +
                    "INNER JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = c.AppraisalCategoryCode " +
                    "INNER JOIN DepartmentEvaluation d ON d.DepartmentEvaluationCode = c.DepartmentEvaluationCode " +
                    "WHERE d.DepartmentEvaluationCode = (SELECT MAX(DepartmentEvaluationCode) FROM DepartmentEvaluation WHERE DepartmentCode = @departmentCode AND EvaluationTypeCode = @evaluationTypeCode) " +
                    where + " ORDER BY c.AppraisalCategoryCode", p).ToList();
            }
        }

        public IList<EvaluationTypeCategoryModel> GetDepartmentEvaluationTypeCategories(string departmentCode, int evaluationTypeCode, Languages language, bool isCalculated, int? categoryTypeCode) =>
            Categories(departmentCode, evaluationTypeCode, language, "AND ISNULL(ac.IsCalculated, 0) = @isCalculated AND (@categoryTypeCode IS NULL OR EXISTS (SELECT 1 FROM AppraisalCategoryType t " +
                "WHERE t.AppraisalCategoryCode = c.AppraisalCategoryCode AND t.CategoryTypeCode = @categoryTypeCode))", new { isCalculated, categoryTypeCode });

        public IList<EvaluationTypeCategoryModel> GetDepartmentEvaluationTypePresidentsCategories(string departmentCode, int evaluationTypeCode, Languages language) =>
            Categories(departmentCode, evaluationTypeCode, language, "AND ISNULL(ac.IsForManager, 0) = 1", null);
    }
}
