using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;

namespace BLL.Base
{
    /// <summary>
    /// Empties a module's tables for the system reboot screen, children before parents. A table the branch
    /// database does not hold (a module it never installed) is skipped and named in MissingTables. The table
    /// names are the callers' own constants, never a user's input.
    /// </summary>
    public static class TableCleaner
    {
        public static int DeleteAll(string connectionString, IEnumerable<string> tables, List<string> missingTables = null)
        {
            int rows = 0;
            using (var connection = new SqlConnection(connectionString))
            {
                foreach (var table in tables)
                {
                    if (connection.ExecuteScalar<int?>("SELECT OBJECT_ID(@name, 'U')", new { name = table }) == null)
                    {
                        missingTables?.Add(table);
                        continue;
                    }
                    rows += connection.Execute("DELETE FROM [" + table + "]", commandTimeout: 3600);
                }
            }
            return rows;
        }
    }
}
