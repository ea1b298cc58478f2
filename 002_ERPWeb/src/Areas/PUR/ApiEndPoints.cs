/*
 * Holds the relative API paths the purchasing area calls, as read-only static properties grouped
 * by feature. Each group has a bare resource path plus "Resource/Action" paths for specific calls.
 * Some entries point at a different resource than the group they sit in.
 */
namespace ERPWeb.Areas.PUR
{
    public static class ApiEndPoints
    {
        #region PurchaseQuotationType

        /// <summary>
        /// Each property is an expression-bodied getter that returns a literal, so its value never
        /// changes.
        /// </summary>
        public static string PurchasesQuotation => "PurchasesQuotation";
        public static string GetPurchasesQuotation_Read => "PurchasesQuotation/GetPurchasesQuotation_Read";
        public static string GetPurchasesQuotationDetails => "PurchasesQuotation/GetPurchasesQuotationDetails";
        #endregion

        #region PurchasesOrder

        public static string PurchasesOrder => "PurchasesOrder";
        public static string GetPurchasesOrderDetails => "PurchasesOrder/GetPurchasesOrderDetails";
        public static string GetPurchasesOrderSearch => "PurchasesOrder/GetPurchasesOrderSearch";
        /// <summary>
        /// Filed with the purchases order paths, but it targets the ConslidatedPurchasesRequest
        /// resource.
        /// </summary>
        public static string UpdateHasPurchasesOrder => "ConslidatedPurchasesRequest/UpdateHasPurchasesOrder";
        public static string SavePurchasesOrderSignature => "PurchasesOrder/SavePurchasesOrderSignature";
        #endregion


        #region Compare

        public static string GetByConslidatedCodeForCompare => "PurchasesQuotation/GetByConslidatedCodeForCompare";
        /// <summary>
        /// Served by the CommonList resource, not by PurchasesQuotation.
        /// </summary>
        public static string GetPurchasesQuotationCompareTypes => "CommonList/GetPurchasesQuotationCompareTypes";
        public static string SaveFromCompare => "PurchasesOrder/SaveFromCompare";
        #endregion

        #region Payment Term

        public static string PaymentTerm => "PaymentTerm";
        public static string GetPaymentTermPaged => "PaymentTerm/GetPaymentTermPaged";
        public static string GetPaymentTermList => "PaymentTerm/GetList";

        /// <summary>
        /// Like every path here it has no leading slash and no host, so callers must combine it
        /// with a base address.
        /// </summary>
        public static string PaymentTermCheckIfThereIsOtherDefaultItem =>
            "PaymentTerm/CheckIfThereIsOtherDefaultItem";

        #endregion

        #region Purchases Cost

        public static string PurchasesCost => "PurchasesCost";
        public static string GetPurchasesCostPaged => "PurchasesCost/GetPurchasesCostPaged";
        public static string GetPurchasesCostList => "PurchasesCost/GetList";

        public static string PurchasesCostCheckIfThereIsOtherDefaultItem =>
            "PurchasesCost/CheckIfThereIsOtherDefaultItem";

        #endregion

        #region Purchases Setting

        public static string PurchasesSetting => "PurchasesSetting";

        #endregion
    }
}
