using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The database's own catalog (schemas, tables, columns) for the SQL interface screen, and the history of
    /// the queries run from it (table SqlInterfaceHistory).
    /// </summary>
    public class SqlInterfaceTabelNameRepository : BaseRepository
    {
        public SqlInterfaceTabelNameRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<SqlInterfaceTabelNameModel> GetAllSchemas()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SqlInterfaceTabelNameModel>(
                    "SELECT s.schema_id AS Id, s.name AS Name FROM sys.schemas s WHERE EXISTS (SELECT 1 FROM sys.tables t WHERE t.schema_id = s.schema_id) ORDER BY s.name").ToList();
            }
        }

        public List<SqlInterfaceTabelNameModel> GetAllTables(int schemaId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SqlInterfaceTabelNameModel>(
                    "SELECT object_id AS Id, name AS Name FROM sys.tables WHERE schema_id = @schemaId ORDER BY name", new { schemaId }).ToList();
            }
        }

        public List<SqlInterfaceTabelNameModel> GetCoulmnByTabelName(string tabelName)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SqlInterfaceTabelNameModel>(
                    "SELECT ORDINAL_POSITION AS Id, COLUMN_NAME AS Name FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tabelName ORDER BY ORDINAL_POSITION",
                    new { tabelName }).ToList();
            }
        }

        public void AddSqlInterfaceHistory(SqlInterfaceHistoryModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "INSERT INTO SqlInterfaceHistory (Quary, RunDate, RunBy) VALUES (@Quary, @RunDate, @RunBy)", model);
            }
        }
    }
}
