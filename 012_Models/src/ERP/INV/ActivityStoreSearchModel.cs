namespace Models.ERP.INV
{
    /// <summary>The stores' activity in a date range: the count of store transactions of one transaction type (inventory dashboard chart).</summary>
    public partial class ActivityStoreSearchModel
    {
        public int TransactionTypeCode { get; set; }

        public string TransactionTypeName { get; set; }

        public int TransactionsCount { get; set; }
    }
}
