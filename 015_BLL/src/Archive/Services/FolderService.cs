using System.Data.SqlClient;
using Dapper;
using ERPWeb.Helper;

namespace BLL.Archive.Services
{
    /// <summary>The users' archive folders (table ArchiveFolder) of the signed-in user's branch database.</summary>
    public class FolderService : IFolderService
    {
        /// <summary>The code of the user's folder of that name under the parent (a top folder when parentCode is null); 0 when none.</summary>
        public int GetFolderCodeForRenaming(int userId, string folderName, int? parentCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.QueryFirstOrDefault<int?>(
                    "SELECT TOP 1 FolderCode FROM ArchiveFolder WHERE UserId = @userId AND FolderName = @folderName " +
                    "AND ((@parentCode IS NULL AND ParentCode IS NULL) OR ParentCode = @parentCode) ORDER BY FolderCode",
                    new { userId, folderName, parentCode }) ?? 0;
            }
        }
    }
}
