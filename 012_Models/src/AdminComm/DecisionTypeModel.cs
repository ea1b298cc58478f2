using System.ComponentModel.DataAnnotations;

namespace Models.AdminComm
{
    /// <summary>A type of the administrative decisions (table AC_DecisionType) with its serial prefix.</summary>
    public class DecisionTypeModel
    {
        public int? DecisionTypeCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public string DecisionTypeSerial { get; set; }

        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
