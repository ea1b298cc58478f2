using System.Collections.Generic;
using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Archive;
using Models.Base;

namespace BLL.Archive.Services
{
    /// <summary>
    /// The users' archive folders (table ArchiveFolder: UserId is the user who made the folder, ParentCode its parent) of the
    /// signed-in user's branch database, and the groups and users each is shared with (ArchiveFolderPrivilege, ...User).
    /// </summary>
    public class FolderService : IFolderService
    {
        private const string Select =
            "SELECT FolderCode, FolderName, ParentCode AS ParentID, UserId AS CreatedBy, CreationDate, CreationDateHijri, ModificationDate, " +
            "ModificationDateHijri FROM ArchiveFolder ";

        /// <summary>A folder shared with the user @userCode: with all the users of his group, or with him.</summary>
        internal const string SharedWithUser =
            "EXISTS (SELECT 1 FROM ArchiveFolderPrivilege p INNER JOIN SecurityUser u ON u.SecurityGroupCode = p.UserGroupCode " +
            "WHERE p.FolderCode = f.FolderCode AND u.SecurityUserCode = @userCode AND (p.AllUsers = 1 OR EXISTS (SELECT 1 FROM " +
            "ArchiveFolderPrivilegeUser d WHERE d.FolderCode = p.FolderCode AND d.UserGroupCode = p.UserGroupCode AND d.UserCode = @userCode)))";

        /// <summary>The screen's writes run in a TransactionScope: wait for its Mono mend (see BaseRepository).</summary>
        static FolderService() => BLL.Base.MonoTransactions.Mend();

        public int OperationResult { get; private set; }

        /// <summary>The files go to the Azure file share when the suite keeps its files there (WFWorkedAzure), else under the branch's archive folder.</summary>
        public bool IsAzureWorked => Convert.ToBoolean(AppBranchProperties.GetConfigParameter("WFWorkedAzure").ConfigValue);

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

        /// <summary>
        /// The tree's nodes under the folder id (the top ones when null): the folders createdByUserId made and, with folder
        /// privileges on, those shared with userCode (a shared folder shows at the top when its parent is not shared).
        /// sortFoldersBy: 1 name, 2 name descending, 3 modification date, 4 modification date descending.
        /// </summary>
        public List<TreeViewFolderModel> GetAll(int userCode, int createdByUserId, int? id, int? sortFoldersBy, bool isPrivilegeEnabled)
        {
            var visible = "(f.UserId = @createdByUserId" + (isPrivilegeEnabled ? " OR " + SharedWithUser : "") + ")";
            var order = sortFoldersBy == 2 ? "f.FolderName DESC" : sortFoldersBy == 3 ? "ISNULL(f.ModificationDate, f.CreationDate)"
                : sortFoldersBy == 4 ? "ISNULL(f.ModificationDate, f.CreationDate) DESC" : "f.FolderName";
            var sql = "SELECT f.FolderCode AS id, f.ParentCode AS ParentID, f.FolderName, f.CreationDate, f.CreationDateHijri, f.ModificationDate, " +
                "f.ModificationDateHijri, CASE WHEN EXISTS (SELECT 1 FROM ArchiveFolder c WHERE c.ParentCode = f.FolderCode) THEN 1 ELSE 0 END AS hasChildren " +
                "FROM ArchiveFolder f WHERE " + visible + " AND " +
                (id == null ? "(f.ParentCode IS NULL OR NOT EXISTS (SELECT 1 FROM ArchiveFolder f2 WHERE f2.FolderCode = f.ParentCode AND " +
                    visible.Replace("f.", "f2.") + "))" : "f.ParentCode = @id") +
                " ORDER BY " + order;
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<TreeViewFolderModel>(sql, new { userCode, createdByUserId, id }).ToList();
            }
        }

