using System;

namespace Models.ERP.INV
{
    /// <summary>The members the workflow store request screen reads and sets on a store transaction issued for a request.</summary>
    public partial class StoreTransactionMasterModel
    {
        public int? MasterRequestCode { get; set; }
        public int MasterRequestSignatureCode { get; set; }
        public int StoreTransactionMasterSerial { get; set; }
    }

    public partial class StoreTransactionDetailModel
    {
        public int ItemCode { get; set; }
        public int? UnitCode { get; set; }
        public double Quantity { get; set; }
        public string Unit { get; set; }
        public decimal? UnitPrice { get; set; }
        public string NoteAr { get; set; }
        public string NoteEn { get; set; }
        public DateTime? ExpireDate { get; set; }
        public string StrExpireDate { get; set; }
        public int? StoreTransactionMasterCode { get; set; }
        /// <summary>The line's form fields (notes, expiry date) as the screen posts them.</summary>
        public StoreTransactionDetailModel StoreTransactionDetail { get; set; }
    }

    public partial class TransactionTypeModel
    {
        public string Color { get; set; }
    }

    public partial class TransactionTypeUserPrivilegeModel
    {
        public bool CanEdit { get; set; }
        public bool ViewPrice { get; set; }
    }

    public partial class ItemCardModel
    {
        public bool HaveExpireDate { get; set; }
    }

    /// <summary>Store transaction types the workflow issues (the code writes no number).</summary>
    public enum TransactionsTypes
    {
        StoreRequestOutput = 49001
    }

    /// <summary>Indicator type of a transaction type: 3 moves items from one store to another (the store screens treat 3 and 4 as transfers).</summary>
    public enum StoreTransactionIndicatorType : byte
    {
        TransferToAnotherStore = 3
    }
}
