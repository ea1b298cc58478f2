using System.Collections.Generic;
using System.Linq;
using Models.Appraisal;

namespace BLL.Appraisal
{
    public partial interface IAppraisalCategoryAppService
    {
        List<AppraisalCategoryModel> GetAppraisalCategoriesByElementType(bool workingByElementForManager);
        List<CategoryTypeModel> GetCategoryType(List<int> appraisalCategoryCodes);
    }

    public partial class AppraisalCategoryAppService
    {
        /// <summary>The categories an element may be put in: the managers' categories when managers add their own elements, else all.</summary>
        public List<AppraisalCategoryModel> GetAppraisalCategoriesByElementType(bool workingByElementForManager) =>
            workingByElementForManager ? GetList("ISNULL(IsForManager, 0) = 1") : GetList();

        /// <summary>The category types the categories cover, each once.</summary>
        public List<CategoryTypeModel> GetCategoryType(List<int> appraisalCategoryCodes) =>
            (appraisalCategoryCodes ?? new List<int>()).SelectMany(GetCategoryType).GroupBy(t => t.CategoryTypeCode).Select(g => g.First()).OrderBy(t => t.CategoryTypeCode).ToList();
    }
}
