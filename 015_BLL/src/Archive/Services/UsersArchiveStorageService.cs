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
    /// The users' archive storage (table UsersArchiveStorage: UserCode, MaxStorageSize in MB) and the size their archived files
    /// take (table ArchiveFile: UserId, FileSize in bytes), on the signed-in user's branch database.
    /// </summary>
    public class UsersArchiveStorageService : IUsersArchiveStorageService
    {
        public int OperationResult { get; private set; }

        /// <summary>The users of the employees of the sections, with their storage limit.</summary>
        public List<UserArchiveStorageModel> GetEmployeesBySection(List<string> sections, Languages language)
        {
            if (sections == null || sections.Count == 0)
                return new List<UserArchiveStorageModel>();
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<UserArchiveStorageModel>(
                    "SELECT u.SecurityUserCode AS UserCode, u.UserName, e.EmployeeCode, e." + (language == Languages.Arabic ? "Arabic_Name" : "English_Name") +
                    " AS EmployeeName, e.SectionCode, s.MaxStorageSize FROM SecurityUser u INNER JOIN Employee e ON e.EmployeeCode = u.EmployeeCode " +
                    "LEFT JOIN UsersArchiveStorage s ON s.UserCode = u.SecurityUserCode WHERE e.SectionCode IN @sections ORDER BY e.EmployeeCode",
                    new { sections }).ToList();
            }
        }

        /// <summary>The size (MB) of the user's archived files.</summary>
        public decimal GetFileSizeForEachUser(int userCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.ExecuteScalar<decimal?>("SELECT CAST(SUM(CAST(FileSize AS bigint)) AS decimal(18, 4)) / 1048576 FROM ArchiveFile WHERE UserId = @userCode",
                    new { userCode }) ?? 0;
            }
        }

        public List<UserArchiveStorageModel> GetUsersArchiveStorageForLog(List<int> users)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                var stored = connection.Query<UserArchiveStorageModel>("SELECT UserCode, MaxStorageSize FROM UsersArchiveStorage WHERE UserCode IN @users",
                    new { users = users ?? new List<int>() }).ToList();
                // one row per asked user, also for a user with no limit stored yet
                return (users ?? new List<int>()).Select(u => stored.FirstOrDefault(s => s.UserCode == u) ?? new UserArchiveStorageModel { UserCode = u }).ToList();
            }
        }

        /// <summary>Writes each user's limit (adds the row where there is none); OperationResult is the rows written.</summary>
        public void Save(List<UserArchiveStorageModel> users)
        {
            OperationResult = 0;
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var user in users ?? new List<UserArchiveStorageModel>())
                    {
                        OperationResult += connection.Execute(
                            "UPDATE UsersArchiveStorage SET MaxStorageSize = @MaxStorageSize WHERE UserCode = @UserCode; " +
                            "IF @@ROWCOUNT = 0 INSERT INTO UsersArchiveStorage (UserCode, MaxStorageSize) VALUES (@UserCode, @MaxStorageSize)",
                            new { user.UserCode, user.MaxStorageSize }, transaction) > 0 ? 1 : 0;
                    }
                    transaction.Commit();
                }
            }
        }
    }
}
