using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>The company's regulations (table CompanyRegulation) with Dapper; two regulations may not share a file (OperationResult -1).</summary>
    public class CompanyRegulationRepository : BaseRepository, IDisposable
    {
        public CompanyRegulationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select => "SELECT CompanyRegulationCode, Name, Arabic_Name, FilePath, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
            " AS DisplayName, CreatedBy, CreationDate FROM CompanyRegulation ";

        public List<CompanyRegulationModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CompanyRegulationModel>(Select + "ORDER BY CompanyRegulationCode DESC").ToList();
            }
        }

        public CompanyRegulationModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<CompanyRegulationModel>(Select + "WHERE CompanyRegulationCode = @id", new { id });
            }
        }

        private static bool FileTaken(SqlConnection connection, CompanyRegulationModel model) =>
            connection.ExecuteScalar<int>("SELECT COUNT(1) FROM CompanyRegulation WHERE FilePath = @FilePath AND (@CompanyRegulationCode IS NULL OR CompanyRegulationCode <> @CompanyRegulationCode)", model) > 0;

        public int Add(CompanyRegulationModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (FileTaken(connection, model))
                {
                    OperationResult = -1;
                    return 0;
                }
                int code = connection.ExecuteScalar<int>("INSERT INTO CompanyRegulation (Name, Arabic_Name, FilePath, CreatedBy, CreationDate) " +
                    "VALUES (@Name, @Arabic_Name, @FilePath, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(CompanyRegulationModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (FileTaken(connection, model))
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute("UPDATE CompanyRegulation SET Name = @Name, Arabic_Name = @Arabic_Name, FilePath = @FilePath WHERE CompanyRegulationCode = @CompanyRegulationCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM CompanyRegulation WHERE CompanyRegulationCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
