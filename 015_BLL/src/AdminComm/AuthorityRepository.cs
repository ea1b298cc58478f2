using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>
    /// The authorities of the locations (table Authority) with Dapper. Partial: each screen's members may live
    /// in a file of their own.
    /// </summary>
    public partial class AuthorityRepository : BaseRepository
    {
        public AuthorityRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The authorities of the location, by name in the repository's language.
        /// </summary>
        public List<AuthorityModel> GetAuthoritiesByLocation(int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<AuthorityModel>(
                    "SELECT AuthorityCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName, LocationCode, AuthorityKind " +
                    "FROM Authority WHERE LocationCode = @locationCode ORDER BY 4", new { locationCode }).ToList();
            }
        }
    }
}
