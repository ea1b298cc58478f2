using System.Collections.Generic;
using Models.Appraisal;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    public interface IPromotionStatusAppService
    {
        PagingResult<PromotionStatusModel> GetAll(QuickSearchModel search, Languages language, PagingRequest paging);
        PromotionStatusModel GetById(int id);
        int Save(PromotionStatusModel model);
        int Remove(int id);
        List<PromotionStatusModel> GetAllPromotionStatus();
    }

    /// <summary>The promotion statuses an evaluation can recommend (table PromotionStatus).</summary>
    public class PromotionStatusAppService : AppraisalTableService<PromotionStatusModel>, IPromotionStatusAppService
    {
        public PromotionStatusAppService() : base("PromotionStatus", "PromotionStatusCode")
        {
        }

        public List<PromotionStatusModel> GetAllPromotionStatus() => GetList();
    }
}
