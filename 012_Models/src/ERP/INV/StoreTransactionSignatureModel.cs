namespace Models.ERP.INV
{
    /// <summary>A signature on a store transaction, sent to the workflow web API.</summary>
    public partial class StoreTransactionSignatureModel
    {
    }
}
