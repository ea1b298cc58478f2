namespace Models.ERP.INV
{
    /// <summary>A store transaction (its header), sent to and read from the workflow web API.</summary>
    public partial class StoreTransactionMasterModel
    {
        public int? StoreTransactionMasterCode { get; set; }
    }
}
