namespace Models.ERP.INV
{
    /// <summary>An item card of the inventory, as the workflow web API returns it.</summary>
    public partial class ItemCardModel
    {
    }
}
