/*
 * Names purchase-quotation, purchase-order, order-signature and store-transaction-status
 * privileges, each fixed to an explicit numeric code.
 */
using System.Web;

namespace Models.Base
{
    public enum PurchasePrivileges
    {
        /// <summary>
        /// Because every member sets its own value, reordering or inserting members keeps existing
        /// codes; for example, (int)PurchasesOrderAdd is 22010.
        /// </summary>
        PurchaseQuotationView = 22001,
        PurchaseQuotationAdd = 22002,
        PurchaseQuotationEdit = 22003,
        PurchaseQuotationDelete = 22004,
        PurchaseQuotationSave = 22005,
        PurchasesOrderView = 22009,
        PurchasesOrderAdd = 22010,
        PurchasesOrderEdit = 22011,
        PurchasesOrderDelete = 22012,
        PurchasesOrderSave = 22013,
        PurchasesOrderDirectAdd = 22023,
        PurchasesOrderDirectEdit = 22024,
        PurchasesOrderDirectSave = 22025,
        /// <summary>
        /// These four use 14187 to 14190, outside the 22001 to 22025 range of the neighbouring
        /// members.
        /// </summary>
        StoreTransactionStatusView = 14187,
        StoreTransactionStatusAction = 14188,
        StoreTransactionStatusSave = 14189,
        StoreTransactionStatusReOpen = 14190,
        PurchaseOrderSignatureView = 22017,
        PurchaseOrderSignatureStatusAction = 22018,
        PurchaseOrderSignatureSave = 22019,
        PurchaseOrderSignatureReOpen = 22020,
        ComparePurchaseQuotationView = 22022,
        // Signing a purchase quotation (its Save takes add, edit or this).
        PurchaseQuotationSignature = 42028,
    }
}
