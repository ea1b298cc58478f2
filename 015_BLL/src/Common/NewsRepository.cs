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
    /// The News table on SQL Server, read and written with Dapper.
    /// </summary>
    public class NewsRepository : BaseRepository, IRepository<NewsModel, int>
    {
        private const string Columns = "NewsCode, Title, Arabic_Title, Details, Arabic_Details, NewsDate, IsActive, CreatedBy, CreationDate, CreationDateHijri, ModifiedBy, ModificationDate, ModificationDateHijri";

        public NewsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<NewsModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NewsModel>("SELECT " + Columns + " FROM News ORDER BY NewsCode DESC").ToList();
            }
        }

        public NewsModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<NewsModel>("SELECT " + Columns + " FROM News WHERE NewsCode = @id", new { id });
            }
        }

        public int Add(NewsModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO News (Title, Arabic_Title, Details, Arabic_Details, NewsDate, IsActive, CreatedBy, CreationDate, CreationDateHijri) " +
                    "VALUES (@Title, @Arabic_Title, @Details, @Arabic_Details, @NewsDate, @IsActive, @CreatedBy, @CreationDate, @CreationDateHijri); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(NewsModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE News SET Title = @Title, Arabic_Title = @Arabic_Title, Details = @Details, Arabic_Details = @Arabic_Details, " +
                    "NewsDate = @NewsDate, IsActive = @IsActive, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, " +
                    "ModificationDateHijri = @ModificationDateHijri WHERE NewsCode = @NewsCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM News WHERE NewsCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
