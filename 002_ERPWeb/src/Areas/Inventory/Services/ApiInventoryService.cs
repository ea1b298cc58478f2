/*
 * Forwards inventory-area reads and writes from the web layer to the ERP back-end API through one
 * injected IIntegrationManager. Each method looks up the ERP base address from the current user's
 * client when it runs, picks an ApiEndPoints constant, and calls the manager's Get, Post, Put or
 * Delete. It passes a request body, a record key, or a dictionary of named values, and returns the
 * manager's WebApiResponse wrapper unchanged. DateTime arguments are turned into strings with one
 * fixed pattern before they go into a dictionary. Updates send the model's own code property as
 * the record key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using SST.Integration;
using Models.Base;
using Models.SSTWebClients;
using SST.Integration.Dto;
using SharedKernel;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Helper;
using SSTArchitectureBase.Paging;
using Models.ERP.INV;
using Models.Common;
using Models.WorkFlow;
using Models.ERP.GL;
using Models.ERP.Common;

namespace ERPWeb.Areas.Inventory.Services
{
    public partial class ApiInventoryService : IApiInventoryService
    {
        /// <summary>
        /// The one collaborator behind every method. It is set once in the constructor and never
        /// reassigned, so all calls made through one instance share it.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        /// <summary>
        /// Pattern used for every DateTime sent to the API: month, day, four-digit year, then
        /// 24-hour time with seconds. In a .NET custom format the slash and colon are the current
        /// culture's date and time separators, so the exact characters follow the thread culture.
        /// </summary>
        const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        const string _dateFormat = "MM-dd-yyyy";


        /// <summary>
        /// Stores the manager as given and does no null check. A null argument only fails later,
        /// when a method first dereferences the field.
        /// </summary>
        public ApiInventoryService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }

    #region ItemCategory
       
        /// <summary>
        /// Paged quick search for item categories. The QuickSearchModel is posted as the body to
        /// the read endpoint, and the result comes back as one PagingResult page rather than a
        /// plain list.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ItemCategoryModel>>> GetItemCategory_Read(QuickSearchModel search)
        {
            // The ERP address is looked up from CommonHelper.CurrentUser on every call rather than
            // cached. Results therefore follow whichever user is current when the method runs.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<ItemCategoryModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.GetItemCategory_Read
                  , search);
        }

        /// <summary>
        /// Unfiltered list from the ItemCategory endpoint. No paging or search values are sent.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCategoryModel>>> GetItemCategory()
        {
            return await _integrationManager.Get<IList<ItemCategoryModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemCategory);
        }

        /// <summary>
        /// Single category by key. It uses the same endpoint constant as the list call and differs
        /// only by the extra key argument given to Get.
        /// </summary>
        public async Task<WebApiResponse<ItemCategoryModel>> GetItemCategory(object key)
        {
            return await _integrationManager.Get<ItemCategoryModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemCategory
                   , key);
        }

        /// <summary>
        /// Creates a category by posting the model as the body. The response is typed as
        /// ItemCategoryModel, so the caller gets back the record as the server returns it.
        /// </summary>
        public async Task<WebApiResponse<ItemCategoryModel>> AddItemCategory(ItemCategoryModel model)
        {
            return await _integrationManager.Post<ItemCategoryModel, ItemCategoryModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemCategory
                  , model);
        }

        /// <summary>
        /// Sends the model as the body and model.ItemCategoryCode as the record key. The model must
        /// already hold the code of the category being changed, or the wrong record (or none) is
        /// addressed.
        /// </summary>
        public async Task<WebApiResponse<ItemCategoryModel>> EditItemCategory(ItemCategoryModel model, object key)
        {
            return await _integrationManager.Put<ItemCategoryModel, ItemCategoryModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemCategory
                  , model
                  , model.ItemCategoryCode);
        }

        /// <summary>
        /// Deletes by key on the same endpoint used for reading and writing categories. The outcome
        /// is typed as bool inside the response wrapper.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveItemCategory(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.ItemCategory
                 , key);
        }
        #endregion ItemCategory

        #region SupplierGroup
        /// <summary>
        /// Paged read for supplier groups. It follows the same post-a-QuickSearchModel pattern as
        /// the category read, with its own endpoint constant.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SupplierGroupModel>>> GetSupplierGroup_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<SupplierGroupModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.GetSupplierGroup_Read
                  , search);
        }

        /// <summary>
        /// All supplier groups, unfiltered and unpaged.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierGroupModel>>> GetSupplierGroup()
        {
            return await _integrationManager.Get<IList<SupplierGroupModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.SupplierGroup);
        }

        /// <summary>
        /// One supplier group by key, on the same endpoint as the list.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> GetSupplierGroup(object key)
        {
            return await _integrationManager.Get<SupplierGroupModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.SupplierGroup
                   , key);
        }

        /// <summary>
        /// Posts a new supplier group and returns the stored model inside the response.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> AddSupplierGroup(SupplierGroupModel model)
        {
            return await _integrationManager.Post<SupplierGroupModel, SupplierGroupModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.SupplierGroup
                  , model);
        }

        /// <summary>
        /// The record key for the update comes from model.SupplierGroupCode, so the body and the
        /// key always name the same group.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> EditSupplierGroup(SupplierGroupModel model, object key)
        {
            return await _integrationManager.Put<SupplierGroupModel, SupplierGroupModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.SupplierGroup
                  , model
                  , model.SupplierGroupCode);
        }

        /// <summary>
        /// Deletes the supplier group with the given key. The bool result arrives inside
        /// WebApiResponse.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveSupplierGroup(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.SupplierGroup
                 , key);
        }

        /// <summary>
        /// Filtered supplier-group list. Unlike the key-based overload, the filter travels as a
        /// named value, here "rowType", in a dictionary handed to Get.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierGroupModel>>> GetSupplierGroupByRowType(int rowType)
        {
            // The dictionary key, not the C# parameter name, is the name the endpoint receives.
            // Renaming the string changes what is sent.
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "rowType", rowType}
                ,
            };

            return await _integrationManager.Get<IList<SupplierGroupModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetSupplierGroupByRowType
                   , param);
        }
        #endregion SupplierGroup

        #region ItemUnit
        /// <summary>
        /// Paged item-unit read. The endpoint constant here is ItemUnit_Read, without the Get
        /// prefix used by the category and supplier-group reads.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ItemUnitModel>>> GetItemUnit_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<ItemUnitModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemUnit_Read
                  , search);
        }

        /// <summary>
        /// Full list of item units with no arguments.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemUnitModel>>> GetItemUnit()
        {
            return await _integrationManager.Get<IList<ItemUnitModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemUnit);
        }

        /// <summary>
        /// Posts uploaded file data to the unit import endpoint. The reply is typed as another
        /// PostedFileDataModel rather than a list of imported rows.
        /// </summary>
        public async Task<WebApiResponse<PostedFileDataModel>> ImportItemUnitFromFile(PostedFileDataModel model)
        {
            return await _integrationManager.Post<PostedFileDataModel, PostedFileDataModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ImportItemUnitFromFile
                  , model);
        }
        /// <summary>
        /// Fetches the unit template with Get. It comes back in the same PostedFileDataModel type
        /// that the import call accepts.
        /// </summary>
        public async Task<WebApiResponse<PostedFileDataModel>> DownloadItemUnitTemplateFile()
        {
            return await _integrationManager.Get<PostedFileDataModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.DownloadItemUnitTemplateFile);
        }
        /// <summary>
        /// Single item unit by key.
        /// </summary>
        public async Task<WebApiResponse<ItemUnitModel>> GetItemUnit(object key)
        {
            return await _integrationManager.Get<ItemUnitModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemUnit
                   , key);
        }

        /// <summary>
        /// Creates an item unit by posting the model.
        /// </summary>
        public async Task<WebApiResponse<ItemUnitModel>> AddItemUnit(ItemUnitModel model)
        {
            return await _integrationManager.Post<ItemUnitModel, ItemUnitModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemUnit
                  , model);
        }

        /// <summary>
        /// Updates the unit identified by model.ItemUnitCode, with the whole model as the body.
        /// </summary>
        public async Task<WebApiResponse<ItemUnitModel>> EditItemUnit(ItemUnitModel model, object key)
        {
            return await _integrationManager.Put<ItemUnitModel, ItemUnitModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemUnit
                  , model
                  , model.ItemUnitCode);
        }

        /// <summary>
        /// Deletes an item unit by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveItemUnit(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.ItemUnit
                 , key);
        }
        #endregion ItemUnit

        #region ItemGroup
        /// <summary>
        /// Unfiltered list of item groups.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemGroupModel>>> GetItemGroup()
        {
            return await _integrationManager.Get<IList<ItemGroupModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemGroup);
        }

        /// <summary>
        /// One item group by key, on the same endpoint as the list.
        /// </summary>
        public async Task<WebApiResponse<ItemGroupModel>> GetItemGroup(object key)
        {
            return await _integrationManager.Get<ItemGroupModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemGroup
                   , key);
        }

        /// <summary>
        /// Posts a new item group.
        /// </summary>
        public async Task<WebApiResponse<ItemGroupModel>> AddItemGroup(ItemGroupModel model)
        {
            return await _integrationManager.Post<ItemGroupModel, ItemGroupModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemGroup
                  , model);
        }

        /// <summary>
        /// The record key for the update comes from model.ItemGroupCode, which must be set before
        /// the call.
        /// </summary>
        public async Task<WebApiResponse<ItemGroupModel>> EditItemGroup(ItemGroupModel model, object key)
        {
            return await _integrationManager.Put<ItemGroupModel, ItemGroupModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemGroup
                  , model
                  , model.ItemGroupCode);
        }

        /// <summary>
        /// Deletes an item group by key and returns the server's bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveItemGroup(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.ItemGroup
                 , key);
        }
        #endregion ItemGroup

        #region ItemType
        /// <summary>
        /// Unfiltered list of item types.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemTypeModel>>> GetItemType()
        {
            return await _integrationManager.Get<IList<ItemTypeModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemType);
        }

        /// <summary>
        /// One item type by key.
        /// </summary>
        public async Task<WebApiResponse<ItemTypeModel>> GetItemType(object key)
        {
            return await _integrationManager.Get<ItemTypeModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemType
                   , key);
        }

        /// <summary>
        /// Posts a new item type and returns it as stored.
        /// </summary>
        public async Task<WebApiResponse<ItemTypeModel>> AddItemType(ItemTypeModel model)
        {
            return await _integrationManager.Post<ItemTypeModel, ItemTypeModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemType
                  , model);
        }

        /// <summary>
        /// Updates the type identified by model.ItemTypeCode.
        /// </summary>
        public async Task<WebApiResponse<ItemTypeModel>> EditItemType(ItemTypeModel model, object key)
        {
            return await _integrationManager.Put<ItemTypeModel, ItemTypeModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemType
                  , model
                  , model.ItemTypeCode);
        }

        /// <summary>
        /// Deletes an item type by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveItemType(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.ItemType
                 , key);
        }
        #endregion ItemType

        #region ItemCard
        /// <summary>
        /// Every item card from the ItemCard endpoint, unfiltered.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetItemCard()
        {
            return await _integrationManager.Get<IList<ItemCardModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemCard);
        }

        /// <summary>
        /// Item cards limited to one store. The store code is sent as the named value "storeCode".
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetItemCardByStoreCode(int storeCode)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"storeCode", storeCode}
            };

            return await _integrationManager.Get<IList<ItemCardModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemCardByStoreCode
                   , param);
        }

        /// <summary>
        /// Item cards served by their own endpoint, GetItemCardHaveBillMaterial. No arguments are
        /// sent, so any filtering is done on the server.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetItemCardHaveBillMaterial()
        {
            return await _integrationManager.Get<IList<ItemCardModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemCardHaveBillMaterial);
        }

        /// <summary>
        /// List for a grid from the GetAllIncludeForGrid endpoint. It takes no arguments and
        /// returns ItemCardModel items.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetAllIncludeForGrid()
        {
            return await _integrationManager.Get<IList<ItemCardModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetAllIncludeForGrid);
        }

        /// <summary>
        /// One item card by key.
        /// </summary>
        public async Task<WebApiResponse<ItemCardModel>> GetItemCard(object key)
        {
            return await _integrationManager.Get<ItemCardModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.ItemCard
                   , key);
        }

        /// <summary>
        /// Paged search: the ItemCardSearch is posted and the server returns one PagingResult page.
        /// Compare GetItemCardListSearch, which posts the same search type to another endpoint and
        /// gets a plain list.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ItemCardModel>>> GetItemCard(ItemCardSearch searchModel)
        {
            return await _integrationManager.Post<ItemCardSearch, PagingResult<ItemCardModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.GetItemCardSearch
                  , searchModel);
        }

        /// <summary>
        /// Same search type as the paged overload but a different endpoint. It returns the matching
        /// cards as an IList with no paging wrapper.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetItemCardListSearch(ItemCardSearch searchModel)
        {
            return await _integrationManager.Post<ItemCardSearch, IList<ItemCardModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.GetItemCardListSearch
                  , searchModel);
        }

        /// <summary>
        /// Creates an item card by posting the model.
        /// </summary>
        public async Task<WebApiResponse<ItemCardModel>> AddItemCard(ItemCardModel model)
        {
            return await _integrationManager.Post<ItemCardModel, ItemCardModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemCard
                  , model);
        }

        /// <summary>
        /// Updates the card identified by model.ItemCardCode, sending the full model as the body.
        /// </summary>
        public async Task<WebApiResponse<ItemCardModel>> EditItemCard(ItemCardModel model, object key)
        {
            return await _integrationManager.Put<ItemCardModel, ItemCardModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ItemCard
                  , model
                  , model.ItemCardCode);
        }

        /// <summary>
        /// Sends the codes as one comma-joined string under "itemCardCodes". string.Join writes a
        /// null element as an empty string, so [3, null, 7] becomes "3,,7" and an empty list
        /// becomes "". A null list makes string.Join throw ArgumentNullException before any request
        /// is made.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetItemCardsByCodesList(List<int?> itemCardCodes)
        {

            IDictionary<string, object> param = new Dictionary<string, object>()
            {
               { "itemCardCodes", string.Join(",", itemCardCodes)}
            };

            return await _integrationManager.Get<IList<ItemCardModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemCardsByCodesList
                     , param);



        }

        /// <summary>
        /// Same endpoint and parameter name as GetItemCardsByCodesList, but with non-nullable
        /// codes, so no empty slots can appear: [12, 40] becomes "12,40".
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetListItemCardsByCodes(List<int> itemCardCodes)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
               { "itemCardCodes", string.Join(",", itemCardCodes)}
            };

            return await _integrationManager.Get<IList<ItemCardModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemCardsByCodesList
                     , param);
        }

        /// <summary>
        /// Deletes an item card by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveItemCard(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.ItemCard
                 , key);
        }

        /// <summary>
        /// Item-nature list from the GetNatureItem endpoint, with no arguments.
        /// </summary>
        public async Task<WebApiResponse<IList<NatureItemModel>>> GetNatureItem()
        {
            return await _integrationManager.Get<IList<NatureItemModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetNatureItem);
        }

        /// <summary>
        /// Units available for one item card. The card's code is sent as "itemCardCode".
        /// </summary>
        public async Task<WebApiResponse<IList<ItemUnitModel>>> GetItemUnitByCard(int itemCardCode)
        {

            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "itemCardCode", itemCardCode }
            };

            return await _integrationManager.Get<IList<ItemUnitModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemUnitByCard
                   , param);
        }

        /// <summary>
        /// Asks for the default unit of one card. The answer is typed as a bare int inside the
        /// response wrapper, not as a unit model.
        /// </summary>
        public async Task<WebApiResponse< int>> GetDefaultItemUnitByCard(int itemCardCode)
        {

            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "itemCardCode", itemCardCode }
            };

            return await _integrationManager.Get<int>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetDefaultItemUnitByCard
                   , param);
        }


        /// <summary>
        /// Looks up one item-card unit by barcode. The barcode string goes as-is under "barCode",
        /// so any trimming or case handling is left to the server.
        /// </summary>
        public async Task<WebApiResponse<ItemCardUnitModel>> GetItemCardUnitByBarCode(string barCode)
        {

            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "barCode", barCode }
            };

            return await _integrationManager.Get<ItemCardUnitModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemCardUnitByBarCode
                   , param);
        }

        /// <summary>
        /// Fetches the data for the item-card spreadsheet template in one
        /// ItemCardGetExcelTemplateDataModel. Nothing is sent besides the endpoint.
        /// </summary>
        public async Task<WebApiResponse<ItemCardGetExcelTemplateDataModel>> GetItemCardGetExcelTemplateData()
        {
            return await _integrationManager.Get<ItemCardGetExcelTemplateDataModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemCardsDataForExcelTemplate);
        }

        /// <summary>
        /// Posts the uploaded file for item-card import. The reply is a list of
        /// ItemCardExcelDataErrorsDto, one entry per reported problem.
        /// </summary>
        public async Task<WebApiResponse<List<ItemCardExcelDataErrorsDto>>> ImportItemCardFromFile(PostedFileDataModel model)
        {
            return await _integrationManager.Post<PostedFileDataModel, List<ItemCardExcelDataErrorsDto>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.ImportItemCardFromFile
                  , model);
        }
        /// <summary>
        /// Asks the server for the next item-card serial number. It is typed as a string, unlike
        /// the int returned by the recipe serial call.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextItemCardSerialNo()
        {
            return await _integrationManager.Get<string>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.GetNextItemCardSerialNo);
        }

        /// <summary>
        /// The C# parameter names differ from the names sent: itemCode goes as "itemCardCode",
        /// itemUnit as "ItemUnitCode" (capital I), and shownPrice as "shownPrice". The result is a
        /// double price.
        /// </summary>
        public async Task<WebApiResponse<double>> GetItemCardUnitPrice(int itemCode, int itemUnit, int shownPrice)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"itemCardCode", itemCode},
                {"ItemUnitCode", itemUnit},
                {"shownPrice", shownPrice}
            };

            return await _integrationManager.Get<double>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemCardUnitPrice
                   , param);
        }

        #endregion ItemCard

        #region Store
        /// <summary>
        /// Unfiltered list of stores.
        /// </summary>
        public async Task<WebApiResponse<IList<StoreModel>>> GetStore()
        {
            return await _integrationManager.Get<IList<StoreModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.Store);
        }

        /// <summary>
        /// One store by key.
        /// </summary>
        public async Task<WebApiResponse<StoreModel>> GetStore(object key)
        {
            return await _integrationManager.Get<StoreModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.Store
                   , key);
        }

        /// <summary>
        /// Posts a new store.
        /// </summary>
        public async Task<WebApiResponse<StoreModel>> AddStore(StoreModel model)
        {
            return await _integrationManager.Post<StoreModel, StoreModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.Store
                  , model);
        }

        /// <summary>
        /// Updates the store identified by model.StoreCode.
        /// </summary>
        public async Task<WebApiResponse<StoreModel>> EditStore(StoreModel model, object key)
        {
            return await _integrationManager.Put<StoreModel, StoreModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.Store
                  , model
                  , model.StoreCode);
        }

        /// <summary>
        /// Deletes a store by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveStore(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.Store
                 , key);
        }
        /// <summary>
        /// Next store serial number for an optional parent. parentId is a nullable int, and the
        /// "parentId" entry is always present in the dictionary, holding null when no parent is
        /// given. The endpoint constant is named GetNexStoreSerialNo.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextStoreSerialNo(int? parentId)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"parentId", parentId}
            };

            return await _integrationManager.Get<string>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetNexStoreSerialNo
                   , param);

        }
        #endregion Store

        #region BillMaterial
        /// <summary>
        /// Unfiltered list of bills of material.
        /// </summary>
        public async Task<WebApiResponse<IList<BillMaterialModel>>> GetBillMaterial()
        {
            return await _integrationManager.Get<IList<BillMaterialModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.BillMaterial);
        }

        /// <summary>
        /// One bill of material by key.
        /// </summary>
        public async Task<WebApiResponse<BillMaterialModel>> GetBillMaterial(object key)
        {
            return await _integrationManager.Get<BillMaterialModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.BillMaterial
                   , key);
        }

        /// <summary>
        /// Paged bill-of-material search. It posts an InventorySearchModel, not the
        /// QuickSearchModel used by the simpler reads, to the GetBillMaterialSearch endpoint.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<BillMaterialModel>>> GetBillMaterial(InventorySearchModel searchModel)
        {
            return await _integrationManager.Post<InventorySearchModel, PagingResult<BillMaterialModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.GetBillMaterialSearch
                  , searchModel);
        }

        /// <summary>
        /// Posts a new bill of material.
        /// </summary>
        public async Task<WebApiResponse<BillMaterialModel>> AddBillMaterial(BillMaterialModel model)
        {
            return await _integrationManager.Post<BillMaterialModel, BillMaterialModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.BillMaterial
                  , model);
        }

        /// <summary>
        /// Updates the record identified by model.BillMaterialCode.
        /// </summary>
        public async Task<WebApiResponse<BillMaterialModel>> EditBillMaterial(BillMaterialModel model, object key)
        {
            return await _integrationManager.Put<BillMaterialModel, BillMaterialModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.BillMaterial
                  , model
                  , model.BillMaterialCode);
        }

        /// <summary>
        /// Deletes a bill of material by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveBillMaterial(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.BillMaterial
                 , key);
        }
        #endregion BillMaterial

        #region Recipe
        /// <summary>
        /// Recipe list from the GetRecipe endpoint, with no filter.
        /// </summary>
        public async Task<WebApiResponse<IList<RecipeModel>>> GetRecipe()
        {
            return await _integrationManager.Get<IList<RecipeModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetRecipe);
        }

        /// <summary>
        /// Next serial number for this region, typed as int. The item-card, store and supplier
        /// serial calls return strings instead.
        /// </summary>
        public async Task<WebApiResponse<int>> GetNextSerialNo()
        {
            return await _integrationManager.Get<int>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetNextSerialNo);
        }
        #endregion Recipe

        #region Supplier
        /// <summary>
        /// Unfiltered supplier list.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierModel>>> GetSupplier()
        {
            return await _integrationManager.Get<IList<SupplierModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.Supplier);
        }

        /// <summary>
        /// One supplier by key.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> GetSupplier(object key)
        {
            return await _integrationManager.Get<SupplierModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.Supplier
                   , key);
        }

        /// <summary>
        /// Paged supplier search. It posts a SupplierSearch and receives one PagingResult page.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SupplierModel>>> GetSupplier(SupplierSearch searchModel)
        {
            return await _integrationManager.Post<SupplierSearch, PagingResult<SupplierModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.GetSupplierSearch
                  , searchModel);
        }

        /// <summary>
        /// Posts a new supplier and returns it as stored.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> AddSupplier(SupplierModel model)
        {
            return await _integrationManager.Post<SupplierModel, SupplierModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.Supplier
                  , model);
        }

        /// <summary>
        /// Updates the supplier identified by model.SupplierCode.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> EditSupplier(SupplierModel model, object key)
        {
            return await _integrationManager.Put<SupplierModel, SupplierModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.Supplier
                  , model
                  , model.SupplierCode);
        }

        /// <summary>
        /// Deletes a supplier by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveSupplier(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.Supplier
                 , key);
        }
        /// <summary>
        /// Next supplier serial number, returned as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSupplierSerialNo()
        {
            return await _integrationManager.Get<string>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetNextSupplierSerialNo);
        }
        /// <summary>
        /// Chart-of-accounts entries for a category, typed as AccountsChartListModel from the GL
        /// models. The nullable CategoryCode is sent as "categoryCode" even when it is null.
        /// </summary>
        public async Task<WebApiResponse<IList<AccountsChartListModel>>> GetAccountsChartNotMainByCategoryCode(int? CategoryCode)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"categoryCode", CategoryCode}
            };

            return await _integrationManager.Get<IList<AccountsChartListModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetAccountsChartNotMainByCategoryCode
                   ,param);
        }
        #endregion Supplier

        #region TransactionType
        /// <summary>
        /// Paged read for transaction types, posting a QuickSearchModel like the other _Read
        /// methods.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<TransactionTypeModel>>> GetTransactionType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<TransactionTypeModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.GetTransactionType_Read
                  , search);
        }
        /// <summary>
        /// The optional isNeedApprove filter defaults to null. The "isNeedApprove" entry is added
        /// in every case, so an omitted argument is sent as a null value rather than left out of
        /// the dictionary.
        /// </summary>
        public async Task<WebApiResponse<IList<TransactionTypeModel>>> GetTransactionType(bool? isNeedApprove = null)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"isNeedApprove", isNeedApprove}
            };
            return await _integrationManager.Get<IList<TransactionTypeModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.TransactionType
                   , param);
        }

        /// <summary>
        /// One transaction type by key, on the same endpoint as the filtered list.
        /// </summary>
        public async Task<WebApiResponse<TransactionTypeModel>> GetTransactionType(object key)
        {
            return await _integrationManager.Get<TransactionTypeModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.TransactionType
                   , key);
        }

        /// <summary>
        /// Posts a new transaction type.
        /// </summary>
        public async Task<WebApiResponse<TransactionTypeModel>> AddTransactionType(TransactionTypeModel model)
        {
            return await _integrationManager.Post<TransactionTypeModel, TransactionTypeModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.TransactionType
                  , model);
        }

        /// <summary>
        /// Updates the type identified by model.TransactionTypeCode.
        /// </summary>
        public async Task<WebApiResponse<TransactionTypeModel>> EditTransactionType(TransactionTypeModel model, object key)
        {
            return await _integrationManager.Put<TransactionTypeModel, TransactionTypeModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.TransactionType
                  , model
                  , model.TransactionTypeCode);
        }

        /// <summary>
        /// Deletes a transaction type by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveTransactionType(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.TransactionType
                 , key);
        }

        /// <summary>
        /// Indicator-type lookup list from the StaticListsGetIndicatorType endpoint. Items are
        /// generic LookupModel values.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetIndicatorType()
        {
            return await _integrationManager.Get<IList<LookupModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.StaticListsGetIndicatorType);
        }

        /// <summary>
        /// Shown-price-type lookup list, also returned as LookupModel items.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetShownPriceType()
        {
            return await _integrationManager.Get<IList<LookupModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetShownPriceType);
        }
        #endregion TransactionType

        #region StoreUserPrivilgeStore
        /// <summary>
        /// Saves a user's store privileges in one Put. The whole list is the body and userCode is
        /// the record key, so every row for that user travels in a single request.
        /// </summary>
        public async Task<WebApiResponse<List<StoreUserPrivilegeModel>>> SaveStoreUserPrivilege(List<StoreUserPrivilegeModel> model, int userCode)
        {
            return await _integrationManager.Put<List<StoreUserPrivilegeModel>, List<StoreUserPrivilegeModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.StoreUserPrivilege
                 , model ,userCode);
        }
        /// <summary>
        /// Ids of the stores recorded for a user, sent as "userCode" and returned as a list of
        /// ints.
        /// </summary>
        public async Task<WebApiResponse<List<int>>> GetStoreIdz(int userCode)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"userCode", userCode}
            };

            return await _integrationManager.Get<List<int>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetUserPrivilegeStoreIdz
                   , param);
        }
        #endregion StoreUserPrivilgeStore

        #region TransactionTypeUserPrivilege
        /// <summary>
        /// Same shape as the store-privilege save: the full list of transaction-type privileges is
        /// the body and userCode is the key for one Put.
        /// </summary>
        public async Task<WebApiResponse<List<TransactionTypeUserPrivilegeModel>>> SaveTransactionTypePrivilege(List<TransactionTypeUserPrivilegeModel> model, int userCode)
        {
            return await _integrationManager.Put<List<TransactionTypeUserPrivilegeModel>, List<TransactionTypeUserPrivilegeModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.TransactionTypeUserPrivilege
                 , model, userCode);
        }
        /// <summary>
        /// Privilege record for one user and one transaction type. Both values go as named entries,
        /// "userCode" and "transactionTypeCode".
        /// </summary>
        public async Task<WebApiResponse<TransactionTypeUserPrivilegeModel>> GetTransactionTypeUserPrivilege(int transactionTypeCode, int userCode)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"userCode", userCode},
                {"transactionTypeCode", transactionTypeCode}
            };

            return await _integrationManager.Get<TransactionTypeUserPrivilegeModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetTransactionTypeUserPrivilege
                   , param);
        }
        /// <summary>
        /// Reads from the same TransactionTypeUserPrivilege endpoint that
        /// SaveTransactionTypePrivilege writes to. It passes userCode directly as the key instead
        /// of as a named value.
        /// </summary>
        public async Task<WebApiResponse<IList<TransactionTypeModel>>> TransactionTypePrivilege(int userCode)
        {
            return await _integrationManager.Get<IList<TransactionTypeModel>>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
              , ApiEndPoints.TransactionTypeUserPrivilege
              , userCode);
        }
        /// <summary>
        /// Transaction types for a user from the GetTransactionTypeByUser endpoint. Here userCode
        /// is sent as the named value "userCode", not as a key.
        /// </summary>
        public async Task<WebApiResponse<IList<TransactionTypeModel>>> GetTransactionTypeByUser(int userCode)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                {"userCode", userCode}
            };

            return await _integrationManager.Get<IList<TransactionTypeModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetTransactionTypeByUser
                   , param);
        }
        #endregion TransactionTypeUserPrivilege

        #region StoreTransaction

        /// <summary>
        /// Every store-transaction master record, unfiltered.
        /// </summary>
        public async Task<WebApiResponse<IList<StoreTransactionMasterModel>>> GetStoreTransaction()
        {
            return await _integrationManager.Get<IList<StoreTransactionMasterModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.StoreTransaction);
        }

        /// <summary>
        /// Transaction list from the GetAllTransactionWithOutRequest endpoint. No arguments are
        /// sent.
        /// </summary>
        public async Task<WebApiResponse<IList<StoreTransactionMasterModel>>> GetAllTransactionWithOutRequest()
        {
            return await _integrationManager.Get<IList<StoreTransactionMasterModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetAllTransactionWithOutRequest);
        }

        /// <summary>
        /// One store-transaction master by key.
        /// </summary>
        public async Task<WebApiResponse<StoreTransactionMasterModel>> GetStoreTransaction(object key)
        {
            return await _integrationManager.Get<StoreTransactionMasterModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.StoreTransaction
                   , key);
        }

        /// <summary>
        /// Paged transaction search. It posts a SearchStoreTransactionModel to the
        /// SearchStoreTransaction endpoint.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<StoreTransactionMasterModel>>> GetStoreTransaction(SearchStoreTransactionModel searchModel)
        {
            return await _integrationManager.Post<SearchStoreTransactionModel, PagingResult<StoreTransactionMasterModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.SearchStoreTransaction
                 , searchModel);
        }

        /// <summary>
        /// Posts a new store transaction and returns the master model as stored.
        /// </summary>
        public async Task<WebApiResponse<StoreTransactionMasterModel>> AddStoreTransaction(StoreTransactionMasterModel model)
        {
            return await _integrationManager.Post<StoreTransactionMasterModel, StoreTransactionMasterModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.StoreTransaction
                  , model);
        }

        /// <summary>
        /// Updates the transaction identified by model.StoreTransactionMasterCode, sending the
        /// whole master model as the body.
        /// </summary>
        public async Task<WebApiResponse<StoreTransactionMasterModel>> EditStoreTransaction(StoreTransactionMasterModel model, object key)
        {
            return await _integrationManager.Put<StoreTransactionMasterModel, StoreTransactionMasterModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.StoreTransaction
                  , model , model.StoreTransactionMasterCode);
        }

        /// <summary>
        /// Posts a signature model to its own endpoint. The reply is typed as the full
        /// StoreTransactionMasterModel rather than the signature.
        /// </summary>
        public async Task<WebApiResponse<StoreTransactionMasterModel>> SaveStoreTransactionSignature(StoreTransactionSignatureModel model)
        {
            return await _integrationManager.Post<StoreTransactionSignatureModel, StoreTransactionMasterModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.SaveStoreTransactionSignature
                  , model );
        }

        /// <summary>
        /// Deletes a store transaction by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveStoreTransaction(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.StoreTransaction
                 , key);
        }

        /// <summary>
        /// Next transaction serial for one store and transaction type pair. Both codes are sent as
        /// named values and the result is an int.
        /// </summary>
        public async Task<WebApiResponse<int>> GetTransactionSerialNo(int storeCode, int transactionTypeCode)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "storeCode", storeCode }
                , { "transactionTypeCode", transactionTypeCode }
            };
            return await _integrationManager.Get<int>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetStoreTransactionSerialNo
                   , param);
        }

        /// <summary>
        /// Item balance for one store, item and unit as of a date, optionally narrowed to one
        /// expire date. Both dates are sent as strings in the fixed pattern, and the balance comes
        /// back as a double.
        /// </summary>
        public async Task<WebApiResponse<double>> GetTransactionItemBalance(int storeCode, int itemCode, int itemUnit, DateTime transactionDate, DateTime? expireDate)
        {
            // The transaction date is always formatted, since it is not nullable.
            string transDate = transactionDate.ToString(_dateTimeFormat);
            // Starts as null so the "expireDate" entry holds null when no expire date is given.
            // The entry is still added to the dictionary.
            string strExpireDate = null;
            // Formatting happens only when a value exists. GetValueOrDefault is then the same as
            // Value.
            if (expireDate.HasValue)
                strExpireDate= expireDate.GetValueOrDefault().ToString(_dateTimeFormat); 

            // Keys sent to the endpoint: storeCode, itemCode, itemUnit, transactionDate,
            // expireDate. The date entries hold the formatted strings, not DateTime values.
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "storeCode", storeCode}
                , { "itemCode", itemCode }
                , { "itemUnit", itemUnit}
                , { "transactionDate", transDate }
                , { "expireDate", strExpireDate }
            };
            return await _integrationManager.Get<double>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetTransactionItemBalance
                   , param);
        }

        /// <summary>
        /// Weighted average cost for one store, item and unit as of a date, returned as a double.
        /// It takes no expire date, unlike the balance call.
        /// </summary>
        public async Task<WebApiResponse<double>> GetItemWeightedAverageCost(int storeCode, int itemCode, int itemUnit, DateTime transactionDate)
        {
            // Converted with the shared pattern so this date is sent in the same form as the other
            // date parameters.
            string transDate = transactionDate.ToString(_dateTimeFormat);

            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "storeCode", storeCode }
                , { "itemCode", itemCode }
                , { "itemUnit", itemUnit }
                , { "transactionDate", transDate }
            };

            return await _integrationManager.Get<double>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemWeightedAverageCost
                   , param);
        }
 

        /// <summary>
        /// Expire dates still available for an item in a store as of a date. No unit is sent, and
        /// the answer is a list of DateTime.
        /// </summary>
        public async Task<WebApiResponse<List<DateTime>>> GetItemAvailableExpireDates(int storeCode, int itemCode, DateTime transactionDate)
        {
            string transDate = transactionDate.ToString(_dateTimeFormat);

            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "storeCode", storeCode }
                , { "itemCode", itemCode }
                , { "transactionDate", transDate }
            };
            return await _integrationManager.Get<List<DateTime>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemAvailableExpireDates
                   , param);
        }

        /// <summary>
        /// Balances of store transactions linked to one purchases order, keyed by
        /// "purchasesOrderCode".
        /// </summary>
        public async Task<WebApiResponse<IList<StoreTransactionsBalanceByPurchasesOrderModel>>> GetStoreTransactionsBalanceByPurchasesOrderCode(int purchasesOrderCode)
        {
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "purchasesOrderCode", purchasesOrderCode }
            };

            return await _integrationManager.Get<IList<StoreTransactionsBalanceByPurchasesOrderModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetStoreTransactionsBalanceByPurchasesOrderCode
                   , param);
        }
        #endregion StoreTransaction

        #region Stocktaking

        /// <summary>
        /// Paged stocktaking search. It posts a SearchStockTakingModel to the endpoint named
        /// Get_read.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<StocktakingMasterModel>>> GetStocktaking(SearchStockTakingModel search)
        {
            return await _integrationManager.Post<SearchStockTakingModel, PagingResult<StocktakingMasterModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.Get_read
                  , search);
        }


        /// <summary>
        /// Unpaged stocktaking list filtered by optional store, optional date and a quick-search
        /// pair. All four entries are always sent, with nulls for filters that are not given.
        /// </summary>
        public async Task<WebApiResponse<IList<StocktakingMasterModel>>> GetStocktaking(int? storeCode, DateTime? stocktakingDate, bool isQuickSearch, string srchQuickSearch)
        {
            // Stays null unless a date is supplied, so an absent date reaches the dictionary as
            // null.
            string strStocktakingDate = null;

            if (stocktakingDate.HasValue)
                strStocktakingDate = stocktakingDate.GetValueOrDefault().ToString(_dateTimeFormat);

            // isQuickSearch is sent as a plain bool next to the srchQuickSearch text. The text is
            // passed as given, including null.
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "storeCode", storeCode}
                , { "stocktakingDate", strStocktakingDate }
                , { "isQuickSearch", isQuickSearch }
                , { "srchQuickSearch", srchQuickSearch }
            };
            return await _integrationManager.Get<IList<StocktakingMasterModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.Stocktaking
                   , param);
        } 

        /// <summary>
        /// Items to count in a stocktaking for one store and date. They can be narrowed by optional
        /// nature, category, group and type codes, each sent as null when not used.
        /// </summary>
        public async Task<WebApiResponse<IList<StocktakingDetailModel>>> GetItems(int storeCode, DateTime stocktakingDate, int? itemNatureCode, int? itemCategoryCode, int? itemGroupCode, int? itemTypeCode)
        {
            // The date is required here, so it is always formatted with the shared pattern.
            string strStocktakingDate = stocktakingDate.ToString(_dateTimeFormat);
          
            // Six named entries. Only storeCode and stocktakingDate always hold values, while the
            // four nullable codes may be null.
            IDictionary<string, object> param = new Dictionary<string, object>()
            {
                { "storeCode", storeCode}
                , { "stocktakingDate", strStocktakingDate}
                , { "itemNatureCode", itemNatureCode}
                , { "itemCategoryCode", itemCategoryCode}
                , { "itemGroupCode", itemGroupCode}
                , { "itemTypeCode", itemTypeCode}
            };
            return await _integrationManager.Get<IList<StocktakingDetailModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.GetItemsStocktaking
                   , param);
        }

        /// <summary>
        /// One stocktaking master by key, on the Stocktaking endpoint.
        /// </summary>
        public async Task<WebApiResponse<StocktakingMasterModel>> GetStocktaking(object key)
        {
            return await _integrationManager.Get<StocktakingMasterModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.Stocktaking
                   , key);
        }

        /// <summary>
        /// Posts a new stocktaking master.
        /// </summary>
        public async Task<WebApiResponse<StocktakingMasterModel>> AddStocktaking(StocktakingMasterModel model)
        {
            return await _integrationManager.Post<StocktakingMasterModel, StocktakingMasterModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.Stocktaking
                  , model);
        }

        /// <summary>
        /// Updates the stocktaking identified by model.StocktakingMasterCode.
        /// </summary>
        public async Task<WebApiResponse<StocktakingMasterModel>> EditStocktaking(StocktakingMasterModel model, object key)
        {
            return await _integrationManager.Put<StocktakingMasterModel, StocktakingMasterModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.Stocktaking
                  , model
                  , model.StocktakingMasterCode);
        }

        /// <summary>
        /// Deletes a stocktaking by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveStocktaking(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.Stocktaking
                 , key);
        }
        #endregion Stocktaking

        #region FinancialBranch
        /// <summary>
        /// Paged financial-branch read, posting a QuickSearchModel to FinancialBranch_Read.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<FinancialBranchModel>>> GetFinancialBranch_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<FinancialBranchModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.FinancialBranch_Read
                  , search);
        }

        /// <summary>
        /// Unfiltered list of financial branches.
        /// </summary>
        public async Task<WebApiResponse<IList<FinancialBranchModel>>> GetFinancialBranch()
        {
            return await _integrationManager.Get<IList<FinancialBranchModel>>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.FinancialBranch);
        }

        /// <summary>
        /// One financial branch by key.
        /// </summary>
        public async Task<WebApiResponse<FinancialBranchModel>> GetFinancialBranch(object key)
        {
            return await _integrationManager.Get<FinancialBranchModel>(
                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                   , ApiEndPoints.FinancialBranch
                   , key);
        }

        /// <summary>
        /// Posts a new financial branch.
        /// </summary>
        public async Task<WebApiResponse<FinancialBranchModel>> AddFinancialBranch(FinancialBranchModel model)
        {
            return await _integrationManager.Post<FinancialBranchModel, FinancialBranchModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.FinancialBranch
                  , model);
        }

        /// <summary>
        /// Updates the branch identified by model.FinancialBranchCode.
        /// </summary>
        public async Task<WebApiResponse<FinancialBranchModel>> EditFinancialBranch(FinancialBranchModel model, object key)
        {
            return await _integrationManager.Put<FinancialBranchModel, FinancialBranchModel>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                  , ApiEndPoints.FinancialBranch
                  , model
                  , model.FinancialBranchCode);
        }

        /// <summary>
        /// Deletes a financial branch by key and returns the server's bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveFinancialBranch(object key)
        {
            return await _integrationManager.Delete<bool>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP)
                 , ApiEndPoints.FinancialBranch
                 , key);
        }
        #endregion FinancialBranch
    }
}
