namespace Models.ERP.INV
{
    /// <summary>A store transaction issued for a store request, as the request's receipt screen lists it.</summary>
    public partial class StoreTransactionMasterModel
    {
        public int TransactionStatus { get; set; }
        public string TransactionStatusComment { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>The store request's search for its store transactions: by state and by request.</summary>
    public partial class SearchStoreTransactionModel
    {
        public bool SrchPending { get; set; }
        public bool SrchAccepted { get; set; }
        public bool SrchRefused { get; set; }
        public int? MasterRequestCode { get; set; }
    }
}
