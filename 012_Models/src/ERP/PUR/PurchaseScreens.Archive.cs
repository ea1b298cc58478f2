using System;
using System.Collections.Generic;
using Models.Base;
using Models.ERP.INV;

namespace Models.ERP.PUR
{
    /// <summary>A purchase order as the purchases API sends and takes it: from a consolidated purchases request, or direct.</summary>
    public partial class PurchasesOrderModel
    {
        public DateTime? PurchasesOrderDate { get; set; }
        public DateTime? ShipmentDate { get; set; }
        /// <summary>The consolidated purchases request (a workflow master request) the order is made from.</summary>
        public int? ConslidatedPurchasesRequestCode { get; set; }
        /// <summary>The request the order was made from when the form opened (an edit that changes it frees the old one).</summary>
        public int constConslidatedPurchasesRequestCode { get; set; }
        /// <summary>Shown in the list: the number of the consolidated request.</summary>
        public int MasterRequestNo { get; set; }
        public bool IsConslidatedPurchasesRequest { get; set; }
        public List<PurchasesOrderDetailModel> PurchasesOrderDetails { get; set; } = new List<PurchasesOrderDetailModel>();
    }

    /// <summary>An item line of a purchase order.</summary>
    public partial class PurchasesOrderDetailModel
    {
        public int? PurchasesOrderDetailCode { get; set; }
        public int? PurchasesOrderCode { get; set; }
        public int ItemCardCode { get; set; }
        public int? ItemUnitCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public string ItemCardName { get; set; }
        public string ItemUnitName { get; set; }
        public ItemCardModel ItemCard { get; set; }
        public ItemUnitModel ItemUnit { get; set; }
    }

    /// <summary>A supplier's quotation for a consolidated purchases request.</summary>
    public partial class PurchasesQuotationModel
    {
        public DateTime? PurchasesQuotationDate { get; set; }
        public DateTime? ShipmentDate { get; set; }
        public int? ConslidatedPurchasesRequestCode { get; set; }
        public List<PurchasesQuotationDetailModel> PurchasesQuotationDetails { get; set; } = new List<PurchasesQuotationDetailModel>();
    }

    /// <summary>An item line of a purchase quotation.</summary>
    public partial class PurchasesQuotationDetailModel
    {
        public int? PurchasesQuotationDetailCode { get; set; }
        public int PurchasesQuotationCode { get; set; }
        public int ItemCardCode { get; set; }
        public int? ItemUnitCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public string ItemName { get; set; }
        public string UnitName { get; set; }
        public ItemCardModel ItemCard { get; set; }
        public ItemUnitModel ItemUnit { get; set; }
    }

    /// <summary>The purchase orders' list search (paged).</summary>
    public partial class SearchPurchasesOrderModel : QuickSearchModel
    {
    }

    /// <summary>The purchase quotations' list search (paged).</summary>
    public partial class SearchPurchasesQuotationModel : QuickSearchModel
    {
    }
}

namespace Models.ERP.INV
{
    public partial class ItemCardModel
    {
        /// <summary>The name of the item's default unit, for the direct purchase order's item list.</summary>
        public string ItemUnitName { get; set; }
    }
}
