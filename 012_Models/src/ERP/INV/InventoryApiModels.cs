using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.ERP.INV
{
    /// <summary>The item category, as the inventory API takes and returns it.</summary>
    public partial class ItemCategoryModel
    {
        public int? ItemCategoryCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
    }

    /// <summary>The bill material, as the inventory API takes and returns it.</summary>
    public partial class BillMaterialModel
    {
        public int? BillMaterialCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
    }

    /// <summary>The stocktaking master, as the inventory API takes and returns it.</summary>
    public partial class StocktakingMasterModel
    {
        public int? StocktakingMasterCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
    }

    /// <summary>The item type, as the inventory API takes and returns it.</summary>
    public partial class ItemTypeModel
    {
        public int? ItemTypeCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
    }

    /// <summary>The item group, as the inventory API takes and returns it.</summary>
    public partial class ItemGroupModel
    {
        public int? ItemGroupCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
    }

    /// <summary>The store user privilege, as the inventory API takes and returns it.</summary>
    public partial class StoreUserPrivilegeModel
    {
    }

    /// <summary>The item card search, as the inventory API takes and returns it.</summary>
    public partial class ItemCardSearch : QuickSearchModel
    {
    }

    /// <summary>The store transactions balance by purchases order, as the inventory API takes and returns it.</summary>
    public partial class StoreTransactionsBalanceByPurchasesOrderModel
    {
    }

    /// <summary>The stocktaking detail, as the inventory API takes and returns it.</summary>
    public partial class StocktakingDetailModel
    {
    }

    /// <summary>The search stock taking, as the inventory API takes and returns it.</summary>
    public partial class SearchStockTakingModel : QuickSearchModel
    {
    }

    /// <summary>The recipe, as the inventory API takes and returns it.</summary>
    public partial class RecipeModel
    {
    }

    /// <summary>The nature item, as the inventory API takes and returns it.</summary>
    public partial class NatureItemModel
    {
    }

    /// <summary>The item card unit, as the inventory API takes and returns it.</summary>
    public partial class ItemCardUnitModel
    {
    }

    /// <summary>The item card get excel template data, as the inventory API takes and returns it.</summary>
    public partial class ItemCardGetExcelTemplateDataModel
    {
    }

    /// <summary>The item card excel data errors, as the inventory API takes and returns it.</summary>
    public partial class ItemCardExcelDataErrorsDto
    {
    }

    /// <summary>The inventory search, as the inventory API takes and returns it.</summary>
    public partial class InventorySearchModel : QuickSearchModel
    {
    }

    /// <summary>The accounts chart list, as the inventory API takes and returns it.</summary>
    public partial class AccountsChartListModel
    {
    }

    /// <summary>A line (item, unit, quantity) of a store transaction.</summary>
    public partial class StoreTransactionDetailModel
    {
    }
}
