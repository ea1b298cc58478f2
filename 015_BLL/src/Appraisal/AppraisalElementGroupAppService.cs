using System.Collections.Generic;
using Models.Appraisal;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    public partial interface IAppraisalElementGroupAppService
    {
        PagingResult<AppraisalElementGroupModel> GetAll(QuickSearchModel search, Languages language, PagingRequest paging);
        AppraisalElementGroupModel GetById(int id);
        int Save(AppraisalElementGroupModel model);
        int Remove(int id);
        List<AppraisalElementGroupModel> GetAllAppraisalElementGroup();
    }

    /// <summary>The groups the appraisal elements are gathered in (table AppraisalElementGroup).</summary>
    public partial class AppraisalElementGroupAppService : AppraisalTableService<AppraisalElementGroupModel>, IAppraisalElementGroupAppService
    {
        public AppraisalElementGroupAppService() : base("AppraisalElementGroup", "AppraisalElementGroupCode")
        {
        }

        public List<AppraisalElementGroupModel> GetAllAppraisalElementGroup() => GetList();
    }
}
