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
    /// The Parameter table on SQL Server (the filters that report settings offer), with Dapper.
    /// </summary>
    public class ReportSettingFilterRepository : BaseRepository, IRepository<ParameterModel, int>
    {
        private const string Select = "SELECT ParameterCode, Name, Arabic_Name, ParameterName, LookupTableName, CategoryType FROM Parameter ";

        public ReportSettingFilterRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<ParameterModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ParameterModel>(Select + "ORDER BY ParameterCode").ToList();
            }
        }

        public ParameterModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ParameterModel>(Select + "WHERE ParameterCode = @id", new { id });
            }
        }

        public int Add(ParameterModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO Parameter (Name, Arabic_Name, ParameterName, LookupTableName, CategoryType) " +
                    "VALUES (@Name, @Arabic_Name, @ParameterName, @LookupTableName, @CategoryType); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(ParameterModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE Parameter SET Name = @Name, Arabic_Name = @Arabic_Name, ParameterName = @ParameterName, " +
                    "LookupTableName = @LookupTableName, CategoryType = @CategoryType WHERE ParameterCode = @ParameterCode", model);
            }
        }

        /// <summary>
        /// Deletes the filter; OperationResult is -1, and nothing is deleted, when a report uses it.
        /// </summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM ReportParameter WHERE ParameterCode = @id", new { id }) > 0)
                {
                    OperationResult = -1;
                    return;
                }

                OperationResult = connection.Execute("DELETE FROM Parameter WHERE ParameterCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
