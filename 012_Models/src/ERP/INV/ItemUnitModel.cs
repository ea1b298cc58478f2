namespace Models.ERP.INV
{
    /// <summary>A unit an item is counted in, as the workflow web API returns it.</summary>
    public partial class ItemUnitModel
    {
    }
}
