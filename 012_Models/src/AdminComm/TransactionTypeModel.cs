using System.ComponentModel.DataAnnotations;

namespace Models.AdminComm
{
    /// <summary>A type of the transactions (table AC_TransactionType).</summary>
    public class TransactionTypeModel
    {
        public int? TransactionTypeCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
