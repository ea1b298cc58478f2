using System.ComponentModel.DataAnnotations;

namespace Models.AdminComm
{
    /// <summary>A priority degree of the transactions with the time allowed to answer (Duration in DurationType units).</summary>
    public class PriorityDegreeModel
    {
        public int? PriorityDegreeCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public int? Duration { get; set; }

        public int? DurationType { get; set; }

        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
