using System;

namespace Models.Common
{
    /// <summary>
    /// A candidate of an open vote as a voter sees it (IsVoted: the voter chose them), or, in the results,
    /// with the count of votes they received.
    /// </summary>
    public class VotingCandidateModel
    {
        public int? VotingCandidateCode { get; set; }

        public int VoteSettingID { get; set; }

        public int EmployeeCandidacyID { get; set; }

        public string EmpCode { get; set; }

        public string CandidateEmployeeName { get; set; }

        public string SectionName { get; set; }

        public int VoterUserCode { get; set; }

        public bool IsVoted { get; set; }

        public DateTime? VoteDate { get; set; }

        public int Year { get; set; }

        public int? Month { get; set; }

        public int VotesCount { get; set; }
    }
}
