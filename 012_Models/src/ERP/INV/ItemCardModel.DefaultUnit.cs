namespace Models.ERP.INV
{
    public partial class ItemCardModel
    {
        /// <summary>The card's default unit, filled for the item lists of the request screens.</summary>
        public int? DefaultItemUnitCode { get; set; }
    }
}
