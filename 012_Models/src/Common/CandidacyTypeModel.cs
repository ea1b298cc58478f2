using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A kind of candidacy (e.g. the employee of the month) with its Arabic and English name and the
    /// most candidates one section may put forward in one setup.
    /// </summary>
    public class CandidacyTypeModel
    {
        public int? CandidacyTypeCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public string DisplayName { get; set; }

        public int MaxCandidatesCount { get; set; }

        public int? CandidatesTypeCode { get; set; }
    }
}
