using System.Data.SqlClient;
using Dapper;

namespace BLL.AdminComm
{
    public partial class AuthorityRepository
    {
        /// <summary>The code of the location's authority of a kind (1 CEO, 2 AC); 0 when the location has none.</summary>
        public int GetAuthorityByLocationAndKind(int? locationCode, int authorityKind)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 AuthorityCode FROM Authority WHERE LocationCode = @locationCode AND AuthorityKind = @authorityKind ORDER BY AuthorityCode",
                    new { locationCode, authorityKind }) ?? 0;
            }
        }
    }
}
