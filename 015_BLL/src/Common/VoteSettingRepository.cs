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
    /// The VoteSetting table on SQL Server (the voting periods of the candidacy setups), with Dapper.
    /// </summary>
    public class VoteSettingRepository : BaseRepository, IRepository<VoteSettingModel, int>
    {
        public VoteSettingRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                return "SELECT v.VoteSettingID, v.CandidacySetupCode, " + (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") +
                    " AS CandidacySetupName, c.CandidacyTypeCode, v.Year, v.Month, v.VoteStartDate, v.VoteEndDate " +
                    "FROM VoteSetting v LEFT JOIN CandidacySetup c ON c.CandidacySetupCode = v.CandidacySetupCode " +
                    "LEFT JOIN CandidacyType t ON t.CandidacyTypeCode = c.CandidacyTypeCode ";
            }
        }

        public List<VoteSettingModel> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// The vote settings, of one candidacy setup when its code is given.
        /// </summary>
        public List<VoteSettingModel> GetAll(int? candidacySetupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VoteSettingModel>(
                    Select + "WHERE (@candidacySetupCode IS NULL OR v.CandidacySetupCode = @candidacySetupCode) ORDER BY v.Year DESC, v.Month DESC",
                    new { candidacySetupCode }).ToList();
            }
        }

        public VoteSettingModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<VoteSettingModel>(Select + "WHERE v.VoteSettingID = @id", new { id });
            }
        }

        /// <summary>
        /// True when another vote setting already stands for the same candidacy setup.
        /// </summary>
        public bool CheckDuplicateVoteSettingRequest(VoteSettingModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM VoteSetting WHERE CandidacySetupCode = @CandidacySetupCode AND VoteSettingID <> ISNULL(@VoteSettingID, 0)",
                    model) > 0;
            }
        }

        /// <summary>
        /// True when another vote setting already covers the model's year and month.
        /// </summary>
        private bool MonthHasVoteSetting(SqlConnection connection, VoteSettingModel model)
        {
            return connection.ExecuteScalar<int>(
                "SELECT COUNT(1) FROM VoteSetting WHERE Year = @Year AND ISNULL(Month, 0) = ISNULL(@Month, 0) AND VoteSettingID <> ISNULL(@VoteSettingID, 0)",
                model) > 0;
        }

        /// <summary>
        /// Adds the setting and returns its id; OperationResult is -1 when the month already has a vote setting.
        /// </summary>
        public int Add(VoteSettingModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (MonthHasVoteSetting(connection, model))
                {
                    OperationResult = -1;
                    return 0;
                }

                int id = connection.ExecuteScalar<int>(
                    "INSERT INTO VoteSetting (CandidacySetupCode, Year, Month, VoteStartDate, VoteEndDate) " +
                    "VALUES (@CandidacySetupCode, @Year, @Month, @VoteStartDate, @VoteEndDate); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = id > 0 ? 1 : 0;
                return id;
            }
        }

        /// <summary>
        /// Updates the setting; OperationResult is -1 when another setting already covers its month.
        /// </summary>
        public void Edit(VoteSettingModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (MonthHasVoteSetting(connection, model))
                {
                    OperationResult = -1;
                    return;
                }

                OperationResult = connection.Execute(
                    "UPDATE VoteSetting SET CandidacySetupCode = @CandidacySetupCode, Year = @Year, Month = @Month, " +
                    "VoteStartDate = @VoteStartDate, VoteEndDate = @VoteEndDate WHERE VoteSettingID = @VoteSettingID", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM VoteSetting WHERE VoteSettingID = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
