using System.Collections.Generic;
using Models.Archive;
using Models.Base;

namespace BLL.Archive.Services
{
    /// <summary>How much archive storage each user may take.</summary>
    public interface IUsersArchiveStorageService
    {
        int OperationResult { get; }
        List<UserArchiveStorageModel> GetEmployeesBySection(List<string> sections, Languages language);
        decimal GetFileSizeForEachUser(int userCode);
        List<UserArchiveStorageModel> GetUsersArchiveStorageForLog(List<int> users);
        void Save(List<UserArchiveStorageModel> users);
    }
}
