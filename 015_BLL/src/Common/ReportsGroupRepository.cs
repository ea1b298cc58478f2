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
    /// The ReportsGroup table on SQL Server, read and written with Dapper. DisplayName is the name in the
    /// repository's language.
    /// </summary>
    public class ReportsGroupRepository : BaseRepository, IRepository<ReportsGroupModel, int>
    {
        public ReportsGroupRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                return "SELECT ReportGroupCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName FROM ReportsGroup ";
            }
        }

        public List<ReportsGroupModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportsGroupModel>(Select + "ORDER BY ReportGroupCode").ToList();
            }
        }

        /// <summary>
        /// The groups for a drop-down list, ordered by their name in the repository's language.
        /// </summary>
        public List<ReportsGroupModel> GetReportsGroup()
        {
            return GetAll().OrderBy(p => p.DisplayName).ToList();
        }

        public ReportsGroupModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ReportsGroupModel>(Select + "WHERE ReportGroupCode = @id", new { id });
            }
        }

        public int Add(ReportsGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO ReportsGroup (Name, Arabic_Name) VALUES (@Name, @Arabic_Name); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(ReportsGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE ReportsGroup SET Name = @Name, Arabic_Name = @Arabic_Name WHERE ReportGroupCode = @ReportGroupCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM ReportsGroup WHERE ReportGroupCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
