using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// One round of a candidacy type: a year (AnnualMonthly 2) or a run of months of a year
    /// (AnnualMonthly 1), from FromDate to ToDate.
    /// </summary>
    public class CandidacySetupModel
    {
        public int? CandidacySetupCode { get; set; }

        [Required]
        public int CandidacyTypeCode { get; set; }

        public string CandidacyTypeName { get; set; }

        [Required]
        public int AnnualMonthly { get; set; }

        [Required]
        public int Year { get; set; }

        public int? FromMonth { get; set; }

        public int? ToMonth { get; set; }

        [Required]
        public DateTime FromDate { get; set; }

        [Required]
        public DateTime ToDate { get; set; }

        public string DisplayName { get; set; }
    }
}
