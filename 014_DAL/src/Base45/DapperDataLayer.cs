using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace DAL.Base45
{
    /// <summary>Runs a query through Dapper on its own SQL Server connection.</summary>
    public static class DapperDataLayer
    {
        public static List<T> Query<T>(string connectionString, string sql, Dictionary<string, object> parameters)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<T>(sql, parameters == null ? null : new DynamicParameters(parameters)).ToList();
            }
        }

        /// <summary>The rows of the query as dynamic objects (a statement that returns none gives an empty list).</summary>
        public static List<dynamic> Query(string connectionString, string sql, Dictionary<string, object> parameters)
        {
            return Query<dynamic>(connectionString, sql, parameters);
        }
    }
}
