using System.Collections.Generic;
using Models.Archive;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Archive.Services
{
    /// <summary>The tags put on archived files.</summary>
    public interface ITageService
    {
        int OperationResult { get; }
        PagingResult<TageModel> GetTages(Languages language, QuickSearchModel search);
        List<TageModel> GetAll(Languages language);
        TageModel GetById(int id, Languages language);
        bool ValidateNameIsExist(TageModel model);
        void Save(TageModel model);
        void Remove(int id);
        List<string> GetAllTagsName();
        List<int> AddRangeTages(List<TageModel> tages);
    }
}
