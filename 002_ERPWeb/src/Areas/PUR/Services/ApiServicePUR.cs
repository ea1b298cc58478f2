/*
 * Thin client for the remote purchasing API, grouped by entity: purchases settings, payment terms,
 * purchase costs, quotations and purchase orders. Each method resolves the base address from the
 * signed-in user's client and hands the call to the injected IIntegrationManager, returning its
 * WebApiResponse unchanged. The HTTP verb selects the operation on a shared endpoint: Get for list
 * or key, Post for add, Put for edit, Delete for remove. Paged searches are sent as a Post whose
 * body is the search model. No state is kept between calls apart from the injected manager.
 */
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using ERPWeb.Areas.PUR.IServices;
using Models.Base;
using Models.ERP.PUR;
using Models.ERP.Resources.PUR;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.PUR.Services
{
    using Models = global::Models;
    /// <summary>    
    /// File Name      : ApiServicePUR.cs
    /// Description    : this file to manage API Web Service For PUR 
    /// </summary> 
    public class ApiServicePUR : IApiServicePUR
    {
        /// <summary>
        /// The only collaborator; every method delegates its HTTP call here and adds no checks,
        /// retries or error handling of its own.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        private const string _dateFormat = "MM-dd-yyyy";

        #region constructor
        public ApiServicePUR(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }
        #endregion

        #region Purchases Setting
        /// <summary>
        /// Get Purchases Setting
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesSettingModel>> GetPurchasesSetting()
        {
            // The base address is looked up per call through GetApiByKey, so requests always go to
            // the API registered for the current user's client under the Inventory key. A missing
            // current user or client would fail here, before any request is sent.
            return await _integrationManager.Get<PurchasesSettingModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesSetting);
        }

        /// <summary>
        /// SavePurchasesSetting
        /// Description: Method to call API to save Setting
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesSettingModel>> SavePurchasesSetting(PurchasesSettingModel model)
        {
            // The body is sent to the same endpoint as the Get above; only the verb tells the API
            // to store rather than read the settings.
            return await _integrationManager.Post<PurchasesSettingModel, PurchasesSettingModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesSetting, model);
        }
        #endregion

        #region PaymentTerm
        /// <summary>
        /// GetPaymentTerm_Read
        /// Description : Method to call API to get PaymentTerm List
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PagingResult<PaymentTermModel>>> GetPaymentTerm_Read(QuickSearchModel search)
        {
            // The search criteria travel in a Post body rather than a query string. The API
            // answers with one page of results plus paging data in a PagingResult.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PaymentTermModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPaymentTermPaged, search);
        }

        /// <summary>
        /// Description: Method to call API to get PaymentTerm List
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PaymentTermModel>>> GetPaymentTerm()
        {
            // Without a key this overload asks for the whole collection at the PaymentTerm
            // endpoint.
            return await _integrationManager.Get<IList<PaymentTermModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PaymentTerm);
        }

        /// <summary>
        /// Description: Method to call API to get PaymentTerm by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PaymentTermModel>> GetPaymentTerm(object key)
        {
            // The key is passed to the manager with the same endpoint, so one record is fetched
            // instead of the list.
            return await _integrationManager.Get<PaymentTermModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PaymentTerm, key);
        }

        /// <summary>
        /// AddPaymentTerm
        /// /Description: Method to call API to add PaymentTerm
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PaymentTermModel>> AddPaymentTerm(PaymentTermModel model)
        {
            // The model is posted to the collection endpoint. The returned model is whatever the
            // API sends back after the add, which may include values the API assigns.
            return await _integrationManager.Post<PaymentTermModel, PaymentTermModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PaymentTerm, model);
        }


        /// <summary>
        /// EditPaymentTerm
        /// Description: Method to call API to edit PaymentTerm
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PaymentTermModel>> EditPaymentTerm(PaymentTermModel model, object key = null)
        {
            // The identifier sent with the Put is read from model.PaymentTermCode, so the model
            // must already carry its code when an edit is made.
            return await _integrationManager.Put<PaymentTermModel, PaymentTermModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PaymentTerm, model, model.PaymentTermCode);
        }


        /// <summary>
        /// RemovePaymentTerm
        /// Description: Method to call API to Remove PaymentTerm by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePaymentTerm(object key)
        {
            // The result is a bool from the API, wrapped in the usual WebApiResponse, so callers
            // should check both the call's success and the returned value.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PaymentTerm, key);
        }


        /// <summary>
        /// Description: Method to call API to get PaymentTerm's List
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PaymentTermModel>>> GetPaymentTermList()
        {
            // This list uses its own endpoint, GetPaymentTermList, and not the PaymentTerm
            // collection endpoint above, so the two list calls may return different sets.
            return await _integrationManager.Get<IList<PaymentTermModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPaymentTermList);
        }


        /// <summary>
        /// PaymentTermCheckIfThereIsOtherDefaultItem
        /// Description : Method to call API yo ask if there is other default item
        /// </summary>
        /// <param name="paymentTermCode"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> PaymentTermCheckIfThereIsOtherDefaultItem(int? paymentTermCode)
        {
            // The dictionary keys become named parameters of the request, so "paymentTermCode"
            // must match the parameter name the API expects. A null code is still added as an
            // entry.
            Dictionary<string, object> dic = new Dictionary<string, object>
            {
                {"paymentTermCode",paymentTermCode}
            };
            // The bool answers whether another payment term is already marked as default, given
            // the term being edited.
            return await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PaymentTermCheckIfThereIsOtherDefaultItem, dic);
        }
        #endregion

        #region PurchasesCost
        /// <summary>
        /// Read
        /// Description : Method to call API to get PurchasesCost List
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PagingResult<PurchasesCostModel>>> GetPurchasesCost_Read(QuickSearchModel search)
        {
            // Same paged pattern as payment terms: a Post carrying a QuickSearchModel, answered
            // with a PagingResult page.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PurchasesCostModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPurchasesCostPaged, search);
        }

        /// <summary>
        /// Description: Method to call API to get PurchasesCost List
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PurchasesCostModel>>> GetPurchasesCost()
        {
            // Unkeyed read of the full PurchasesCost collection.
            return await _integrationManager.Get<IList<PurchasesCostModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesCost);
        }

        /// <summary>
        /// Description: Method to call API to get PurchasesCost by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesCostModel>> GetPurchasesCost(object key)
        {
            // Keyed read of one PurchasesCost from the same endpoint as the list.
            return await _integrationManager.Get<PurchasesCostModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesCost, key);
        }

        /// <summary>
        /// AddPurchasesCost
        /// /Description: Method to call API to add PurchasesCost
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesCostModel>> AddPurchasesCost(PurchasesCostModel model)
        {
            // Adds through a Post to the PurchasesCost collection endpoint.
            return await _integrationManager.Post<PurchasesCostModel, PurchasesCostModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesCost, model);
        }


        /// <summary>
        /// EditPurchasesCost
        /// Description: Method to call API to edit PurchasesCost
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesCostModel>> EditPurchasesCost(PurchasesCostModel model, object key = null)
        {
            // The record is identified by model.PurchasesCostCode, so that code must be set on the
            // model before the update is sent.
            return await _integrationManager.Put<PurchasesCostModel, PurchasesCostModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesCost, model, model.PurchasesCostCode);
        }


        /// <summary>
        /// RemovePurchasesCost
        /// Description: Method to call API to Remove PurchasesCost by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePurchasesCost(object key)
        {
            // Delete by key at the PurchasesCost endpoint, returning the API's bool.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesCost, key);
        }


        /// <summary>
        /// Description: Method to call API to get PurchasesCost's List
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PurchasesCostModel>>> GetPurchasesCostList()
        {
            // Separate list endpoint, distinct from the unkeyed Get on PurchasesCost.
            return await _integrationManager.Get<IList<PurchasesCostModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPurchasesCostList);
        }


        /// <summary>
        /// PurchasesCostCheckIfThereIsOtherDefaultItem
        /// Description : Method to call API yo ask if there is other default item
        /// </summary>
        /// <param name="purchasesCostCode"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> PurchasesCostCheckIfThereIsOtherDefaultItem(int? purchasesCostCode)
        {
            // The parameter name "purchasesCostCode" must match the API. This mirrors the
            // payment-term default check.
            Dictionary<string, object> dic = new Dictionary<string, object>
            {
                {"purchasesCostCode",purchasesCostCode}
            };
            return await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesCostCheckIfThereIsOtherDefaultItem, dic);
        }
        #endregion

        #region Purchases Quotation
        /// <summary>
        /// GetPurchasesQuotation
        /// Description : Method to call API to get PurchasesQuotation List
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PagingResult<PurchasesQuotationModel>>> GetPurchasesQuotation(SearchPurchasesQuotationModel search)
        {
            // Quotation search uses its own model, SearchPurchasesQuotationModel, posted to the
            // read endpoint, and returns one page. Unlike the other sections there is no unkeyed
            // full-list read.
            return await _integrationManager.Post<SearchPurchasesQuotationModel, PagingResult<PurchasesQuotationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPurchasesQuotation_Read, search);
        }

        /// <summary>
        /// Description: Method to call API to get PurchasesQuotation by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesQuotationModel>> GetPurchasesQuotation(object key)
        {
            // Keyed read of a single quotation.
            return await _integrationManager.Get<PurchasesQuotationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesQuotation, key);
        }

        /// <summary>
        /// AddPurchasesQuotation
        /// /Description: Method to call API to add PurchasesQuotation
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesQuotationModel>> AddPurchasesQuotation(PurchasesQuotationModel model)
        {
            // Adds a quotation through a Post to the PurchasesQuotation endpoint.
            return await _integrationManager.Post<PurchasesQuotationModel, PurchasesQuotationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesQuotation, model);
        }


        /// <summary>
        /// EditPurchasesQuotation
        /// Description: Method to call API to edit PurchasesQuotation
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesQuotationModel>> EditPurchasesQuotation(PurchasesQuotationModel model, object key = null)
        {
            // The key sent with the Put comes from model.PurchasesQuotationCode.
            return await _integrationManager.Put<PurchasesQuotationModel, PurchasesQuotationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesQuotation, model, model.PurchasesQuotationCode);
        }


        /// <summary>
        /// RemovePurchasesQuotation
        /// Description: Method to call API to Remove PurchasesQuotation by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePurchasesQuotation(object key)
        {
            // Delete by key, returning the API's bool.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesQuotation, key);
        }

        /// <summary>
        /// GetPurchasesQuotationDetails
        /// </summary>
        /// <param name="purchasesQuotationCode"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<List<PurchasesQuotationDetailModel>>> GetPurchasesQuotationDetails(int? purchasesQuotationCode)
        {
            // The nullable quotation code is handed to the manager as the key, and the lines of
            // that quotation come back as a List.
            return await _integrationManager.Get<List<PurchasesQuotationDetailModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPurchasesQuotationDetails, purchasesQuotationCode);
        }

        /// <summary>
        /// GetByConslidatedCodeForCompare
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<List<ComparePurchasesQuotationDetailModel>>> GetByConslidatedCodeForCompare(int? id)
        {
            // Returns the quotation lines that fall under the consolidated request with this id.
            // The comparison controller calls it only when the id is not null and pages the result
            // in memory.
            return await _integrationManager.Get<List<ComparePurchasesQuotationDetailModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetByConslidatedCodeForCompare, id);
        }

        /// <summary>
        /// Returns the available comparison layouts. The controller later casts their codes to
        /// PurchasesQuotationCompareTypes when choosing a partial view.
        /// </summary>
        public async Task<WebApiResponse<IList<PurchasesQuotationCompareTypeModel>>> GetPurchasesQuotationCompareTypes()
        {
            return await _integrationManager.Get<IList<PurchasesQuotationCompareTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPurchasesQuotationCompareTypes);
        }
        #endregion

        #region Purchases Order
        /// <summary>
        /// GetPurchasesOrder_Read
        /// Description : Method to call API to get PurchasesOrder List
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PagingResult<PurchasesOrderModel>>> GetPurchasesOrder_Read(SearchPurchasesOrderModel search)
        {
            // Purchase-order search posts SearchPurchasesOrderModel to the GetPurchasesOrderSearch
            // endpoint and returns a single page.
            return await _integrationManager.Post<SearchPurchasesOrderModel, PagingResult<PurchasesOrderModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPurchasesOrderSearch, search);
        }

        /// <summary>
        /// Description: Method to call API to get PurchasesOrder List
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<PurchasesOrderModel>>> GetPurchasesOrder()
        {
            // Unkeyed read of every purchase order.
            return await _integrationManager.Get<IList<PurchasesOrderModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesOrder);
        }

        /// <summary>
        /// Description: Method to call API to get PurchasesOrder by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesOrderModel>> GetPurchasesOrder(object key)
        {
            // Keyed read of a single purchase order.
            return await _integrationManager.Get<PurchasesOrderModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesOrder, key);
        }

        /// <summary>
        /// AddPurchasesOrder
        /// /Description: Method to call API to add PurchasesOrder
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesOrderModel>> AddPurchasesOrder(PurchasesOrderModel model)
        {
            // Adds a purchase order through a Post to the PurchasesOrder endpoint.
            return await _integrationManager.Post<PurchasesOrderModel, PurchasesOrderModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesOrder, model);
        }


        /// <summary>
        /// EditPurchasesOrder
        /// Description: Method to call API to edit PurchasesOrder
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<PurchasesOrderModel>> EditPurchasesOrder(PurchasesOrderModel model, object key = null)
        {
            // The record is identified by model.PurchasesOrderCode for the Put.
            return await _integrationManager.Put<PurchasesOrderModel, PurchasesOrderModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesOrder, model, model.PurchasesOrderCode);
        }


        /// <summary>
        /// RemovePurchasesOrder
        /// Description: Method to call API to Remove PurchasesOrder by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemovePurchasesOrder(object key)
        {
            // Delete by key at the PurchasesOrder endpoint.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.PurchasesOrder, key);
        }

        /// <summary>
        /// GetPurchasesOrderDetails
        /// </summary>
        /// <param name="conslidatedPurchasesCode"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<List<PurchasesOrderDetailModel>>> GetPurchasesOrderDetails(int conslidatedPurchasesCode)
        {
            // Order lines are looked up by consolidated purchases code; this parameter is a
            // non-nullable int, unlike the quotation lookups.
            return await _integrationManager.Get<List<PurchasesOrderDetailModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.GetPurchasesOrderDetails, conslidatedPurchasesCode);
        }

        public async Task<WebApiResponse<bool>> UpdateHasPurchasesOrder(int conslidatedPurchasesRequestCode, bool hasPurchasesOrder)
        {
            // Both values go as named parameters, with the consolidated request code sent under
            // the name "id".
            Dictionary<string, object> dic = new Dictionary<string, object>
            {
                {"id",conslidatedPurchasesRequestCode},
                {"hasPurchasesOrder",hasPurchasesOrder}
            };
            // This is the only call here addressed to the DistributionService API rather than
            // Inventory, and it changes state with a Get. The comparison controller calls it with
            // true after a successful SaveFromCompare.
            return await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.DistributionService), ApiEndPoints.UpdateHasPurchasesOrder, dic);
        }

        public async Task<WebApiResponse<bool>> SavePurchasesOrderSignature(PurchaseOrderSignatureModel model)
        {
            // Posts the signature model and returns only a bool, not an updated model.
            return await _integrationManager.Post<PurchaseOrderSignatureModel, bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.SavePurchasesOrderSignature, model);
        }

        /// <summary>
        /// SaveFromCompare
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<ComparePurchasesQuotationModel>> SaveFromCompare(ComparePurchasesQuotationModel model)
        {
            // Posts the selection made on the comparison screen and gets the API's version of the
            // model back. The controller calls UpdateHasPurchasesOrder only when this reports
            // success.
            return await _integrationManager.Post<ComparePurchasesQuotationModel, ComparePurchasesQuotationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.Inventory), ApiEndPoints.SaveFromCompare, model);
        }
        #endregion

    }
}
