using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.ERP.INV
{
    /// <summary>A stocktaking of a store on a date, with the counted items (the inventory's stocktaking screen).</summary>
    public partial class StocktakingMasterModel
    {
        public int? StoreCode { get; set; }
        public DateTime? StocktakingDate { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
        public List<StocktakingDetailModel> StocktakingDetails { get; set; } = new List<StocktakingDetailModel>();
    }

    /// <summary>An item counted in a stocktaking: the quantity the books show and the quantity found.</summary>
    public partial class StocktakingDetailModel
    {
        public int? StocktakingDetailCode { get; set; }
        public int? ItemCardCode { get; set; }
        public int? ItemUnitCode { get; set; }
        public decimal? BookQuantity { get; set; }
        public decimal? ActualQuantity { get; set; }
    }
}
