namespace Models.WorkFlow
{
    public partial class PurchasesRequestDetailsModel
    {
        public int? ItemCardCode { get; set; }
        public int? ItemUnitCode { get; set; }
        /// <summary>The item's and the unit's names in the user's language, filled by the signature screen from the inventory API.</summary>
        public string ItemName { get; set; }
        public string UnitName { get; set; }
    }
}
