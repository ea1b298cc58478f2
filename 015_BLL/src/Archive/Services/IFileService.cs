using System.Collections.Generic;
using Models.Archive;
using Models.Base;

namespace BLL.Archive.Services
{
    /// <summary>The files of the users' archive folders, their storage, and whom the folders are shared with.</summary>
    public interface IFileService
    {
        int OperationResult { get; }
        decimal GetMaxStorageForUser(int userCode);
        decimal GetFileSizeForEachUser(int userCode);
        List<FileModel> GetFolderFiles(FileSearch search);
        FileModel GetById(int id, Languages language);
        List<FileModel> GetByFolderCode(int folderCode);
        List<FileModel> GetFiles(List<int?> fileCodes);
        void Save(FileModel model);
        void Remove(int id);
        List<FolderPrivilegeModel> GetFolderPrivilegeGroup(int? folderCode, Languages language);
        List<FolderPrivilegeDetailModel> GetFolderPrivilegeUser(List<int> groupCodeLst, int? folderCode, Languages language);
    }
}
