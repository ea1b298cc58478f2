using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace BLL.Common
{
    /// <summary>
    /// The audit log screen's search lists.
    /// </summary>
    public partial class SecurityRepository
    {
        /// <summary>
        /// The names of the branch database's tables, for searching the audit log by table.
        /// </summary>
        public List<string> GetTableNames()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>("SELECT name FROM sys.tables ORDER BY name").ToList();
            }
        }
    }
}
