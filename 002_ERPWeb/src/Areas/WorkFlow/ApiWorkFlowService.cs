/*
 * Routes the web app's workflow, inventory, request and scholarship calls to remote APIs and
 * returns each reply wrapped in a WebApiResponse. Every method takes the same path: it reads the
 * current user's client, looks up a base address for either the Workflow or the Personal API, and
 * picks a relative route, mostly from ApiEndPoints. It then hands the address, route and any key,
 * query values or body to the integration manager's Get, Post, Put or Delete. The only state the
 * methods share is that manager. The base address is looked up again on each call, so no call
 * depends on an earlier one.
 */
using Models.ERP.INV;
using ERPWeb.Helper;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        /// <summary>
        /// Month-first pattern with a 24-hour clock and seconds, as in 04/03/2024 14:05:09 for five
        /// past two in the afternoon on the third of April.
        /// </summary>
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        /// <summary>
        /// Every method sends its call through this manager. The property is public and settable,
        /// so each call uses whichever manager is assigned at the moment it runs, not necessarily
        /// the one given to the constructor.
        /// </summary>
        public IIntegrationManager _integrationManager { get; set; }
        /// <summary>
        /// Only the integration manager is kept. The header data argument is not read here.
        /// </summary>
        public ApiWorkFlowService(IIntegrationManager integrationManager, HeaderData headerDat)
        {
            _integrationManager = integrationManager;
        }

        //Common
        public async Task<WebApiResponse<bool>> GetTrueFromApi()
        {
            // The base address is looked up on every call rather than cached, so a change of
            // current user or client takes effect on the next call. This one uses the Personal
            // API, unlike the inventory methods that follow.
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);

            // A literal route, the only one in this class not taken from ApiEndPoints.
            var uri = "WfCommon/GetTrue";
            return await _integrationManager.Get<bool>(url, uri, true);
        }
        //InventoryAPI
        #region Inventory API 24-06-2023
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetItemCard()
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.ItemCard;
            return await _integrationManager.Get<IList<ItemCardModel>>(url, uri, true);
        }

        /// <summary>
        /// Each filter is nullable, and the values go into the dictionary as they are, nulls
        /// included. What the integration manager does with a null entry decides whether an unset
        /// filter is dropped or sent.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemCardModel>>> GetItemCarForRequest(int? srchNatureItemCode, int? srchItemCategoryCode, int? srchItemGroupCode, int? srchItemTypeCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.GetItemCarForRequest;
            var dict = new Dictionary<string, object>
            {
                {"srchNatureItemCode", srchNatureItemCode },
                {"srchItemCategoryCode", srchItemCategoryCode },
                {"srchItemGroupCode", srchItemGroupCode },
                {"srchItemTypeCode", srchItemTypeCode }
            };
            // The dictionary overload of Get carries named query values, while the object-key
            // overload used by the single-record getters names one record.
            return await _integrationManager.Get<IList<ItemCardModel>>(url, uri, dict, true);
        }

        /// <summary>
        /// Overload pair: the parameterless form fetches the whole unit list from the route, and
        /// the object-key form below fetches one unit from the same route.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemUnitModel>>> GetItemUnit()
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.ItemUnit;
            return await _integrationManager.Get<IList<ItemUnitModel>>(url, uri, true);
        }

        /// <summary>
        /// The key is typed object, so any value, even an int meant for another overload, binds
        /// here if no closer match exists.
        /// </summary>
        public async Task<WebApiResponse<ItemUnitModel>> GetItemUnit(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.ItemUnit;
            return await _integrationManager.Get<ItemUnitModel>(url, uri, key, true);
        }

        public async Task<WebApiResponse<ItemCardModel>> GetItemCard(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.ItemCard;
            return await _integrationManager.Get<ItemCardModel>(url, uri, key, true);
        }

        /// <summary>
        /// Returns the units belonging to one item card, matched through the itemCardCode query
        /// value rather than a route key.
        /// </summary>
        public async Task<WebApiResponse<IList<ItemUnitModel>>> GetItemUnitByCard(int itemCardCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.GetItemUnitByCard;
            var dict = new Dictionary<string, object>
            {
                {"itemCardCode", itemCardCode}

            };
            return await _integrationManager.Get<IList<ItemUnitModel>>(url, uri, dict, true);
        }

        #region Store API

        /// <summary>
        /// Both Store overloads share one route. Calling with no argument lists all stores, and
        /// calling with a key returns one.
        /// </summary>
        public async Task<WebApiResponse<IList<StoreModel>>> GetStore()
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.Store;
            return await _integrationManager.Get<IList<StoreModel>>(url, uri, true);
        }

        public async Task<WebApiResponse<StoreModel>> GetStore(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.Store;
            return await _integrationManager.Get<StoreModel>(url, uri, key, true);
        }

        /// <summary>
        /// Sends a user code and gets back a flat list of store ids. GetStoreUserIdz below goes the
        /// other way, from a store code to a list of ids.
        /// </summary>
        public async Task<WebApiResponse<List<int>>> GetStoreIdz(int userCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.GetUserPrivilegeStoreIdz;
            var dict = new Dictionary<string, object>
            {
                { "userCode", userCode},
            };
            return await _integrationManager.Get<List<int>>(url, uri, dict, true);
        }

        /// <summary>
        /// Mirror of GetStoreIdz: the lookup value is the store code, so a caller with a store in
        /// hand gets the related user ids.
        /// </summary>
        public async Task<WebApiResponse<List<int>>> GetStoreUserIdz(int storeCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.GetStoreUserIdz;
            var dict = new Dictionary<string, object>
            {
                { "storeCode", storeCode},
            };
            return await _integrationManager.Get<List<int>>(url, uri, dict, true);
        }
        #endregion

        #region Store Transaction API

        public async Task<WebApiResponse<TransactionTypeModel>> GetTransactionType(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.TransactionType;
            return await _integrationManager.Get<TransactionTypeModel>(url, uri, key, true);
        }

        /// <summary>
        /// Both codes are sent as named query values, so their order in the dictionary does not
        /// matter. The reply describes the privilege for that one user and transaction type pair.
        /// </summary>
        public async Task<WebApiResponse<TransactionTypeUserPrivilegeModel>> GetTransactionTypeUserPrivilege(int transactionTypeCode, int userCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.GetTransactionTypeUserPrivilege;
            var dict = new Dictionary<string, object>
            {
                { "userCode", userCode},
                { "transactionTypeCode", transactionTypeCode},
            };
            return await _integrationManager.Get<TransactionTypeUserPrivilegeModel>(url, uri, dict, true);
        }

        /// <summary>
        /// The serial number depends on the store and transaction type together. For the same
        /// store, a different transaction type code is a separate request and may return a
        /// different number.
        /// </summary>
        public async Task<WebApiResponse<int>> GetTransactionSerialNo(int storeCode, int transactionTypeCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.GetStoreTransactionSerialNo;
            var dict = new Dictionary<string, object>
            {
                { "storeCode", storeCode},
                { "transactionTypeCode", transactionTypeCode}
            };
            return await _integrationManager.Get<int>(url, uri, dict, true);
        }

        /// <summary>
        /// Unlike most getters here, this Post call has no trailing true argument, so it relies on
        /// whatever default the manager's overload sets for that parameter. The reply is the saved
        /// master model, which may carry values the server filled in.
        /// </summary>
        public async Task<WebApiResponse<StoreTransactionMasterModel>> AddStoreTransaction(StoreTransactionMasterModel model)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.StoreTransaction;
            return await _integrationManager.Post<StoreTransactionMasterModel, StoreTransactionMasterModel>(url, uri, model);
        }

        /// <summary>
        /// The PUT key is model.StoreTransactionMasterCode and the key argument is not read.
        /// Callers must set that code on the model, or the edit goes to whatever record the model's
        /// code names.
        /// </summary>
        public async Task<WebApiResponse<StoreTransactionMasterModel>> EditStoreTransaction(StoreTransactionMasterModel model, object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.StoreTransaction;
            return await _integrationManager.Put<StoreTransactionMasterModel, StoreTransactionMasterModel>(url, uri, model, model.StoreTransactionMasterCode);
        }

        /// <summary>
        /// A plain object key picks this overload, while a SearchStoreTransactionModel argument
        /// picks the more specific search overload below.
        /// </summary>
        public async Task<WebApiResponse<StoreTransactionMasterModel>> GetStoreTransaction(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.StoreTransaction;
            return await _integrationManager.Get<StoreTransactionMasterModel>(url, uri, key, true);
        }

        /// <summary>
        /// The search criteria travel in the POST body. This route returns one page with paging
        /// data, while GetStoreTransaction(search) below posts the same model with the same flags
        /// to another route and gets the full matching list.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<StoreTransactionMasterModel>>> GetStoreTransactionPaged(SearchStoreTransactionModel searchModel)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.SearchStoreTransaction;
            return await _integrationManager.Post<SearchStoreTransactionModel, PagingResult<StoreTransactionMasterModel>>(url, uri, searchModel, true, true, false, null);
        }

        /// <summary>
        /// Same criteria and flags as the paged search, but the result is an unpaged list, so its
        /// size is bounded only by the server.
        /// </summary>
        public async Task<WebApiResponse<IList<StoreTransactionMasterModel>>> GetStoreTransaction(SearchStoreTransactionModel searchModel)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.SearchStoreTransactionList;
            return await _integrationManager.Post<SearchStoreTransactionModel, IList<StoreTransactionMasterModel>>(url, uri, searchModel, true, true, false, null);
        }
        /// <summary>
        /// Posts only the signature model but receives the whole master transaction, so the caller
        /// can refresh its view from the reply without a second fetch.
        /// </summary>
        public async Task<WebApiResponse<StoreTransactionMasterModel>> SaveStoreTransactionSignature(StoreTransactionSignatureModel model)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow);
            var uri = ApiEndPoints.SaveStoreTransactionSignature;
            return await _integrationManager.Post<StoreTransactionSignatureModel, StoreTransactionMasterModel>(url, uri, model, true);
        }

        #endregion

        #endregion
        // Requests
        public async Task<WebApiResponse<PagingResult<NewSectionDepartRequestPutPutGridModel>>> GetSearchNewSectionDepartRequest(RequestSearch searchModel)
        {
            // The request section switches to the Personal API. Search criteria go in the POST
            // body and come back as one page of grid rows.
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.SearchNewSectionDepartRequest;
            return await _integrationManager.Post<RequestSearch, PagingResult<NewSectionDepartRequestPutPutGridModel>>(url, uri, searchModel, true);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetNewSectionDepartRequest(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.NewSectionDepartRequest;
            return await _integrationManager.Get<ApiMasterRequestsModel>(url, uri, key, true);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddNewSectionDepartRequest(ApiMasterRequestsModel model)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.NewSectionDepartRequest;
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(url, uri, model, true);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditNewSectionDepartRequest(ApiMasterRequestsModel model, object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.NewSectionDepartRequest;
            // The PUT key comes from model.MasterRequestCode and the key argument is not read, so
            // callers must set MasterRequestCode on the model before editing.
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(url, uri, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Deletes by route key and returns the server's boolean result. The result is read from
        /// the reply, not inferred from the HTTP status here.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveNewSectionDepartRequest(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.NewSectionDepartRequest;
            return await _integrationManager.Delete<bool>(url, uri, key, true);
        }


        /// <summary>
        /// The int id is passed as the route key, and with no trailing true argument the manager's
        /// default for that parameter applies, unlike GetNewSectionDepartRequest above.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetNewSectionDepartRequestDetails(int id)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.NewSectionDepartRequestGetDetails;
            return await _integrationManager.Get<ApiMasterRequestsModel>(url, uri, id);
        }

        // get  records section and department without signatures
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetNewSectionDepartWithOutSigById(object key)
        {
            // Same return type as GetNewSectionDepartRequest, but a different route, which the
            // comment above describes as leaving out signatures.
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.GetNewSectionDepartWithOutSigById;
            return await _integrationManager.Get<ApiMasterRequestsModel>(url, uri, key, true);
        }

        // Requests
        public async Task<WebApiResponse<PagingResult<ChangeSectionDepartRequestOutPutGridModel>>> GetSearchChangeSectionDepartRequest(RequestSearch searchModel)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.SearchChangeSectionDepartRequest;
            // Mirrors the new section search: the criteria go in the body, and a page of
            // change-request grid rows comes back.
            return await _integrationManager.Post<RequestSearch, PagingResult<ChangeSectionDepartRequestOutPutGridModel>>(url, uri, searchModel, true);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetChangeSectionDepartRequest(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.ChangeSectionDepartRequest;
            return await _integrationManager.Get<ApiMasterRequestsModel>(url, uri, key, true);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddChangeSectionDepartRequest(ApiMasterRequestsModel model)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.ChangeSectionDepartRequest;
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(url, uri, model, true);
        }

        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditChangeSectionDepartRequest(ApiMasterRequestsModel model, object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.ChangeSectionDepartRequest;
            // As with new section requests, the record edited is the one named by
            // model.MasterRequestCode, not by the key argument.
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(url, uri, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Deletes a change request by route key. It shares the ChangeSectionDepartRequest route
        /// with the get, add and edit calls, and only the HTTP verb tells them apart.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveChangeSectionDepartRequest(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.ChangeSectionDepartRequest;
            return await _integrationManager.Delete<bool>(url, uri, key, true);
        }

        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetChangeSectionDepartRequestDetails(int id)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.ChangeSectionDepartRequestGetDetails;
            // As with the new section details call, the id is the route key and the trailing
            // argument is left at the manager's default.
            return await _integrationManager.Get<ApiMasterRequestsModel>(url, uri, id);
        }
        // get  records change section and department without signatures
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetChangeSectionDepartWithOutSigById(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.GetChangeSectionDepartWithOutSigById;
            return await _integrationManager.Get<ApiMasterRequestsModel>(url, uri, key, true);
        }

        public async Task<WebApiResponse<List<ApiMasterRequestsSignatureModel>>> GetBranchRequestSignaturesByUser(RequestSearch searchModel)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.GetBranchRequestSignaturesByUser;
            // Returns a plain list, not a page, so every matching signature comes back in one
            // reply.
            return await _integrationManager.Post<RequestSearch, List<ApiMasterRequestsSignatureModel>>(url, uri, searchModel, true);
        }

        /// <summary>
        /// Both ids are sent as named query values. The result is one request model for that
        /// request and branch pair.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetRequestWithBusinessDetails(int requestId, int branchId)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.GetRequestWithBusiness;
            var dict = new Dictionary<string, object>
            {
                { "requestId", requestId},
                { "branchId", branchId},
            };
            return await _integrationManager.Get<ApiMasterRequestsModel>(url, uri, dict, true);

        }

        /// <summary>
        /// The return type is written Models.Personal.EmployeeModel, and the alias at the top of
        /// the namespace makes Models mean the root namespace. The model goes in the body, with no
        /// trailing true argument.
        /// </summary>
        public async Task<WebApiResponse<List<Models.Personal.EmployeeModel>>> CancelRequest(ApiMasterRequestsModel model)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.CancelRequest;
            return await _integrationManager.Post<ApiMasterRequestsModel, List<Models.Personal.EmployeeModel>>(url, uri, model);
        }

        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>>> GetRequestSignaturesByUser(RequestSearch searchModel)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.GetRequestSignaturesByUser;
            // Paged counterpart of GetBranchRequestSignaturesByUser: same body type, a different
            // route, and a PagingResult in place of a flat list.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsSignatureModel>>(url, uri, searchModel, true);
        }

        /// <summary>
        /// Posts one signature and gets back an int from the server.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveSignature(ApiMasterRequestsSignatureModel Model)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.SaveSignature;
            return await _integrationManager.Post<ApiMasterRequestsSignatureModel, int>(url, uri, Model, true);
        }

        public async Task<WebApiResponse<List<ApiMasterRequestsSignatureModel>>> GetMasterRequestsSignatures(int id)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.GetMasterRequestsSignatures;
            // Lists every signature on one request, with the request id passed as the route key.
            return await _integrationManager.Get<List<ApiMasterRequestsSignatureModel>>(url, uri, id, true);
        }
        /// <summary>
        /// The request code is sent as the query value masterRequestCode. The reply is a single
        /// boolean.
        /// </summary>
        public async Task<WebApiResponse<bool>> CheckHaveAnySignatureDone(int masterRequestCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.CheckHaveAnySignatureDone;
            var dic = new Dictionary<string, object>
            {
                { "masterRequestCode", masterRequestCode},
            };
            return await _integrationManager.Get<bool>(url, uri, dic, true);
        }
        // get  Signatures Has request Done     
        public async Task<WebApiResponse<ApiMasterRequestsSignatureModel>> GetPreviousSignatureDone(int masterRequestCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.GetMasterRequestsPrevSignaturesById;
            var dic = new Dictionary<string, object>
            {
                { "masterRequestCode", masterRequestCode},
            };
            return await _integrationManager.Get<ApiMasterRequestsSignatureModel>(url, uri, dic, true);
        }
        /// <summary>
        /// Posts with a null body, so everything the server needs travels in the dictionary. The
        /// query name is id, not masterRequestCode as in the two calls above, so renaming it would
        /// change what the server receives.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAndAddSignature(int masterRequestCode)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.RemoveAndAddSignature;
            var dic = new Dictionary<string, object>
            {
                { "id", masterRequestCode},
            };
            return await _integrationManager.Post<object, bool>(url, uri, null, dic, true);
        }

        #region ScholarshipType


        /// <summary>
        /// Scholarship types come from the Personal API. This overload lists them all, and the key
        /// overload below fetches one from the same route.
        /// </summary>
        public async Task<WebApiResponse<IList<ScholarshipTypeModel>>> GetScholarshipType()
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.ScholarshipType;
            return await _integrationManager.Get<IList<ScholarshipTypeModel>>(url, uri, true);
        }

        public async Task<WebApiResponse<ScholarshipTypeModel>> GetScholarshipType(object key)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.ScholarshipType;
            return await _integrationManager.Get<ScholarshipTypeModel>(url, uri, key, true);
        }

        /// <summary>
        /// Posts the new type and gets back the stored model. Like AddStoreTransaction, it leaves
        /// the trailing argument at the manager's default.
        /// </summary>
        public async Task<WebApiResponse<ScholarshipTypeModel>> AddScholarshipType(ScholarshipTypeModel model)
        {
            var url = CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Personal);
            var uri = ApiEndPoints.ScholarshipType;
            return await _integrationManager.Post<ScholarshipTypeModel, ScholarshipTypeModel>(url, uri, model);
        }

        #endregion
    }
}
