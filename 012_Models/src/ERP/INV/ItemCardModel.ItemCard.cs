using System.Collections.Generic;

namespace Models.ERP.INV
{
    // The members the item card screen (Inventory ItemCardController) reads and sets on the inventory API's records.
    public partial class ItemCardModel
    {
        public bool IsActive { get; set; }
        /// <summary>Whether the item may be issued beyond its balance, and by how much.</summary>
        public bool Overdraft { get; set; }
        public decimal? OverdraftQuantity { get; set; }
        /// <summary>The item's picture, as a data URL (data:image/gif;base64,...).</summary>
        public string ItemImage { get; set; }
        /// <summary>The bar code of each unit of the item; each unit must be one of the item's units.</summary>
        public List<ItemCardUnitBarCodeModel> ItemCardUnitBarCode { get; set; } = new List<ItemCardUnitBarCodeModel>();
        /// <summary>The items that may be issued in place of this one.</summary>
        public List<ItemCardAlternativeModel> ItemCardAlternative { get; set; } = new List<ItemCardAlternativeModel>();
    }

    public partial class ItemCardUnitModel
    {
        public int ItemCardCode { get; set; }
    }

    public partial class ItemCardUnitBarCodeModel
    {
        public int ItemCardCode { get; set; }
        public int? ItemUnitCode { get; set; }
        public string BarCode { get; set; }
    }

    public partial class ItemCardAlternativeModel
    {
        public int ItemCardCode { get; set; }
        public int? AlternativeItemCardCode { get; set; }
    }

    public partial class ItemCardSearch
    {
        public bool? SrchHaveBillMaterial { get; set; }
        public bool? SrchHaveExpireDate { get; set; }
        public int? SrchStoreCode { get; set; }
        public int? SrchNatureItemCode { get; set; }
        public int? SrchItemCategoryCode { get; set; }
        public int? SrchItemGroupCode { get; set; }
        public int? SrchItemTypeCode { get; set; }
    }

    public partial class NatureItemModel
    {
        public int? NatureItemCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The lookups the item card import template lists, one sheet each.</summary>
    public partial class ItemCardGetExcelTemplateDataModel
    {
        public List<NatureItemModel> NatureItems { get; set; } = new List<NatureItemModel>();
        public List<ItemCategoryModel> ItemCategories { get; set; } = new List<ItemCategoryModel>();
        public List<ItemGroupModel> ItemGroups { get; set; } = new List<ItemGroupModel>();
        public List<ItemTypeModel> ItemTypes { get; set; } = new List<ItemTypeModel>();
        public List<ItemUnitModel> ItemUnits { get; set; } = new List<ItemUnitModel>();
    }
}
