using System.Data.SqlClient;
using Dapper;

namespace SSTWebClients
{
    /// <summary>
    /// Runs a maintenance command (backup, restore, schema change) against a branch database on SQL
    /// Server, with no time limit.
    /// </summary>
    public class DatabaseConfigurationRepository
    {
        private readonly string _connectionString;

        public DatabaseConfigurationRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Runs the command as given; returns the rows it reports.
        /// </summary>
        public int UpdateDatabase(string command)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                return connection.Execute(command, commandTimeout: 0);
            }
        }
    }
}