        public FolderModel GetById(int id, Languages language = Languages.English)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.QueryFirstOrDefault<FolderModel>(Select + "WHERE FolderCode = @id", new { id });
            }
        }

        public List<FolderModel> GetByParentID(int parentId)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<FolderModel>(Select + "WHERE ParentCode = @parentId ORDER BY FolderCode", new { parentId }).ToList();
            }
        }

        public List<FolderPrivilegeModel> GetFolderPrivilegeByFolderCode(int folderCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<FolderPrivilegeModel>(
                    "SELECT FolderPrivilegeCode, FolderCode, UserGroupCode, AllUsers, CreatedBy, CreationDate, ModifiedBy, ModificationDate " +
                    "FROM ArchiveFolderPrivilege WHERE FolderCode = @folderCode", new { folderCode }).ToList();
            }
        }

        /// <summary>
        /// Adds the folder (its code goes back on the model) or renames it; OperationResult is -1 (nothing written) when the
        /// user has a folder of that name under the same parent, else 1. Where AddFolderPrivilege, the folder's groups and
        /// users are replaced by the model's.
        /// </summary>
        public void Save(FolderModel model)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                var exists = connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM ArchiveFolder WHERE UserId = (SELECT ISNULL(MAX(UserId), @CreatedBy) FROM ArchiveFolder WHERE FolderCode = @FolderCode) " +
                    "AND FolderName = @FolderName AND ((@ParentID IS NULL AND ParentCode IS NULL) OR ParentCode = @ParentID) " +
                    "AND (@FolderCode IS NULL OR FolderCode <> @FolderCode)", model) > 0;
                if (exists)
                {
                    OperationResult = -1;
                    return;
                }
                if (model.FolderCode == null)
                {
                    model.FolderCode = connection.ExecuteScalar<int?>(
                        "INSERT INTO ArchiveFolder (UserId, FolderName, ParentCode, CreationDate, CreationDateHijri) " +
                        "VALUES (@CreatedBy, @FolderName, @ParentID, @CreationDate, @CreationDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                    OperationResult = model.FolderCode.HasValue ? 1 : 0;
                }
                else
                {
                    OperationResult = connection.Execute(
                        "UPDATE ArchiveFolder SET FolderName = @FolderName, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri " +
                        "WHERE FolderCode = @FolderCode", model);
                }
                if (OperationResult > 0 && model.AddFolderPrivilege)
                {
                    connection.Execute("DELETE FROM ArchiveFolderPrivilege WHERE FolderCode = @FolderCode; DELETE FROM ArchiveFolderPrivilegeUser WHERE FolderCode = @FolderCode", model);
                    foreach (var group in model.privilegeGroupLst)
                    {
                        group.FolderCode = model.FolderCode;
                        connection.Execute("INSERT INTO ArchiveFolderPrivilege (FolderCode, UserGroupCode, AllUsers, CreatedBy, CreationDate, ModifiedBy, ModificationDate) " +
                            "VALUES (@FolderCode, @UserGroupCode, @AllUsers, @CreatedBy, @CreationDate, @ModifiedBy, @ModificationDate)", group);
                    }
                    foreach (var user in model.privilegeUserLst.Where(u => model.privilegeGroupLst.Any(g => !g.AllUsers && g.UserGroupCode == u.UserGroupCode)))
                    {
                        connection.Execute("INSERT INTO ArchiveFolderPrivilegeUser (FolderCode, UserGroupCode, UserCode) VALUES (@FolderCode, @UserGroupCode, @UserCode)",
                            new { model.FolderCode, user.UserGroupCode, user.UserCode });
                    }
                }
            }
        }

        /// <summary>Deletes the folder with its sub folders, their files (and the files' tags) and privileges; OperationResult is the folders deleted.</summary>
        public void Remove(int id)
        {
            var codes = GetFolderCodeChildren(id);
            codes.Add(id);
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                connection.Execute("DELETE FROM ArchiveFileTage WHERE FileCode IN (SELECT FileCode FROM ArchiveFile WHERE FolderCode IN @codes); " +
                    "DELETE FROM ArchiveFile WHERE FolderCode IN @codes; DELETE FROM ArchiveFolderPrivilegeUser WHERE FolderCode IN @codes; " +
                    "DELETE FROM ArchiveFolderPrivilege WHERE FolderCode IN @codes", new { codes });
                OperationResult = connection.Execute("DELETE FROM ArchiveFolder WHERE FolderCode IN @codes", new { codes });
            }
        }

        /// <summary>Moves the folder under newParentCode (0: to the top); nothing is moved under the folder itself or one of its sub folders.</summary>
        public void ChangeFolderParent(int folderCode, int newParentCode)
        {
            OperationResult = 0;
            if (newParentCode == folderCode || GetFolderCodeChildren(folderCode).Contains(newParentCode))
                return;
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                OperationResult = connection.Execute("UPDATE ArchiveFolder SET ParentCode = @parent WHERE FolderCode = @folderCode",
                    new { folderCode, parent = newParentCode == 0 ? (int?)null : newParentCode });
            }
        }

        /// <summary>The codes of every folder below the folder, level by level.</summary>
        public List<int> GetFolderCodeChildren(int id)
        {
            var result = new List<int>();
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                var level = new List<int> { id };
                while (level.Count > 0)
                {
                    level = connection.Query<int>("SELECT FolderCode FROM ArchiveFolder WHERE ParentCode IN @level", new { level }).Except(result).ToList();
                    result.AddRange(level);
                }
            }
            return result;
        }

        /// <summary>The codes of the folder's parents and its own, from the top: "3/8/12".</summary>
        public string GetFolderCodeFullPath(int id) => string.Join("/", GetPath(id).Select(f => f.FolderCode));

        /// <summary>The names of the folder's parents and its own, from the top: "Contracts / 2024 / Signed".</summary>
        public string GetFolderNameFullPath(int folderCode) => string.Join(" / ", GetPath(folderCode).Select(f => f.FolderName));

        private List<FolderModel> GetPath(int id)
        {
            var path = new List<FolderModel>();
            for (var folder = GetById(id); folder != null && path.All(f => f.FolderCode != folder.FolderCode);
                folder = folder.ParentID == null ? null : GetById(folder.ParentID.Value))
                path.Insert(0, folder);
            return path;
        }

        /// <summary>The folder and every folder below it, with all their files.</summary>
        public void GetFolderWithSubFoldersAndSubFiles(int id, ref List<FolderModel> folders, ref List<FileModel> files)
        {
            var codes = GetFolderCodeChildren(id);
            codes.Insert(0, id);
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                folders.AddRange(connection.Query<FolderModel>(Select + "WHERE FolderCode IN @codes", new { codes }));
                files.AddRange(connection.Query<FileModel>(FileService.Select + "WHERE f.FolderCode IN @codes", new { codes }));
            }
        }
    }
}
