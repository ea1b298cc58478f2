using Models.Archive;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Archive.Services
{
    /// <summary>The users' delegations of their archive to other users.</summary>
    public interface IArcDelegationService
    {
        int OperationResult { get; }
        PagingResult<Arc_DelegationModel> GetArcDelegation(Languages language, ArcDelegationSearch search);
        Arc_DelegationModel GetById(int id, Languages language);
        void Save(Arc_DelegationModel model);
        void Remove(int id);
        bool checkIsDelegator(int userCode, int delegatorUserCode);
    }
}
