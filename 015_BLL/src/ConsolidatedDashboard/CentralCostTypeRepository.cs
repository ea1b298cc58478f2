using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.ConsolidatedDashboard;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>The central cost types (table CentralCostType), with Dapper. DisplayName is the name in the repository's language.</summary>
    public partial class CentralCostTypeRepository : BaseRepository, IDisposable
    {
        public CentralCostTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT CostTypeCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName FROM CentralCostType ";

        public List<CentralCostTypeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CentralCostTypeModel>(Select + "ORDER BY CostTypeCode").ToList();
            }
        }

        public CentralCostTypeModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<CentralCostTypeModel>(Select + "WHERE CostTypeCode = @id", new { id });
            }
        }

        public int Add(CentralCostTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO CentralCostType (Name, Arabic_Name) VALUES (@Name, @Arabic_Name); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(CentralCostTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE CentralCostType SET Name = @Name, Arabic_Name = @Arabic_Name WHERE CostTypeCode = @CostTypeCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM CentralCostType WHERE CostTypeCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
