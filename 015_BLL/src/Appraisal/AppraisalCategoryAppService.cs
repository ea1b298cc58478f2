using System.Collections.Generic;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    public partial interface IAppraisalCategoryAppService
    {
        PagingResult<AppraisalCategoryModel> GetAll(QuickSearchModel search, Languages language, PagingRequest paging);
        AppraisalCategoryModel GetById(int id);
        int Save(AppraisalCategoryModel model);
        int Remove(int id);
        List<AppraisalCategoryModel> GetAppraisalCategories(bool? isCalculated);
        List<AppraisalCategoryModel> GetAppraisalCategoriesForManagers();
        List<CategoryTypeModel> GetCategoryType(int appraisalCategoryCode);
    }

    /// <summary>
    /// The appraisal categories (table AppraisalCategory) with the category types each covers (table
    /// AppraisalCategoryType). A category used by an evaluation type or an element can't be removed.
    /// </summary>
    public partial class AppraisalCategoryAppService : AppraisalTableService<AppraisalCategoryModel>, IAppraisalCategoryAppService
    {
        public AppraisalCategoryAppService() : base("AppraisalCategory", "AppraisalCategoryCode")
        {
        }

        public override AppraisalCategoryModel GetById(int id)
        {
            var model = base.GetById(id);
            if (model != null)
            {
                using (var connection = OpenConnection())
                {
                    model.AppraisalCategoryTypes = connection.Query<AppraisalCategoryTypeModel>(
                        "SELECT AppraisalCategoryTypeCode, AppraisalCategoryCode, CategoryTypeCode FROM AppraisalCategoryType WHERE AppraisalCategoryCode = @id", new { id }).ToList();
                }
            }
            return model;
        }

        /// <summary>Saves the category, then replaces its category types with the model's.</summary>
        public override int Save(AppraisalCategoryModel model)
        {
            var result = base.Save(model);
            if (result > 0 && model.AppraisalCategoryTypes != null)
            {
                using (var connection = OpenConnection())
                {
                    connection.Execute("DELETE FROM AppraisalCategoryType WHERE AppraisalCategoryCode = @AppraisalCategoryCode", new { model.AppraisalCategoryCode });
                    foreach (var type in model.AppraisalCategoryTypes)
                        connection.Execute("INSERT INTO AppraisalCategoryType (AppraisalCategoryCode, CategoryTypeCode) VALUES (@AppraisalCategoryCode, @CategoryTypeCode)",
                            new { model.AppraisalCategoryCode, type.CategoryTypeCode });
                }
            }
            return result;
        }

        /// <summary>-1 when an evaluation type or an appraisal element uses the category; else the rows deleted.</summary>
        public override int Remove(int id)
        {
            using (var connection = OpenConnection())
            {
                var used = connection.ExecuteScalar<int>(
                    "SELECT (SELECT COUNT(1) FROM EvaluationTypeCategory WHERE AppraisalCategoryCode = @id) + (SELECT COUNT(1) FROM AppraisalElementCategory WHERE AppraisalCategoryCode = @id)", new { id });
                if (used > 0)
                    return -1;
                connection.Execute("DELETE FROM AppraisalCategoryType WHERE AppraisalCategoryCode = @id", new { id });
            }
            return base.Remove(id);
        }

        /// <summary>The categories (all, or the calculated or not calculated ones), each with its category types.</summary>
        public List<AppraisalCategoryModel> GetAppraisalCategories(bool? isCalculated) =>
            (isCalculated == null ? GetList() : GetList("ISNULL(IsCalculated, 0) = @isCalculated", new { isCalculated })).Select(c => GetById(c.AppraisalCategoryCode.Value)).ToList();

        public List<AppraisalCategoryModel> GetAppraisalCategoriesForManagers() => GetList("IsForManager = 1");

        public List<CategoryTypeModel> GetCategoryType(int appraisalCategoryCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<CategoryTypeModel>("SELECT t.CategoryTypeCode, t.Name, t.Arabic_Name, " +
                    (AppBranchProperties.CurrentLanguage == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS DisplayName " +
                    "FROM AppraisalCategoryType c INNER JOIN CategoryType t ON t.CategoryTypeCode = c.CategoryTypeCode WHERE c.AppraisalCategoryCode = @appraisalCategoryCode ORDER BY t.CategoryTypeCode",
                    new { appraisalCategoryCode }).ToList();
            }
        }
    }
}
