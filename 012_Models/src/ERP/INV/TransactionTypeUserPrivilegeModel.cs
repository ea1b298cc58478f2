namespace Models.ERP.INV
{
    /// <summary>What a user may do with one kind of store transaction, as the workflow web API returns it.</summary>
    public partial class TransactionTypeUserPrivilegeModel
    {
    }
}
