using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Archive;
using Models.Base;

namespace BLL.Archive.Services
{
    /// <summary>
    /// The files of the users' archive folders (table ArchiveFile: UserId is the folder's user, FileSize in bytes) and their
    /// tags (ArchiveFileTage), on the signed-in user's branch database. A user's files may take up to his storage limit
    /// (UsersArchiveStorage, MB).
    /// </summary>
    public class FileService : IFileService
    {
        internal const string Select =
            "SELECT f.FileCode, f.FolderCode, a.FolderName, f.UserId, f.FileName, f.FileSize, f.FileSerial, f.Description, f.FileDate, f.CreationDate, " +
            "f.CreationDateHijri, f.ModificationDate, f.ModificationDateHijri FROM ArchiveFile f LEFT JOIN ArchiveFolder a ON a.FolderCode = f.FolderCode ";

        private readonly UsersArchiveStorageService _storage = new UsersArchiveStorageService();

        public int OperationResult { get; private set; }

        /// <summary>The user's storage limit (MB); 0 when he has none.</summary>
        public decimal GetMaxStorageForUser(int userCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.ExecuteScalar<decimal?>("SELECT MaxStorageSize FROM UsersArchiveStorage WHERE UserCode = @userCode", new { userCode }) ?? 0;
            }
        }

        /// <summary>The size (MB) of the user's files.</summary>
        public decimal GetFileSizeForEachUser(int userCode) => _storage.GetFileSizeForEachUser(userCode);

