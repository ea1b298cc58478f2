using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.ConsolidatedDashboard;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// The branches each user may see in the consolidated dashboard (table SecurityUserBranch of the main database: UserCode,
    /// BranchCode), with Dapper. The branches themselves come from the client's application database.
    /// </summary>
    public partial class SecurityUserBranchRepository : BaseRepository
    {
        public SecurityUserBranchRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private List<int> GetUserBranchCodes(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT BranchCode FROM SecurityUserBranch WHERE UserCode = @userCode", new { userCode }).ToList();
            }
        }

        /// <summary>Every branch of the client, marked where the user has it (none marked when no user is given).</summary>
        public List<SecurityUserBranchModel> GetSecurityUserBranchs(int? userId, string clientCode, string appConnectionString)
        {
            var userBranches = userId.HasValue ? GetUserBranchCodes(userId.Value) : new List<int>();
            return new BranchRepository(appConnectionString, clientCode, LanguageId).GetBranches()
                .Where(p => p.BranchCode.HasValue)
                .Select(p => new SecurityUserBranchModel
                {
                    UserCode = userId ?? 0,
                    BranchCode = p.BranchCode.Value,
                    BranchName = p.Name,
                    IsSelected = userBranches.Contains(p.BranchCode.Value)
                }).ToList();
        }

        /// <summary>The client's branches that the user has.</summary>
        public List<BranchModel> GetUserBranches(int userCode, string clientCode, string appConnectionString)
        {
            var userBranches = GetUserBranchCodes(userCode);
            return new BranchRepository(appConnectionString, clientCode, LanguageId).GetBranches()
                .Where(p => p.BranchCode.HasValue && userBranches.Contains(p.BranchCode.Value)).ToList();
        }

        /// <summary>Replaces the branches of each user in the list by the ones marked; OperationResult is the rows written.</summary>
        public void SaveUserBranchs(List<SecurityUserBranchModel> userBranchsList)
        {
            OperationResult = 0;
            if (userBranchsList == null || userBranchsList.Count == 0)
                return;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var userCode in userBranchsList.Select(p => p.UserCode).Distinct())
                        OperationResult += connection.Execute("DELETE FROM SecurityUserBranch WHERE UserCode = @userCode", new { userCode }, transaction);
                    foreach (var item in userBranchsList.Where(p => p.IsSelected))
                        OperationResult += connection.Execute("INSERT INTO SecurityUserBranch (UserCode, BranchCode) VALUES (@UserCode, @BranchCode)",
                            new { item.UserCode, item.BranchCode }, transaction);
                    transaction.Commit();
                }
            }
        }
    }
}
