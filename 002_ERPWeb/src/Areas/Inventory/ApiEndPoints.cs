/*
 * Holds the relative Web API paths that the inventory and purchasing web pages call, each exposed
 * as a read-only static string. A bare name such as "ItemCategory" is a controller path with no
 * action segment. Every other value has the form "Controller/Action". The strings are paths only:
 * nothing here adds a host or query string. A changed value is not checked at compile time against
 * any server action.
 */
using System.Web;

namespace ERPWeb.Areas.Inventory
{
    /// <summary>
    /// Each member is a getter returning a literal, so no value can be reassigned at run time and
    /// every call yields the same text.
    /// </summary>
    public static class ApiEndPoints
    {
        #region ItemCategory
        /// <summary>
        /// A bare controller name is the form used for a resource's base route; the _Read entry
        /// below adds the grid-read action under the same controller.
        /// </summary>
        public static string ItemCategory { get { return "ItemCategory"; } }
        public static string GetItemCategory_Read { get { return "ItemCategory/GetItemCategory_Read"; } }
        #endregion

        #region SuppliersGroup
        public static string SupplierGroup { get { return "SupplierGroup"; } }
        public static string GetSupplierGroup_Read { get { return "SupplierGroup/GetSupplierGroup_Read"; } }
        /// <summary>
        /// Same controller as SupplierGroup; the two paths differ only by their action segment.
        /// </summary>
        public static string GetSupplierGroupByRowType { get { return "SupplierGroup/GetSupplierGroupByRowType"; } }
        #endregion

        #region ItemUnit
        public static string ItemUnit { get { return "ItemUnit"; } }
        public static string ItemUnit_Read { get { return "ItemUnit/GetItemUnit_Read"; } }
        /// <summary>
        /// ItemUnit and ItemCard both expose an action named ImportFromFile, and so do their
        /// DownloadTemplateFile-style actions. The property names carry the entity so the paths
        /// stay distinct in this class.
        /// </summary>
        public static string ImportItemUnitFromFile { get { return "ItemUnit/ImportFromFile"; } }
        public static string DownloadItemUnitTemplateFile { get { return "ItemUnit/DownloadTemplateFile"; } }
        #endregion

        #region ItemGroup
        /// <summary>
        /// ItemGroup and ItemType define only the bare controller route, with no named actions
        /// here.
        /// </summary>
        public static string ItemGroup { get { return "ItemGroup"; } }
        #endregion

        #region ItemType
        public static string ItemType { get { return "ItemType"; } }
        #endregion

        #region ItemCard
        public static string ItemCard { get { return "ItemCard"; } }

        public static string GetItemCardByStoreCode { get { return "ItemCard/GetItemCardByStoreCode"; } }

        public static string GetItemCardSearch { get { return "ItemCard/GetItemCardSearch"; } }
        public static string GetItemCardListSearch { get { return "ItemCard/GetItemCardListSearch"; } }

        public static string GetItemUnitByCard { get { return "ItemCard/GetItemUnitByCard"; } }
        public static string GetDefaultItemUnitByCard { get { return "ItemCard/GetDefaultItemUnitByCard"; } }
        /// <summary>
        /// The action name GetNextSerialNo is shared by ItemCard, Store, BillMaterial and Supplier.
        /// Only the controller segment tells them apart, which is why each property name differs.
        /// </summary>
        public static string GetNextItemCardSerialNo { get { return "ItemCard/GetNextSerialNo"; } }

        public static string GetItemCardUnitByBarCode { get { return "ItemCard/GetItemCardUnitByBarCode"; } }

        public static string GetItemCardUnitPrice { get { return "ItemCard/GetItemCardUnitPrice"; } }

        public static string GetAllIncludeForGrid { get { return "ItemCard/GetAllIncludeForGrid"; } }
        public static string GetItemCardHaveBillMaterial { get { return "ItemCard/GetItemCardHaveBillMaterial"; } }
        public static string GetItemCardsByCodesList { get { return "ItemCard/GetItemCardsByCodesList"; } }
        /// <summary>
        /// The property name and the action name differ: this maps to action
        /// GetDataForExcelTemplate.
        /// </summary>
        public static string GetItemCardsDataForExcelTemplate { get { return "ItemCard/GetDataForExcelTemplate"; } }
        public static string ImportItemCardFromFile { get { return "ItemCard/ImportFromFile"; } }
        
        #endregion

        #region CommonList
        /// <summary>
        /// CommonList has lookup actions only and no bare controller route in this class.
        /// </summary>
        public static string GetNatureItem { get { return "CommonList/GetNatureItem"; } }

        public static string GetRecipe { get { return "CommonList/GetRecipe"; } }

        #endregion

        #region Store
        public static string Store { get { return "Store"; } }
        public static string GetNexStoreSerialNo { get { return "Store/GetNextSerialNo"; } }
        #endregion

        #region BillMaterial
        public static string BillMaterial { get { return "BillMaterial"; } }
        public static string GetBillMaterialSearch { get { return "BillMaterial/GetBillMaterialSearch"; } }
        /// <summary>
        /// Although the property name is generic, it points only at the BillMaterial controller.
        /// </summary>
        public static string GetNextSerialNo { get { return "BillMaterial/GetNextSerialNo"; } }

        #endregion

        #region Supplier
        public static string Supplier { get { return "Supplier"; } }
        public static string GetSupplierSearch { get { return "Supplier/GetSupplierSearch"; } }

        public static string GetNextSupplierSerialNo { get { return "Supplier/GetNextSerialNo"; } }
        #endregion

