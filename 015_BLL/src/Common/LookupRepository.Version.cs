using System.Data.SqlClient;
using Dapper;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The number of the last update applied to the database (table ConfigurationUpdate).</summary>
        public int GetUpdateNumberConfigurationUpdate()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT MAX(UpdateNumber) FROM ConfigurationUpdate") ?? 0;
            }
        }
    }
}
