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
    /// The QualityStandard table on SQL Server, read and written with Dapper.
    /// </summary>
    public class QualityStandardRepository : BaseRepository, IRepository<QualityStandardModel, int>
    {
        private const string Columns = "QualityStandardCode, Name, Arabic_Name, Description";

        public QualityStandardRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<QualityStandardModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<QualityStandardModel>("SELECT " + Columns + " FROM QualityStandard ORDER BY QualityStandardCode").ToList();
            }
        }

        public QualityStandardModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<QualityStandardModel>("SELECT " + Columns + " FROM QualityStandard WHERE QualityStandardCode = @id", new { id });
            }
        }

        public int Add(QualityStandardModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO QualityStandard (Name, Arabic_Name, Description) VALUES (@Name, @Arabic_Name, @Description); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(QualityStandardModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE QualityStandard SET Name = @Name, Arabic_Name = @Arabic_Name, Description = @Description WHERE QualityStandardCode = @QualityStandardCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM QualityStandard WHERE QualityStandardCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
