using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;

namespace SSTWebClients
{
    /// <summary>The users licence of a branch, read when a user is added or activated.</summary>
    public partial class BranchLicenseSetupRepository
    {
        /// <summary>
        /// The client's branch with its users licence counts readable and the count of its active users (read from
        /// the branch's own database); with isInventoryPlus also the count of its inventory's stores (InvStoreCount).
        /// </summary>
        public BranchModel GetBranchLicenseByClientCode(string clientCode, int branchId, bool isInventoryPlus)
        {
            BranchModel branch = GetBranchListByClientCode(clientCode).FirstOrDefault(b => b.BranchId == branchId) ?? new BranchModel();
            int code = branch.BranchCode.GetValueOrDefault();
            branch.PermissionUsersCountLicense = GetEncryptionLicenseCount(branch.PermissionUsersCountLicense, code);
            if (!string.IsNullOrEmpty(branch.BranchAppConnection))
            {
                using (var connection = new SqlConnection(branch.BranchAppConnection))
                {
                    branch.ActiveUserCount = connection.ExecuteScalar<int>("SELECT COUNT(*) FROM SecurityUser WHERE IsActive = 1");
                    if (isInventoryPlus)
                        branch.InvStoreCount = connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Inv.Store");
                }
            }
            return branch;
        }
    }
}
