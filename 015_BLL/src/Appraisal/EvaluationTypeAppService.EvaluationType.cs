using System.Collections.Generic;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface IEvaluationTypeAppService
    {
        List<EvaluationTypeCategoryModel> GetEvaluationTypeCategories(int? evaluationTypeCode, Languages? language = null, bool? isCalculated = null, int? categoryTypeCode = null);
        List<EvaluationTypeCategoryModel> GetCategoryByEvaluationType(int evaluationTypeCode, Languages language, int? categoryTypeCode, int employeeCode);
        bool EmployeeIsAllowedEvaluate(int evaluationTypeCode, List<int> appraisalCategoryCodes, int employeeCode, bool optional);
        List<int> GetEvaluationTypeCategoryElementCodes(int evaluationTypeCode, List<int> appraisalCategoryCodes);
    }

    /// <summary>The evaluation type's categories (table EvaluationTypeCategory) as the type's and the departments' screens read them.</summary>
    public partial class EvaluationTypeAppService
    {
        /// <summary>The type with its setup (an empty one when none is saved).</summary>
        public override EvaluationTypeModel GetById(int id)
        {
            var model = base.GetById(id);
            if (model != null)
            {
                using (var connection = OpenConnection())
                {
                    model.EvaluationTypeSetup = connection.QueryFirstOrDefault<EvaluationTypeSetupModel>("SELECT * FROM EvaluationTypeSetup WHERE EvaluationTypeCode = @id", new { id })
                        ?? new EvaluationTypeSetupModel { EvaluationTypeCode = id };
                }
            }
            return model;
        }

        /// <summary>
        /// The categories the employee evaluates in the type: his department's own categories of the type when it has
        /// them, else the type's; the not calculated ones, of the category type when given.
        /// </summary>
        public List<EvaluationTypeCategoryModel> GetCategoryByEvaluationType(int evaluationTypeCode, Languages language, int? categoryTypeCode, int employeeCode)
        {
            string departmentCode;
            using (var connection = OpenConnection())
            {
                departmentCode = connection.ExecuteScalar<string>("SELECT DepartmentCode FROM Employee WHERE EmployeeCode = @employeeCode", new { employeeCode });
            }
            var categories = departmentCode == null ? new List<EvaluationTypeCategoryModel>()
                : new DepartmentEvaluationAppService().GetDepartmentEvaluationTypeCategories(departmentCode, evaluationTypeCode, language, false, categoryTypeCode).ToList();
            return categories.Count > 0 ? categories : GetEvaluationTypeCategories(evaluationTypeCode, language, false, categoryTypeCode);
        }

        /// <summary>True when the employee is allowed to evaluate in one of the type's categories: as a supervisor, or (optional) as one of the employees of the categories that ignore the hierarchy.</summary>
        public bool EmployeeIsAllowedEvaluate(int evaluationTypeCode, List<int> appraisalCategoryCodes, int employeeCode, bool optional)
        {
            if (appraisalCategoryCodes == null || appraisalCategoryCodes.Count == 0)
                return false;
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeAllowedEvaluate WHERE EvaluationTypeCode = @evaluationTypeCode AND EmployeeCode = @employeeCode " +
                    "AND AppraisalCategoryCode IN @appraisalCategoryCodes AND ISNULL(IsSupervisor, 0) = @supervisor", new { evaluationTypeCode, employeeCode, appraisalCategoryCodes, supervisor = !optional }) > 0;
            }
        }

        /// <summary>The elements the type's categories are limited to (none: no limit).</summary>
        public List<int> GetEvaluationTypeCategoryElementCodes(int evaluationTypeCode, List<int> appraisalCategoryCodes)
        {
            if (appraisalCategoryCodes == null || appraisalCategoryCodes.Count == 0)
                return new List<int>();
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT AppraisalElementCode FROM EvaluationTypeCategoryElement WHERE EvaluationTypeCode = @evaluationTypeCode AND AppraisalCategoryCode IN @appraisalCategoryCodes",
                    new { evaluationTypeCode, appraisalCategoryCodes }).ToList();
            }
        }

        /// <summary>
        /// The type's categories with their shares and names (in the language, else the reader's): only the calculated or
        /// the not calculated ones when asked, only those of the category type when given.
        /// </summary>
        public List<EvaluationTypeCategoryModel> GetEvaluationTypeCategories(int? evaluationTypeCode, Languages? language = null, bool? isCalculated = null, int? categoryTypeCode = null)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeCategoryModel>("SELECT tc.EvaluationTypeCategoryCode, tc.EvaluationTypeCode, tc.AppraisalCategoryCode, tc.Percentage, ISNULL(tc.IsMandatory, 0) AS IsMandatory, " +
                    "tc.WeightKPI, tc.WeightCompetency, tc.AttendancePointSetupCode, ISNULL(tc.IgnoreHierarchyEvaluation, 0) AS IgnoreHierarchyEvaluation, " +
                    ((language ?? AppBranchProperties.CurrentLanguage) == Languages.Arabic ? "ac.Arabic_Name" : "ac.Name") + " AS AppraisalCategoryName, " +
                    "ac.CalculationMethodCode, ac.IsCalculated, CAST(1 AS bit) AS IsSelected FROM EvaluationTypeCategory tc INNER JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = tc.AppraisalCategoryCode " +
                    "WHERE tc.EvaluationTypeCode = @evaluationTypeCode AND (@isCalculated IS NULL OR ISNULL(ac.IsCalculated, 0) = @isCalculated) " +
                    "AND (@categoryTypeCode IS NULL OR EXISTS (SELECT 1 FROM AppraisalCategoryType t WHERE t.AppraisalCategoryCode = tc.AppraisalCategoryCode AND t.CategoryTypeCode = @categoryTypeCode)) " +
                    "ORDER BY tc.AppraisalCategoryCode", new { evaluationTypeCode, isCalculated, categoryTypeCode }).ToList();
            }
        }
    }
}