        /// <summary>
        /// The files of the search's folder (all the folders when none) that CreatedBy's folders hold or, with folder
        /// privileges on, that folders shared with him hold; by part of the name, the serial, a tag and the file date.
        /// </summary>
        public List<FileModel> GetFolderFiles(FileSearch search)
        {
            var sql = Select + "WHERE (@FolderCode IS NULL OR f.FolderCode = @FolderCode) AND (a.UserId = @CreatedBy" +
                (search.WorkByFolderPrivilege ? " OR " + FolderService.SharedWithUser : "") + ") " +
                "AND (@FileName IS NULL OR f.FileName LIKE @FileName) AND (@FileSerial IS NULL OR f.FileSerial = @FileSerial) " +
                "AND (@TageCode IS NULL OR EXISTS (SELECT 1 FROM ArchiveFileTage t WHERE t.FileCode = f.FileCode AND t.TageCode = @TageCode)) " +
                "AND (@FromDate IS NULL OR f.FileDate >= @FromDate) AND (@ToDate IS NULL OR f.FileDate <= @ToDate) ORDER BY f.FileCode";
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return WithTags(connection, connection.Query<FileModel>(sql, new
                {
                    search.FolderCode, search.CreatedBy, userCode = search.CreatedBy, search.TageCode, search.FromDate, search.ToDate,
                    FileName = string.IsNullOrWhiteSpace(search.FileName) ? null : "%" + search.FileName.Trim() + "%",
                    FileSerial = string.IsNullOrWhiteSpace(search.FileSerial) ? null : search.FileSerial.Trim()
                }).ToList());
            }
        }

        public FileModel GetById(int id, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return WithTags(connection, connection.Query<FileModel>(Select + "WHERE f.FileCode = @id", new { id }).ToList()).FirstOrDefault();
            }
        }

        public List<FileModel> GetByFolderCode(int folderCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<FileModel>(Select + "WHERE f.FolderCode = @folderCode ORDER BY f.FileCode", new { folderCode }).ToList();
            }
        }

        public List<FileModel> GetFiles(List<int?> fileCodes)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return WithTags(connection, connection.Query<FileModel>(Select + "WHERE f.FileCode IN @codes",
                    new { codes = fileCodes.Where(c => c.HasValue).Select(c => c.Value).ToList() }).ToList());
            }
        }

        /// <summary>
        /// Adds the file to its folder (its code goes back on the model) or edits it (name, folder, serial, description, date),
        /// and writes its tags. OperationResult: -1 a file of that name is in the folder, -2 the folder's user has no storage
        /// limit, -3 the new file would pass his limit, -4 the serial is another file's; else 1.
        /// </summary>
        public void Save(FileModel model)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM ArchiveFile WHERE FolderCode = @FolderCode AND FileName = @FileName " +
                    "AND (@FileCode IS NULL OR FileCode <> @FileCode)", model) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                if (!string.IsNullOrWhiteSpace(model.FileSerial) && connection.ExecuteScalar<int>("SELECT COUNT(1) FROM ArchiveFile WHERE FileSerial = @FileSerial " +
                    "AND (@FileCode IS NULL OR FileCode <> @FileCode)", model) > 0)
                {
                    OperationResult = -4;
                    return;
                }
                if (model.FileCode == null)
                {
                    model.UserId = connection.ExecuteScalar<int?>("SELECT UserId FROM ArchiveFolder WHERE FolderCode = @FolderCode", model);
                    var maxStorage = GetMaxStorageForUser(model.UserId.GetValueOrDefault());
                    if (maxStorage <= 0)
                    {
                        OperationResult = -2;
                        return;
                    }
                    if (GetFileSizeForEachUser(model.UserId.GetValueOrDefault()) + model.FileSize / 1048576m > maxStorage)
                    {
                        OperationResult = -3;
                        return;
                    }
                    model.FileCode = connection.ExecuteScalar<int?>(
                        "INSERT INTO ArchiveFile (FolderCode, UserId, FileName, FileSize, FileSerial, Description, FileDate, CreationDate, CreationDateHijri) " +
                        "VALUES (@FolderCode, @UserId, @FileName, @FileSize, @FileSerial, @Description, @FileDate, @CreationDate, @CreationDateHijri); " +
                        "SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                    OperationResult = model.FileCode.HasValue ? 1 : 0;
                }
                else
                {
                    OperationResult = connection.Execute(
                        "UPDATE ArchiveFile SET FolderCode = @FolderCode, FileName = @FileName, FileSerial = @FileSerial, Description = @Description, " +
                        "FileDate = @FileDate, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE FileCode = @FileCode", model);
                }
                if (OperationResult > 0)
                {
                    connection.Execute("DELETE FROM ArchiveFileTage WHERE FileCode = @FileCode", model);
                    foreach (var tageCode in model.Arc_FileTages.Select(t => t.TageCode).Distinct())
                        connection.Execute("INSERT INTO ArchiveFileTage (FileCode, TageCode) VALUES (@FileCode, @tageCode)", new { model.FileCode, tageCode });
                }
            }
        }

        public void Remove(int id)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                connection.Execute("DELETE FROM ArchiveFileTage WHERE FileCode = @id", new { id });
                OperationResult = connection.Execute("DELETE FROM ArchiveFile WHERE FileCode = @id", new { id });
            }
        }

        /// <summary>Every security group, marked where the folder is shared with it.</summary>
        public List<FolderPrivilegeModel> GetFolderPrivilegeGroup(int? folderCode, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<FolderPrivilegeModel>(
                    "SELECT p.FolderPrivilegeCode, @folderCode AS FolderCode, g.SecurityGroupCode AS UserGroupCode, g." + (language == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS UserGroupName, ISNULL(p.AllUsers, 0) AS AllUsers, CASE WHEN p.FolderPrivilegeCode IS NULL THEN 0 ELSE 1 END AS IsSelected, p.CreatedBy, p.CreationDate, " +
                    "p.ModifiedBy, p.ModificationDate FROM SecurityGroup g LEFT JOIN ArchiveFolderPrivilege p ON p.UserGroupCode = g.SecurityGroupCode AND p.FolderCode = @folderCode " +
                    "ORDER BY g.SecurityGroupCode", new { folderCode }).ToList();
            }
        }

        /// <summary>The users of the groups, marked where the folder is shared with them.</summary>
        public List<FolderPrivilegeDetailModel> GetFolderPrivilegeUser(List<int> groupCodeLst, int? folderCode, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<FolderPrivilegeDetailModel>(
                    "SELECT @folderCode AS FolderCode, u.SecurityGroupCode AS UserGroupCode, u.SecurityUserCode AS UserCode, u.UserName, " +
                    "CASE WHEN EXISTS (SELECT 1 FROM ArchiveFolderPrivilegeUser d WHERE d.FolderCode = @folderCode AND d.UserCode = u.SecurityUserCode) THEN 1 ELSE 0 END AS IsSelected " +
                    "FROM SecurityUser u WHERE u.SecurityGroupCode IN @groupCodeLst ORDER BY u.SecurityUserCode", new { folderCode, groupCodeLst }).ToList();
            }
        }

        /// <summary>Puts each file's tags on it (codes, and the names joined for the lists).</summary>
        private static List<FileModel> WithTags(SqlConnection connection, List<FileModel> files)
        {
            if (files.Count == 0)
                return files;
            var tags = connection.Query<FileTageModel, string, System.Tuple<FileTageModel, string>>(
                "SELECT t.FileCode, t.TageCode, g.Name FROM ArchiveFileTage t INNER JOIN ArchiveTage g ON g.TageCode = t.TageCode WHERE t.FileCode IN @codes ORDER BY g.Name",
                System.Tuple.Create, new { codes = files.Select(f => f.FileCode.GetValueOrDefault()).ToList() }, splitOn: "Name").ToList();
            foreach (var file in files)
            {
                var own = tags.Where(t => t.Item1.FileCode == file.FileCode).ToList();
                file.Arc_FileTages = own.Select(t => t.Item1).ToList();
                file.TageNames = string.Join(", ", own.Select(t => t.Item2));
            }
            return files;
        }
    }
}
