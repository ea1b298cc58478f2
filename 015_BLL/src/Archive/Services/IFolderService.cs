using System.Collections.Generic;
using Models.Archive;
using Models.Base;

namespace BLL.Archive.Services
{
    /// <summary>The users' archive folders.</summary>
    public interface IFolderService
    {
        int OperationResult { get; }
        bool IsAzureWorked { get; }
        int GetFolderCodeForRenaming(int userId, string folderName, int? parentCode);
        List<TreeViewFolderModel> GetAll(int userCode, int createdByUserId, int? id, int? sortFoldersBy, bool isPrivilegeEnabled);
        FolderModel GetById(int id, Languages language = Languages.English);
        List<FolderModel> GetByParentID(int parentId);
        List<FolderPrivilegeModel> GetFolderPrivilegeByFolderCode(int folderCode);
        void Save(FolderModel model);
        void Remove(int id);
        void ChangeFolderParent(int folderCode, int newParentCode);
        List<int> GetFolderCodeChildren(int id);
        string GetFolderCodeFullPath(int id);
        string GetFolderNameFullPath(int folderCode);
        void GetFolderWithSubFoldersAndSubFiles(int id, ref List<FolderModel> folders, ref List<FileModel> files);
    }
}
