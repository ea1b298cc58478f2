using System.Configuration;
using System.Data.SqlClient;

namespace SharedKernel
{
    /// <summary>
    /// Connection strings to the SQL Server databases of a branch, signed in with the SQL login of the settings
    /// "DbUserId" and "DbPassword" (or "DbPassword:" followed by the server's name, for a server of its own).
    /// </summary>
    public static class ConnectionStringData
    {
        public static string UserID => ConfigurationManager.AppSettings["DbUserId"];

        public static string GetPassword(string serverName)
        {
            return ConfigurationManager.AppSettings["DbPassword:" + serverName] ?? ConfigurationManager.AppSettings["DbPassword"];
        }

        /// <summary>The connection string to the database on the server, as userId (the settings' login when null).</summary>
        public static string GetConnectionString(string userId, string serverName, string databaseName)
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = serverName,
                InitialCatalog = databaseName,
                UserID = userId ?? UserID ?? string.Empty,
                Password = GetPassword(serverName) ?? string.Empty,
                MultipleActiveResultSets = true
            };
            return builder.ConnectionString;
        }
    }
}
