using System.ComponentModel.DataAnnotations;

namespace Models.AdminComm
{
    /// <summary>A category of the transactions (table AC_TransactionCategory).</summary>
    public class TransactionCategoryModel
    {
        public int? TransactionCategoryCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
