namespace Models.AdminComm
{
    /// <summary>A status of a transaction (table AC_TransactionStatus), for the drop-down lists.</summary>
    public partial class TransactionStatusModel
    {
        public int? TransactionStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
