using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;

namespace BLL.AdminComm
{
    public partial class AuthorityRepository
    {
        /// <summary>The authorities of the locations.</summary>
        public List<AuthorityModel> GetAuthoritiesUserLocations(List<int> locations)
        {
            if (locations == null || locations.Count == 0)
                return new List<AuthorityModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<AuthorityModel>(AuthoritySelect + "WHERE a.LocationCode IN @locations ORDER BY a.LocationCode, a.AuthorityCode", new { locations }).ToList();
            }
        }
    }
}
