using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;

namespace BLL.Common
{
    /// <summary>The customers a report may be kept for (table Client of the basic database).</summary>
    public partial class CustomerLicenseRepository
    {
        public List<LookupModel> GetAllClients()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT ClientCode AS LookupCode, Name AS LookupName, NameAr AS LookupNameAr FROM Client ORDER BY ClientCode").ToList();
            }
        }
    }
}
