using System.Collections.Generic;

namespace Models.ERP.INV
{
    public partial class ItemCardModel
    {
        /// <summary>The units the item is kept in, each with its factor to the default unit.</summary>
        public List<ItemCardUnitModel> ItemCardUnit { get; set; } = new List<ItemCardUnitModel>();
    }

    public partial class ItemCardUnitModel
    {
        public int? ItemUnitCode { get; set; }
        /// <summary>How many default units one of this unit makes.</summary>
        public double Factor { get; set; }
        public bool IsDefault { get; set; }
        public ItemUnitModel ItemUnit { get; set; }
    }
}

namespace Models.WorkFlow
{
    public partial class PurchasesRequestDetailsModel
    {
        public decimal Quantity { get; set; }
    }
}
