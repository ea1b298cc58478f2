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
    /// <summary>
    /// The votes of the users for the candidates (tables VotingCandidate, EmployeeCandidacy, VoteSetting) on SQL
    /// Server, with Dapper.
    /// </summary>
    public class VotingCandidateRepository : BaseRepository
    {
        public VotingCandidateRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string EmployeeName
        {
            get { return LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name"; }
        }

        /// <summary>
        /// True when a vote is open today.
        /// </summary>
        public bool CheckVotingSetting()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM VoteSetting WHERE CAST(GETDATE() AS date) BETWEEN CAST(VoteStartDate AS date) AND CAST(VoteEndDate AS date)") > 0;
            }
        }

        /// <summary>
        /// The candidates of the votes open today for the searched year, month and type, each marked when the
        /// searching user voted for them.
        /// </summary>
        public List<VotingCandidateModel> GetVotingCandidateDetails(IdealEmployeeSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VotingCandidateModel>(
                    "SELECT v.VoteSettingID, ec.EmployeeCandidacyID, ec.EmpCode, " + EmployeeName + " AS CandidateEmployeeName, ec.SectionName, v.Year, v.Month, " +
                    "@SrchUserId AS VoterUserCode, CAST(CASE WHEN vc.VotingCandidateCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsVoted, vc.VotingCandidateCode, vc.VoteDate " +
                    "FROM VoteSetting v JOIN CandidacySetup cs ON cs.CandidacySetupCode = v.CandidacySetupCode " +
                    "JOIN EmployeeCandidacy ec ON ec.CandidacySetupCode = v.CandidacySetupCode JOIN Employee e ON e.EmployeeCode = ec.EmpCode " +
                    "LEFT JOIN VotingCandidate vc ON vc.VoteSettingID = v.VoteSettingID AND vc.EmployeeCandidacyID = ec.EmployeeCandidacyID AND vc.VoterUserCode = @SrchUserId " +
                    "WHERE CAST(GETDATE() AS date) BETWEEN CAST(v.VoteStartDate AS date) AND CAST(v.VoteEndDate AS date) " +
                    "AND (@SrchYear IS NULL OR v.Year = @SrchYear) AND (@SrchMonth IS NULL OR v.Month = @SrchMonth) " +
                    "AND (@SrchCandidacyTypeCode IS NULL OR cs.CandidacyTypeCode = @SrchCandidacyTypeCode)",
                    search).ToList();
            }
        }

        /// <summary>
        /// The candidates of the searched year, month and type with the count of votes each received, most votes first.
        /// </summary>
        public List<VotingCandidateModel> GetVotingResultDetails(IdealEmployeeSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VotingCandidateModel>(
                    "SELECT v.VoteSettingID, ec.EmployeeCandidacyID, ec.EmpCode, " + EmployeeName + " AS CandidateEmployeeName, ec.SectionName, v.Year, v.Month, COUNT(1) AS VotesCount " +
                    "FROM VotingCandidate vc JOIN VoteSetting v ON v.VoteSettingID = vc.VoteSettingID " +
                    "JOIN CandidacySetup cs ON cs.CandidacySetupCode = v.CandidacySetupCode " +
                    "JOIN EmployeeCandidacy ec ON ec.EmployeeCandidacyID = vc.EmployeeCandidacyID JOIN Employee e ON e.EmployeeCode = ec.EmpCode " +
                    "WHERE (@SrchYear IS NULL OR v.Year = @SrchYear) AND (@SrchMonth IS NULL OR v.Month = @SrchMonth) " +
                    "AND (@SrchCandidacyTypeCode IS NULL OR cs.CandidacyTypeCode = @SrchCandidacyTypeCode) " +
                    "GROUP BY v.VoteSettingID, ec.EmployeeCandidacyID, ec.EmpCode, " + EmployeeName + ", ec.SectionName, v.Year, v.Month ORDER BY COUNT(1) DESC",
                    search).ToList();
            }
        }

        /// <summary>
        /// The votes the user gave in the votes open today.
        /// </summary>
        public List<VotingCandidateModel> GetVotingCandidatesByUser(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VotingCandidateModel>(
                    "SELECT vc.VotingCandidateCode, vc.VoteSettingID, vc.EmployeeCandidacyID, vc.VoterUserCode, vc.VoteDate, CAST(1 AS bit) AS IsVoted, v.Year, v.Month " +
                    "FROM VotingCandidate vc JOIN VoteSetting v ON v.VoteSettingID = vc.VoteSettingID " +
                    "WHERE vc.VoterUserCode = @userCode AND CAST(GETDATE() AS date) BETWEEN CAST(v.VoteStartDate AS date) AND CAST(v.VoteEndDate AS date)",
                    new { userCode }).ToList();
            }
        }

        /// <summary>
        /// Replaces the user's votes in the vote settings of the list by the candidates marked IsVoted, in one
        /// transaction. OperationResult is the count of rows written.
        /// </summary>
        public void AddRange(List<VotingCandidateModel> votingCandidates, int userCode)
        {
            votingCandidates = votingCandidates ?? new List<VotingCandidateModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int written = 0;
                    foreach (int voteSettingId in votingCandidates.Select(p => p.VoteSettingID).Distinct())
                    {
                        written += connection.Execute("DELETE FROM VotingCandidate WHERE VoteSettingID = @voteSettingId AND VoterUserCode = @userCode",
                            new { voteSettingId, userCode }, transaction);
                    }

                    foreach (var candidate in votingCandidates.Where(p => p.IsVoted))
                    {
                        written += connection.Execute(
                            "INSERT INTO VotingCandidate (VoteSettingID, EmployeeCandidacyID, VoterUserCode, VoteDate) VALUES (@VoteSettingID, @EmployeeCandidacyID, @userCode, @date)",
                            new { candidate.VoteSettingID, candidate.EmployeeCandidacyID, userCode, date = DateTime.Now }, transaction);
                    }

                    transaction.Commit();
                    OperationResult = written;
                }
            }
        }
    }
}
