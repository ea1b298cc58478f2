using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.SSTWebClients;

namespace SSTWebClients
{
    /// <summary>
    /// The application database's Client and Branch tables on SQL Server (Dapper): this installation's
    /// client, its branches and the licences copied to them from the licence server.
    /// </summary>
    public class ErpClientRepository
    {
        private readonly string _connectionString;

        public ErpClientRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// The client with this code and its web APIs' addresses (ClientAPI, CustomerAPI); with <paramref name="withModuleLicenses"/>
        /// its module licences too.
        /// An empty model (no ClientCode) when the client is unknown.
        /// </summary>
        public ClientModel GetClientByCode(string clientCode, bool withModuleLicenses)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var client = connection.QueryFirstOrDefault<ClientModel>(
                    "SELECT ClientCode, LicenseByClient, LicenseLastCheckDate, EmployeesCountLicense, UsersCountLicense, ConcurrentUsersCountLicense, " +
                    "InventoryBranchCountLicense, InventoryBranchAboveCount, HasWhatsAppService, ExceededLoginErrorTryAfterMinutes " +
                    "FROM Client WHERE ClientCode = @clientCode", new { clientCode = Convert.ToInt32(clientCode) }) ?? new ClientModel();
                if (withModuleLicenses && client.ClientCode.HasValue)
                    client.ClientModuleLicenses = connection.Query<AppModuleClientModel>(
                        "SELECT AppModuleCode, ClientCode, IsLicensed, LicenseNumber FROM AppModuleClient WHERE ClientCode = @ClientCode",
                        new { client.ClientCode }).ToList();
                if (client.ClientCode.HasValue)
                    client.ClientApis = connection.Query<ClientAPIModel>(
                        "SELECT a.ApiId, a.Name, a.FileName, ISNULL(a.PortNo, 0) AS PortNo, a.AppModuleCode, c.ApiUrl, c.IsActive FROM ClientAPI a " +
                        "JOIN CustomerAPI c ON c.ApiId = a.ApiId WHERE c.ClientCode = @ClientCode ORDER BY a.ApiId", new { client.ClientCode }).ToList();
                return client;
            }
        }

        /// <summary>
        /// Saves the client's licence counts and the date they were last checked.
        /// </summary>
        public void Edit(ClientModel client)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Execute(
                    "UPDATE Client SET LicenseByClient = @LicenseByClient, LicenseLastCheckDate = @LicenseLastCheckDate, " +
                    "EmployeesCountLicense = @EmployeesCountLicense, UsersCountLicense = @UsersCountLicense, " +
                    "ConcurrentUsersCountLicense = @ConcurrentUsersCountLicense, InventoryBranchCountLicense = @InventoryBranchCountLicense, " +
                    "InventoryBranchAboveCount = @InventoryBranchAboveCount WHERE ClientCode = @ClientCode", client);
            }
        }

        public BranchModel GetBranchByCode(int branchId)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                return connection.QueryFirstOrDefault<BranchModel>("SELECT * FROM Branch WHERE BranchId = @branchId", new { branchId });
            }
        }

        /// <summary>
        /// The branch whose id, encrypted by <see cref="EncryptionManager.Encrypt"/>, is given (the foreigner
        /// portal's links carry it so).
        /// </summary>
        public BranchModel GetBranchByEncryptedCode(string encryptedBranchId)
        {
            return GetBranchByCode(Convert.ToInt32(EncryptionManager.Decrypt(encryptedBranchId)));
        }

        public List<BranchModel> GetBranchListByClientCode(string clientCode)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                return connection.Query<BranchModel>("SELECT * FROM Branch WHERE ClientCode = @clientCode ORDER BY BranchId",
                    new { clientCode = Convert.ToInt32(clientCode) }).ToList();
            }
        }

        /// <summary>
        /// Saves the branch's licence counts.
        /// </summary>
        public void EditBranch(BranchModel branch)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Execute(
                    "UPDATE Branch SET EmployeesCountLicense = @EmployeesCountLicense, UsersCountLicense = @UsersCountLicense, " +
                    "ConcurrentUsersCountLicense = @ConcurrentUsersCountLicense, InventoryBranchCountLicense = @InventoryBranchCountLicense, " +
                    "InventoryBranchCountAboveLicense = @InventoryBranchCountAboveLicense WHERE BranchId = @BranchId", branch);
            }
        }

        /// <summary>
        /// Replaces the client's module licences with those read from the licence server.
        /// </summary>
        public void UpdateAppModulesLicenses(List<AppModuleClientModel> licenses, string clientCode)
        {
            if (licenses == null) return;
            int code = Convert.ToInt32(clientCode);
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM AppModuleClient WHERE ClientCode = @code", new { code }, transaction);
                    connection.Execute("INSERT INTO AppModuleClient (ClientCode, AppModuleCode, IsLicensed, LicenseNumber) VALUES (@ClientCode, @AppModuleCode, @IsLicensed, @LicenseNumber)",
                        licenses.Select(p => new { ClientCode = code, p.AppModuleCode, p.IsLicensed, p.LicenseNumber }), transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Replaces the branch's module licences with those read from the licence server.
        /// </summary>
        public void UpdateBranchAppModulesLicenses(List<AppModuleClientModel> licenses, int branchId)
        {
            if (licenses == null) return;
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM AppModuleBranch WHERE BranchId = @branchId", new { branchId }, transaction);
                    connection.Execute("INSERT INTO AppModuleBranch (BranchId, AppModuleCode, IsLicensed, LicenseNumber) VALUES (@BranchId, @AppModuleCode, @IsLicensed, @LicenseNumber)",
                        licenses.Select(p => new { BranchId = branchId, p.AppModuleCode, p.IsLicensed, p.LicenseNumber }), transaction);
                    transaction.Commit();
                }
            }
        }
    }
}
