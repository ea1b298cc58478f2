using System.ComponentModel.DataAnnotations;

namespace Models.AdminComm
{
    /// <summary>A kind of action asked of an authority receiving a transaction (table AC_ActionType).</summary>
    public class ActionTypeModel
    {
        public int? ActionTypeCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
