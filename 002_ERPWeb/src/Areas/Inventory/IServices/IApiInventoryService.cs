/*
 * Declares the asynchronous operations the inventory area calls for reference data (item
 * categories, supplier groups, units, groups, types), item cards, stores, bills of material,
 * recipes, suppliers, transaction types and their user privileges, store transactions, stocktaking
 * and financial branches. Every member returns a Task of WebApiResponse wrapping the payload, so
 * callers await the call and read the result from the wrapper rather than getting the model
 * directly. Most entities share one shape: a full-list read, a single read by key, add, edit by
 * model plus key, and remove returning bool, with some adding a paged read driven by a search
 * model.
 */
using Models.Base;
using Models.ERP.Common;
using Models.ERP.GL;
using Models.ERP.INV;
using SharedKernel;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Inventory.IServices
{
    public partial interface IApiInventoryService
    {
        /// <summary>
        /// The _Read form takes a QuickSearchModel and returns a PagingResult, while the
        /// parameterless overload below returns the whole set as an IList.
        /// </summary>
        Task<WebApiResponse<PagingResult<ItemCategoryModel>>> GetItemCategory_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<ItemCategoryModel>>> GetItemCategory();
        /// <summary>
        /// The key is typed object, so the signature fixes neither its type nor its format, and a
        /// key of the wrong kind is only caught at run time.
        /// </summary>
        Task<WebApiResponse<ItemCategoryModel>> GetItemCategory(object key);
        Task<WebApiResponse<ItemCategoryModel>> AddItemCategory(ItemCategoryModel itemCategory);
        /// <summary>
        /// Edit takes the key alongside the model, so callers must pass a key that matches the
        /// record the model describes.
        /// </summary>
        Task<WebApiResponse<ItemCategoryModel>> EditItemCategory(ItemCategoryModel model, object key);

        /// <summary>
        /// Removal reports only a bool inside the wrapper, not the removed model.
        /// </summary>
        Task<WebApiResponse<bool>> RemoveItemCategory(object key);
        Task<WebApiResponse<PagingResult<SupplierGroupModel>>> GetSupplierGroup_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<SupplierGroupModel>>> GetSupplierGroup();
        Task<WebApiResponse<SupplierGroupModel>> GetSupplierGroup(object key);
        Task<WebApiResponse<SupplierGroupModel>> AddSupplierGroup(SupplierGroupModel itemCategory);
        Task<WebApiResponse<SupplierGroupModel>> EditSupplierGroup(SupplierGroupModel model, object key);

        Task<WebApiResponse<bool>> RemoveSupplierGroup(object key);
        /// <summary>
        /// Narrows supplier groups by an int rowType whose allowed values the signature does not
        /// constrain.
        /// </summary>
        Task<WebApiResponse<IList<SupplierGroupModel>>> GetSupplierGroupByRowType(int rowType);
        Task<WebApiResponse<PagingResult<ItemUnitModel>>> GetItemUnit_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<ItemUnitModel>>> GetItemUnit();
        /// <summary>
        /// Item-unit file transfer uses PostedFileDataModel in both directions: the import sends
        /// one and gets one back, and the template download returns one with no input.
        /// </summary>
        Task<WebApiResponse<PostedFileDataModel>> ImportItemUnitFromFile(PostedFileDataModel model);
        Task<WebApiResponse<PostedFileDataModel>> DownloadItemUnitTemplateFile();
        Task<WebApiResponse<ItemUnitModel>> GetItemUnit(object key);
        Task<WebApiResponse<ItemUnitModel>> AddItemUnit(ItemUnitModel itemUnit);
        Task<WebApiResponse<ItemUnitModel>> EditItemUnit(ItemUnitModel model, object key);
        Task<WebApiResponse<bool>> RemoveItemUnit(object key);
        Task<WebApiResponse<IList<ItemGroupModel>>> GetItemGroup();
        Task<WebApiResponse<ItemGroupModel>> GetItemGroup(object key);
        Task<WebApiResponse<ItemGroupModel>> AddItemGroup(ItemGroupModel itemGroup);
        Task<WebApiResponse<ItemGroupModel>> EditItemGroup(ItemGroupModel model, object key);
        Task<WebApiResponse<bool>> RemoveItemGroup(object key);
        Task<WebApiResponse<IList<ItemTypeModel>>> GetItemType();
        Task<WebApiResponse<ItemTypeModel>> GetItemType(object key);
        Task<WebApiResponse<ItemTypeModel>> AddItemType(ItemTypeModel itemType);
        Task<WebApiResponse<ItemTypeModel>> EditItemType(ItemTypeModel model, object key);
        Task<WebApiResponse<bool>> RemoveItemType(object key);

        #region  ItemCard

        Task<WebApiResponse<IList<ItemCardModel>>> GetItemCardHaveBillMaterial();
        Task<WebApiResponse<IList<ItemCardModel>>> GetItemCard();
        /// <summary>
        /// Filters item cards by a required int store code, unlike the unfiltered GetItemCard list.
        /// </summary>
        Task<WebApiResponse<IList<ItemCardModel>>> GetItemCardByStoreCode(int storeCode);
        Task<WebApiResponse<IList<ItemCardModel>>> GetAllIncludeForGrid();
        /// <summary>
        /// A variable whose static type is ItemCardSearch binds to the paged overload below, since
        /// that parameter type is more specific than object; cast to object to reach this
        /// single-record lookup instead.
        /// </summary>
        Task<WebApiResponse<ItemCardModel>> GetItemCard(object key);
        Task<WebApiResponse<PagingResult<ItemCardModel>>> GetItemCard(ItemCardSearch searchModel);
        Task<WebApiResponse<IList<ItemCardModel>>> GetItemCardListSearch(ItemCardSearch searchModel);
        Task<WebApiResponse<ItemCardModel>> AddItemCard(ItemCardModel itemCard);
        Task<WebApiResponse<ItemCardModel>> EditItemCard(ItemCardModel model, object key);
        /// <summary>
        /// Both methods read item cards by a list of codes and differ only in element type: this
        /// one takes List&lt;int?&gt; and the next takes List&lt;int&gt;, so the caller's list type
        /// chooses between them.
        /// </summary>
        Task<WebApiResponse<IList<ItemCardModel>>> GetItemCardsByCodesList(List<int?> itemCardCodes);
        Task<WebApiResponse<IList<ItemCardModel>>> GetListItemCardsByCodes(List<int> itemCardCodes);
        Task<WebApiResponse<bool>> RemoveItemCard(object key);
        Task<WebApiResponse<IList<NatureItemModel>>> GetNatureItem();
        Task<WebApiResponse<IList<ItemUnitModel>>> GetItemUnitByCard(int itemCardCode);
        /// <summary>
        /// Returns the default unit as a plain int, not as an ItemUnitModel like GetItemUnitByCard.
        /// </summary>
        Task<WebApiResponse<int>> GetDefaultItemUnitByCard(int itemCardCode);
        /// <summary>
        /// Looks up a single card-unit pairing by barcode string rather than by numeric code.
        /// </summary>
        Task<WebApiResponse<ItemCardUnitModel>> GetItemCardUnitByBarCode(string barCode);
        Task<WebApiResponse<ItemCardGetExcelTemplateDataModel>> GetItemCardGetExcelTemplateData();
        /// <summary>
        /// Unlike the item-unit import, this import returns a list of ItemCardExcelDataErrorsDto
        /// instead of a file model.
        /// </summary>
        Task<WebApiResponse<List<ItemCardExcelDataErrorsDto>>> ImportItemCardFromFile(PostedFileDataModel model);

        /// <summary>
        /// Item card, store and supplier serial numbers come back as strings, while the recipe and
        /// transaction serials below are ints.
        /// </summary>
        Task<WebApiResponse<string>> GetNextItemCardSerialNo();

        #endregion

        #region Store

        Task<WebApiResponse<IList<StoreModel>>> GetStore();
        Task<WebApiResponse<StoreModel>> GetStore(object key);
        Task<WebApiResponse<StoreModel>> AddStore(StoreModel store);
        Task<WebApiResponse<StoreModel>> EditStore(StoreModel model, object key);
        Task<WebApiResponse<bool>> RemoveStore(object key);
        /// <summary>
        /// parentId is nullable, so a store serial can be requested with or without a parent.
        /// </summary>
        Task<WebApiResponse<string>> GetNextStoreSerialNo(int? parentId);

        #endregion

        #region BillMaterial

        Task<WebApiResponse<IList<BillMaterialModel>>> GetBillMaterial();
        Task<WebApiResponse<BillMaterialModel>> GetBillMaterial(object key);
        /// <summary>
        /// The search overload returns a PagingResult and is chosen over the object-key overload
        /// when the argument is typed InventorySearchModel.
        /// </summary>
        Task<WebApiResponse<PagingResult<BillMaterialModel>>> GetBillMaterial(InventorySearchModel searchModel);
        Task<WebApiResponse<BillMaterialModel>> AddBillMaterial(BillMaterialModel billMaterial);
        Task<WebApiResponse<BillMaterialModel>> EditBillMaterial(BillMaterialModel model, object key);
        Task<WebApiResponse<bool>> RemoveBillMaterial(object key);


        #endregion

        #region Recipe
        Task<WebApiResponse<IList<RecipeModel>>> GetRecipe();
        Task<WebApiResponse<int>> GetNextSerialNo();
        #endregion

        #region Supplier

        Task<WebApiResponse<IList<SupplierModel>>> GetSupplier();
        Task<WebApiResponse<SupplierModel>> GetSupplier(object key);
        Task<WebApiResponse<PagingResult<SupplierModel>>> GetSupplier(SupplierSearch searchModel);
        Task<WebApiResponse<SupplierModel>> AddSupplier(SupplierModel supplier);
        Task<WebApiResponse<SupplierModel>> EditSupplier(SupplierModel model, object key);
        Task<WebApiResponse<bool>> RemoveSupplier(object key);
        Task<WebApiResponse<string>> GetNextSupplierSerialNo();
        #endregion

        #region TransactionType

        Task<WebApiResponse<PagingResult<TransactionTypeModel>>> GetTransactionType_Read(QuickSearchModel search);
        /// <summary>
        /// isNeedApprove defaults to null, so callers may omit it entirely.
        /// </summary>
        Task<WebApiResponse<IList<TransactionTypeModel>>> GetTransactionType(bool? isNeedApprove = null);
        Task<WebApiResponse<TransactionTypeModel>> GetTransactionType(object key);
        Task<WebApiResponse<TransactionTypeModel>> AddTransactionType(TransactionTypeModel itemUnit);
        Task<WebApiResponse<TransactionTypeModel>> EditTransactionType(TransactionTypeModel model, object key);
        Task<WebApiResponse<bool>> RemoveTransactionType(object key);
        Task<WebApiResponse<IList<LookupModel>>> GetIndicatorType();
        Task<WebApiResponse<IList<LookupModel>>> GetShownPriceType();

        #endregion

        #region TransactionTypeUserPrivilege

        /// <summary>
        /// Privileges are saved as a whole list for one userCode, and the saved list is returned in
        /// the wrapper.
        /// </summary>
        Task<WebApiResponse<List<StoreUserPrivilegeModel>>> SaveStoreUserPrivilege(List<StoreUserPrivilegeModel> model, int userCode);
        /// <summary>
        /// Returns the store ids for a user as a List&lt;int&gt;, not as store models.
        /// </summary>
        Task<WebApiResponse<List<int>>> GetStoreIdz(int userCode);
        Task<WebApiResponse<List<TransactionTypeUserPrivilegeModel>>> SaveTransactionTypePrivilege(List<TransactionTypeUserPrivilegeModel> model, int userCode);
        Task<WebApiResponse<IList<TransactionTypeModel>>> TransactionTypePrivilege(int userCode);
        Task<WebApiResponse<IList<TransactionTypeModel>>> GetTransactionTypeByUser(int userCode);
        /// <summary>
        /// Needs both the transaction type code and the user code to identify one privilege entry.
        /// </summary>
        Task<WebApiResponse<TransactionTypeUserPrivilegeModel>> GetTransactionTypeUserPrivilege(int transactionTypeCode, int userCode);
        #endregion


        #region TransactionStore

        Task<WebApiResponse<IList<StoreTransactionMasterModel>>> GetStoreTransaction();
        /// <summary>
        /// A separate list read from GetStoreTransaction above, exposed without any filter
        /// parameters.
        /// </summary>
        Task<WebApiResponse<IList<StoreTransactionMasterModel>>> GetAllTransactionWithOutRequest();

        Task<WebApiResponse<StoreTransactionMasterModel>> GetStoreTransaction(object key);
        Task<WebApiResponse<PagingResult<StoreTransactionMasterModel>>> GetStoreTransaction(SearchStoreTransactionModel searchModel);
        Task<WebApiResponse<StoreTransactionMasterModel>> AddStoreTransaction(StoreTransactionMasterModel model);
        Task<WebApiResponse<StoreTransactionMasterModel>> EditStoreTransaction(StoreTransactionMasterModel model, object key);
        Task<WebApiResponse<bool>> RemoveStoreTransaction(object key);
        /// <summary>
        /// The serial is requested per pair of store code and transaction type code.
        /// </summary>
        Task<WebApiResponse<int>> GetTransactionSerialNo(int storeCode, int transactionTypeCode);

        /// <summary>
        /// Balance is a double for one store, item and unit as of transactionDate; expireDate is
        /// nullable, so it may be omitted.
        /// </summary>
        Task<WebApiResponse<double>> GetTransactionItemBalance(int storeCode, int itemCode, int itemUnit,
    DateTime transactionDate, DateTime? expireDate);

        /// <summary>
        /// shownPrice is passed as a plain int alongside the item and unit codes.
        /// </summary>
        Task<WebApiResponse<double>> GetItemCardUnitPrice(int itemCode, int itemUnit,int shownPrice);
        /// <summary>
        /// Average cost takes the same store, item, unit and date inputs as the balance query,
        /// without an expiry date.
        /// </summary>
        Task<WebApiResponse<double>> GetItemWeightedAverageCost(int storeCode, int itemCode, int itemUnit, DateTime transactionDate);
        /// <summary>
        /// Returns the dates as a List&lt;DateTime&gt; for one store and item as of
        /// transactionDate, with no unit argument.
        /// </summary>
        Task<WebApiResponse<List<DateTime>>> GetItemAvailableExpireDates(int storeCode, int itemCode, DateTime transactionDate);

        /// <summary>
        /// Saving a signature returns the full transaction master model, not just the signature.
        /// </summary>
        Task<WebApiResponse<StoreTransactionMasterModel>> SaveStoreTransactionSignature(StoreTransactionSignatureModel model);

        /// <summary>
        /// Balances are read by a single purchases order code and come back as a list.
        /// </summary>
        Task<WebApiResponse<IList<StoreTransactionsBalanceByPurchasesOrderModel>>>
          GetStoreTransactionsBalanceByPurchasesOrderCode(int purchasesOrderCode);


        #endregion

        #region StocktakingMaster
        /// <summary>
        /// The SearchStockTakingModel overload returns a page, while the object-key overload
        /// returns one master record.
        /// </summary>
        Task<WebApiResponse<PagingResult<StocktakingMasterModel>>> GetStocktaking(SearchStockTakingModel search);
        Task<WebApiResponse<StocktakingMasterModel>> GetStocktaking(object key);
        Task<WebApiResponse<StocktakingMasterModel>> AddStocktaking(StocktakingMasterModel model);
        Task<WebApiResponse<StocktakingMasterModel>> EditStocktaking(StocktakingMasterModel model, object key);

        Task<WebApiResponse<bool>> RemoveStocktaking(object key);


        /// <summary>
        /// storeCode and stocktakingDate are required; the nature, category, group and type codes
        /// are nullable and may each be left out.
        /// </summary>
        Task<WebApiResponse<IList<StocktakingDetailModel>>> GetItems(int storeCode, DateTime stocktakingDate, int? itemNatureCode, int? itemCategoryCode, int? itemGroupCode, int? itemTypeCode);

        #endregion


        #region FinancialBranch

        Task<WebApiResponse<PagingResult<FinancialBranchModel>>> GetFinancialBranch_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<FinancialBranchModel>>> GetFinancialBranch();
        Task<WebApiResponse<FinancialBranchModel>> GetFinancialBranch(object key);
        Task<WebApiResponse<FinancialBranchModel>> AddFinancialBranch(FinancialBranchModel financialBranchCode);
        Task<WebApiResponse<FinancialBranchModel>> EditFinancialBranch(FinancialBranchModel model, object key);

        Task<WebApiResponse<bool>> RemoveFinancialBranch(object key);

        #endregion

        /// <summary>
        /// CategoryCode is nullable, so the call compiles and runs without a category.
        /// </summary>
        Task<WebApiResponse<IList<AccountsChartListModel>>>
          GetAccountsChartNotMainByCategoryCode(int? CategoryCode);
    }
}
