using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.SSTWebClients;

namespace BLL.Common
{
    /// <summary>
    /// The licence server's database (basic data) on SQL Server, read with Dapper: the licences bought by
    /// each customer and each of its branches, and the web APIs customers may host.
    /// </summary>
    public partial class CustomerLicenseRepository : BaseRepository
    {
        public CustomerLicenseRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The customer's licence counts and module licences, or null when the licence server does not know
        /// the customer.
        /// </summary>
        public ClientModel GetCustomerLicenses(int clientCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var client = connection.QueryFirstOrDefault<ClientModel>(
                    "SELECT ClientCode, LicenseByClient, EmployeesCountLicense, UsersCountLicense, ConcurrentUsersCountLicense, " +
                    "InventoryBranchCountLicense, InventoryBranchAboveCount, FtpApiUrl FROM CustomerLicense WHERE ClientCode = @clientCode", new { clientCode });
                if (client == null) return null;
                client.ClientModuleLicenses = connection.Query<AppModuleClientModel>(
                    "SELECT AppModuleCode, ClientCode, IsLicensed, LicenseNumber FROM CustomerModuleLicense WHERE ClientCode = @clientCode",
                    new { clientCode }).ToList();
                return client;
            }
        }

        /// <summary>
        /// The branch's licence counts and module licences, or null when the licence server does not know
        /// the branch.
        /// </summary>
        public BranchModel GetBranchLicenses(int branchCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var branch = connection.QueryFirstOrDefault<BranchModel>(
                    "SELECT BranchCode, ClientCode, EmployeesCountLicense, UsersCountLicense, ConcurrentUsersCountLicense, " +
                    "InventoryBranchCountLicense, InventoryBranchCountAboveLicense FROM CustomerBranchLicense WHERE BranchCode = @branchCode", new { branchCode });
                if (branch == null) return null;
                branch.BranchModuleLicenses = connection.Query<AppModuleClientModel>(
                    "SELECT AppModuleCode, ClientCode, IsLicensed, LicenseNumber FROM CustomerBranchModuleLicense WHERE BranchCode = @branchCode",
                    new { branchCode }).ToList();
                return branch;
            }
        }

        /// <summary>
        /// Every web API a customer may host.
        /// </summary>
        public List<ClientAPIModel> GetAllAPIs()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ClientAPIModel>(
                    "SELECT ApiId, Name, FileName, ISNULL(PortNo, 0) AS PortNo, AppModuleCode FROM ClientAPI ORDER BY ApiId").ToList();
            }
        }

        /// <summary>
        /// The web API with this id, or null.
        /// </summary>
        public ClientAPIModel GetAPIById(int apiId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ClientAPIModel>(
                    "SELECT ApiId, Name, FileName, ISNULL(PortNo, 0) AS PortNo, AppModuleCode FROM ClientAPI WHERE ApiId = @apiId", new { apiId });
            }
        }
    }
}
