namespace Models.ERP.INV
{
    /// <summary>A store (warehouse) of the inventory, as the workflow web API returns it.</summary>
    public partial class StoreModel
    {
    }
}