        #region TransactionType
        public static string TransactionType { get { return "TransactionType"; } }
        public static string GetTransactionType_Read { get { return "TransactionType/GetTransactionType_Read"; } }
        #endregion


        #region StaticLists
        /// <summary>
        /// The actions are plural (GetIndicatorTypes, GetShownPriceTypes), unlike the property
        /// names.
        /// </summary>
        public static string StaticListsGetIndicatorType { get { return "StaticLists/GetIndicatorTypes"; } }
        public static string GetShownPriceType { get { return "StaticLists/GetShownPriceTypes"; } }

        #endregion

        #region StoreUserPrivilege
        public static string StoreUserPrivilege { get { return "StoreUserPrivilege"; } }
        /// <summary>
        /// Maps to the StoreUserPrivilege controller's GetStoreIdz action.
        /// </summary>
        public static string GetUserPrivilegeStoreIdz { get { return "StoreUserPrivilege/GetStoreIdz"; } }

        #endregion

        #region TransactionTypeUserPrivilege
        public static string TransactionTypeUserPrivilege { get { return "TransactionTypeUserPrivilege"; } }
        public static string GetTransactionTypeByUser { get { return "TransactionTypeUserPrivilege/GetTransactionTypeByUser"; } }
        public static string GetTransactionTypeUserPrivilege { get { return "TransactionTypeUserPrivilege/GetTransactionTypeUserPrivilege"; } }


        #endregion

        #region StoreTransactions 
        public static string StoreTransaction { get { return "StoreTransaction"; } }
        public static string SearchStoreTransaction { get { return "StoreTransaction/SearchStoreTransaction"; } }
        public static string GetAllTransactionWithOutRequest { get { return "StoreTransaction/GetAllTransactionWithOutRequest"; } }

        /// <summary>
        /// The server actions are GetSerialNo and GetItemBalance, shorter than the property names
        /// that reach them.
        /// </summary>
        public static string GetStoreTransactionSerialNo { get { return "StoreTransaction/GetSerialNo"; } }

        public static string GetTransactionItemBalance { get { return "StoreTransaction/GetItemBalance"; } }

        public static string GetItemWeightedAverageCost { get { return "StoreTransaction/GetItemWeightedAverageCost"; } }

        public static string GetItemAvailableExpireDates { get { return "StoreTransaction/GetItemAvailableExpireDates"; } }

        public static string SaveStoreTransactionSignature { get { return "StoreTransaction/SaveStoreTransactionSignature"; } }

        public static string GetStoreTransactionsBalanceByPurchasesOrderCode { get { return "StoreTransaction/GetStoreTransactionsBalanceByPurchasesOrderCode"; } }

        #endregion


        #region Stocktaking 
        public static string Stocktaking { get { return "Stocktaking"; } }
        public static string SearchStocktaking { get { return "Stocktaking/SearchStocktaking"; } }
        public static string GetItemsStocktaking { get { return "Stocktaking/GetItems"; } }
        /// <summary>
        /// Despite its generic name, this resolves to the Stocktaking controller.
        /// </summary>
        public static string Get_read { get { return "Stocktaking/Get_read"; } }

        #endregion



        #region FinacialBranch 
        public static string FinancialBranch { get { return "FinancialBranch"; } }
        /// <summary>
        /// Maps to action GetFinancialBranch_Read, while the property drops the Get prefix.
        /// </summary>
        public static string FinancialBranch_Read { get { return "FinancialBranch/GetFinancialBranch_Read"; } }




        #endregion

        #region PurchaseQuotation 
        public static string PurchasesQuotation { get { return "PurchasesQuotation"; } }
        public static string GetPurchasesQuotation_Read { get { return "PurchasesQuotation/GetPurchasesQuotation_Read"; } }
        #endregion

        #region PurchasesQuotationDetail 
        /// <summary>
        /// Detail rows are read through the PurchasesQuotation controller; there is no separate
        /// detail controller path.
        /// </summary>
        public static string GetPurchasesQuotationDetails  { get { return "PurchasesQuotation/GetPurchasesQuotationDetails"; } }

        #endregion

        #region Purchases Order 
        public static string PurchasesOrder { get { return "PurchasesOrder"; } }
        public static string GetPurchasesOrderDetails { get { return "PurchasesOrder/GetPurchasesOrderDetails"; } }

        public static string GetPurchasesOrderSearch { get { return "PurchasesOrder/GetPurchasesOrderSearch"; } }




        /// <summary>
        /// Although grouped with purchase orders, this targets the ConslidatedPurchasesRequest
        /// controller.
        /// </summary>
        public static string UpdateHasPurchasesOrder { get { return "ConslidatedPurchasesRequest/UpdateHasPurchasesOrder"; } }
        public static string SavePurchasesOrderSignature { get { return "PurchasesOrder/SavePurchasesOrderSignature"; } }

        /// <summary>
        /// This one is routed to PurchasesQuotation, not PurchasesOrder; SaveFromCompare below goes
        /// to PurchasesOrder.
        /// </summary>
        public static string GetByConslidatedCodeForCompare { get { return "PurchasesQuotation/GetByConslidatedCodeForCompare"; } }

        public static string SaveFromCompare { get { return "PurchasesOrder/SaveFromCompare"; } }
        #endregion

        /// <summary>
        /// Sits outside every region and is routed to the AccountsChart controller.
        /// </summary>
        public static string GetAccountsChartNotMainByCategoryCode { get { return "AccountsChart/GetAccountsChartNotMainByCategoryCode"; } }
    }
}
