using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.ERP.INV
{
    // The members the inventory screens read and set on the inventory API's records.
    public partial class ItemGroupModel
    {
        public int? ParentId { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }

    public partial class ItemTypeModel
    {
        public int? ParentId { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }

    public partial class ItemCardModel
    {
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        /// <summary>The nature of the item (1 and 4 are the raw and semi-finished materials a bill of material uses).</summary>
        public int? NatureItemCode { get; set; }
        public string ItemCardSerial { get; set; }
    }

    public partial class StoreModel
    {
        public string StoreSerial { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        public int? ParentId { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }

    public partial class TransactionTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? IndicatorType { get; set; }
        public int? ShownPrice { get; set; }
    }

    public partial class StoreUserPrivilegeModel
    {
        public int SecurityUserCode { get; set; }
        public int StoreCode { get; set; }
    }

    public partial class RecipeModel
    {
        public int? RecipeCode { get; set; }
    }

    public partial class BillMaterialModel
    {
        public int SerialNo { get; set; }
        public DateTime? Date { get; set; }
        public bool IsActive { get; set; }
        public int RecipeCode { get; set; }
        public int? ItemCardCode { get; set; }
        public List<BillMaterialItemContentModel> BillMaterialItemContent { get; set; } = new List<BillMaterialItemContentModel>();
    }

    /// <summary>An item of the content of a bill of material.</summary>
    public partial class BillMaterialItemContentModel
    {
        public int BillMaterialCode { get; set; }
        public int ItemCardCode { get; set; }
        public decimal? Quantity { get; set; }
        public int? ItemUnitCode { get; set; }
    }
}

namespace Models.ERP.INV
{
    // The members the store transaction signature screen reads and sets.
    public partial class StoreTransactionMasterModel
    {
        public int? TransactionTypeCode { get; set; }
        public int? TransactionToStoreCode { get; set; }
        public int IndicatorType { get; set; }
        public List<StoreTransactionDetailModel> StoreTransactionDetails { get; set; } = new List<StoreTransactionDetailModel>();
    }

    public partial class StoreTransactionDetailModel
    {
        public int? StoreTransactionDetailCode { get; set; }
        public int? StoreCode { get; set; }
        /// <summary>-1 for the line that takes the item out of a store, 1 for the line that puts it in.</summary>
        public int Indicator { get; set; }
    }

    public partial class StoreTransactionSignatureModel
    {
        public DateTime? TransactionStatusDate { get; set; }
        public int? TransactionStatusBy { get; set; }
    }

    public partial class SearchStoreTransactionModel
    {
        public SSTArchitectureBase.Paging.PagingRequest PagingRequest { get; set; }
    }
}

namespace Models.ERP.INV
{
    /// <summary>The item card report's search: ranges of dates, stores, suppliers, items, transaction types and item groups.</summary>
    public partial class SerchItemCardReportModel
    {
        public int? SrchReportCode { get; set; }
        public DateTime? FromTransactionDate { get; set; }
        public DateTime? ToTransactionDate { get; set; }
        public int? FromTransactionStoreCode { get; set; }
        public int? ToTransactionStoreCode { get; set; }
        public int? FromSupplierCode { get; set; }
        public int? ToSupplierCode { get; set; }
        public int? FromItemCode { get; set; }
        public int? ToItemCode { get; set; }
        public int? FromTransactionTypeCode { get; set; }
        public int? ToTransactionTypeCode { get; set; }
        public int? FromItemGroupCode { get; set; }
        public int? ToItemGroupCode { get; set; }
    }
}

namespace Models.ERP.Common
{
    public partial class SupplierGroupModel
    {
        /// <summary>1 for a group of suppliers, 2 for a group of customers.</summary>
        public int RowType { get; set; }
    }
}
