namespace Models.ERP.INV
{
    /// <summary>The search for store transactions sent to the workflow web API.</summary>
    public partial class SearchStoreTransactionModel
    {
    }
}
