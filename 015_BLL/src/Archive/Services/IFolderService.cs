namespace BLL.Archive.Services
{
    /// <summary>The users' archive folders.</summary>
    public interface IFolderService
    {
        int GetFolderCodeForRenaming(int userId, string folderName, int? parentCode);
    }
}
