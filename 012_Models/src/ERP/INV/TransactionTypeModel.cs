namespace Models.ERP.INV
{
    /// <summary>A kind of store transaction, as the workflow web API returns it.</summary>
    public partial class TransactionTypeModel
    {
    }
}
