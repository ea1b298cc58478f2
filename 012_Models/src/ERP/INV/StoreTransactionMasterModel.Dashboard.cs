using System;

namespace Models.ERP.INV
{
    /// <summary>A store transaction as the inventory dashboard lists it.</summary>
    public partial class StoreTransactionMasterModel
    {
        public DateTime? TransactionDate { get; set; }

        public int? TransactionStoreCode { get; set; }

        public string StoreName { get; set; }

        public string TransactionTypeName { get; set; }
    }
}
