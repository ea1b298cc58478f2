using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.SSTWebClients;

namespace BLL.Common
{
    /// <summary>
    /// The API set-up test's members: the modules a customer is licensed for and the addresses of the customer's web
    /// APIs (table CustomerAPI: ClientCode, ApiId, ApiUrl).
    /// </summary>
    public partial class CustomerLicenseRepository
    {
        public List<int> GetAppModuleLicence(int clientCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // Called on the branch database, which keeps the client's module licences in AppModule.
                return connection.Query<int>("SELECT AppModuleCode FROM AppModule WHERE IsLicensed = 1").ToList();
            }
        }

        public List<ClientAPIModel> GetAllAPIsWithURL(int clientCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ClientAPIModel>(
                    "SELECT a.ApiId, a.Name, a.FileName, ISNULL(a.PortNo, 0) AS PortNo, a.AppModuleCode, c.ApiUrl FROM ClientAPI a " +
                    "JOIN CustomerAPI c ON c.ApiId = a.ApiId WHERE c.ClientCode = @clientCode ORDER BY a.ApiId", new { clientCode }).ToList();
            }
        }
    }
}
