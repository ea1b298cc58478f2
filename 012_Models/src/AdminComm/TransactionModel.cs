namespace Models.AdminComm
{
    /// <summary>An administrative communications transaction (incoming or outgoing).</summary>
    public partial class TransactionModel
    {
        public int? TransactionCode { get; set; }
        public string TransactionNo { get; set; }
        public string Subject { get; set; }
        public int AuthorityCode { get; set; }
        public int TransactionStatusCode { get; set; }
    }
}
