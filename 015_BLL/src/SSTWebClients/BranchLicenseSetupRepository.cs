using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;

namespace SSTWebClients
{
    /// <summary>
    /// The licence view of the application database's branches on SQL Server (Dapper). Licence counts are
    /// stored encrypted; they are only read here, never written.
    /// </summary>
    public partial class BranchLicenseSetupRepository
    {
        private readonly string _connectionString;

        public BranchLicenseSetupRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// The count held in an encrypted licence value ("count-code" once decrypted). "0" when the value
        /// is empty, unreadable, or was issued for another client or branch than <paramref name="code"/>.
        /// </summary>
        public string GetEncryptionLicenseCount(string encryptedCount, int code)
        {
            if (string.IsNullOrWhiteSpace(encryptedCount)) return "0";
            try
            {
                string[] parts = EncryptionManager.Decrypt(encryptedCount).Split('-');
                if (parts.Length == 2 && parts[1] == code.ToString()) return parts[0];
            }
            catch (Exception)
            {
            }
            return "0";
        }

        /// <summary>
        /// The client's branches with their licence counts readable.
        /// </summary>
        public List<BranchModel> GetBranchListByClientCode(string clientCode)
        {
            List<BranchModel> branches;
            using (var connection = new SqlConnection(_connectionString))
            {
                branches = connection.Query<BranchModel>("SELECT * FROM Branch WHERE ClientCode = @clientCode ORDER BY BranchId",
                    new { clientCode = Convert.ToInt32(clientCode) }).ToList();
            }
            foreach (var branch in branches)
            {
                int code = branch.BranchCode.GetValueOrDefault();
                branch.EmployeesCountLicense = GetEncryptionLicenseCount(branch.EmployeesCountLicense, code);
                branch.UsersCountLicense = GetEncryptionLicenseCount(branch.UsersCountLicense, code);
                branch.ConcurrentUsersCountLicense = GetEncryptionLicenseCount(branch.ConcurrentUsersCountLicense, code);
                branch.InventoryBranchCountLicense = GetEncryptionLicenseCount(branch.InventoryBranchCountLicense, code);
                branch.InventoryBranchCountAboveLicense = GetEncryptionLicenseCount(branch.InventoryBranchCountAboveLicense, code);
            }
            return branches;
        }

        /// <summary>
        /// Saves the branches' names and databases as edited in the grid (the licence counts come from
        /// the licence server only). Returns the number of branches saved.
        /// </summary>
        public int UpdateBranchLst(List<BranchModel> branches)
        {
            if (branches == null || branches.Count == 0) return 0;
            using (var connection = new SqlConnection(_connectionString))
            {
                return connection.Execute(
                    "UPDATE Branch SET Name = @Name, NameAr = @NameAr, ServerName = @ServerName, DatabaseName = @DatabaseName WHERE BranchId = @BranchId",
                    branches);
            }
        }
    }
}
