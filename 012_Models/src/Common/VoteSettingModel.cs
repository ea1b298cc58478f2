using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// The voting period set for a candidacy setup: the month and year voted on and the days the vote is open.
    /// </summary>
    public class VoteSettingModel
    {
        public int? VoteSettingID { get; set; }

        [Required]
        public int? CandidacySetupCode { get; set; }

        public string CandidacySetupName { get; set; }

        public int CandidacyTypeCode { get; set; }

        [Required]
        public int Year { get; set; }

        public int? Month { get; set; }

        [Required]
        public DateTime? VoteStartDate { get; set; }

        [Required]
        public DateTime? VoteEndDate { get; set; }
    }
}
