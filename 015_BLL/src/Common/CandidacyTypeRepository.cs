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
    /// The CandidacyType table on SQL Server, read and written with Dapper. DisplayName is the name in the
    /// repository's language.
    /// </summary>
    public class CandidacyTypeRepository : BaseRepository, IRepository<CandidacyTypeModel, int>
    {
        public CandidacyTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn
        {
            get { return LanguageId == Languages.Arabic ? "Arabic_Name" : "Name"; }
        }

        private string Select
        {
            get
            {
                return "SELECT CandidacyTypeCode, Name, Arabic_Name, " + NameColumn + " AS DisplayName, MaxCandidatesCount, CandidatesTypeCode FROM CandidacyType ";
            }
        }

        public List<CandidacyTypeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CandidacyTypeModel>(Select + "ORDER BY CandidacyTypeCode").ToList();
            }
        }

        /// <summary>
        /// The candidacy types for a drop-down list, ordered by their name in the repository's language.
        /// </summary>
        public List<CandidacyTypeModel> GetCandidacyType()
        {
            return GetAll().OrderBy(p => p.DisplayName).ToList();
        }

        /// <summary>
        /// The penalty categories that bar an employee from this candidacy type.
        /// </summary>
        public List<CandidacyTypePenaltyModel> GetCandidacyTypePenalty(int? candidacyTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CandidacyTypePenaltyModel>(
                    "SELECT p.CandidacyTypeCode, p.PenaltyCategoryCode, c." + NameColumn + " AS PenaltyCategoryName " +
                    "FROM CandidacyTypePenalty p INNER JOIN PenaltyCategory c ON c.PenaltyCategoryCode = p.PenaltyCategoryCode " +
                    "WHERE p.CandidacyTypeCode = @candidacyTypeCode", new { candidacyTypeCode }).ToList();
            }
        }

        /// <summary>
        /// Who may be put forward (the CandidatesType lookup), named in the repository's language.
        /// </summary>
        public List<CandidatesTypeModel> GetCandidatesTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CandidatesTypeModel>(
                    "SELECT CandidatesTypeCode, " + NameColumn + " AS Name FROM CandidatesType ORDER BY CandidatesTypeCode").ToList();
            }
        }

        public CandidacyTypeModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<CandidacyTypeModel>(Select + "WHERE CandidacyTypeCode = @id", new { id });
            }
        }

        public int Add(CandidacyTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO CandidacyType (Name, Arabic_Name, MaxCandidatesCount, CandidatesTypeCode) VALUES (@Name, @Arabic_Name, @MaxCandidatesCount, @CandidatesTypeCode); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                model.CandidacyTypeCode = code;
                return code;
            }
        }

        public void Edit(CandidacyTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE CandidacyType SET Name = @Name, Arabic_Name = @Arabic_Name, MaxCandidatesCount = @MaxCandidatesCount, " +
                    "CandidatesTypeCode = @CandidatesTypeCode WHERE CandidacyTypeCode = @CandidacyTypeCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM CandidacyType WHERE CandidacyTypeCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
