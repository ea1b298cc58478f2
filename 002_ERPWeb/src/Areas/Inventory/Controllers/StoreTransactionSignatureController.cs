/*
 * Serves the store-transaction approval screens. Index loads transaction types and stores for the
 * search page. The grid read action pages transactions through the inventory API. Save(int) loads
 * one transaction for review and keeps its detail lines in TempData, where the separate
 * detail-grid read action picks them up on a later request. That read action therefore has
 * something to return only after Save(int) has run in the same session. The posted Save stamps the
 * acting user and client-local time onto the signature, sends it to the API and answers with a
 * (success, message) tuple as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.IdentityModel.Tokens;
using Models.Base;
using Models.Base.Resources;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class StoreTransactionSignatureController : BaseController
    {
        private readonly IApiInventoryService _apiInventoryService;

        /// <summary>
        /// Detail lines keyed by StoreTransactionDetailCode and carried between requests in
        /// TempData. Peek reads without marking the entry for removal, so repeated grid reads still
        /// find it. When nothing is stored, a fresh empty dictionary is returned and is not saved
        /// back.
        /// </summary>
        private Dictionary<int, StoreTransactionDetailModel> StoreTransactionDetailsList
        {
            get
            {
                return (Dictionary<int, StoreTransactionDetailModel>)(TempData.Peek("StoreTransactionDetailsList") ?? new Dictionary<int, StoreTransactionDetailModel>());
            }

            set
            {
                TempData["StoreTransactionDetailsList"] = value;
            }
        }

        public StoreTransactionSignatureController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.StoreTransactionSignature_Index })]
        public async Task<ActionResult> Index()
        {
            WebApiResponse<IList<TransactionTypeModel>> responseTransactionType = await _apiInventoryService.GetTransactionType();
            ViewBag.TransactionType = responseTransactionType.Response;
            WebApiResponse<IList<StoreModel>> responseStoreList = await _apiInventoryService.GetStore();
            ViewBag.StoreList = responseStoreList.Response;
            return View();
        }

       
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.StoreTransactionSignature_Index })]
        public async Task<ActionResult> StoreTransactionSignature_Read([DataSourceRequest] DataSourceRequest request, SearchStoreTransactionModel searchModel)
        {
            // The Kendo grid's paging and sort request is converted to the API's paging request
            // before the search call.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiInventoryService.GetStoreTransaction(searchModel);
            if (response.IsSucceded)
            {
                return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
            }
            return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.StoreTransactionSignature_ForApprove, SecurityPrivilege.StoreTransactionSignature_Approve })]
        public async Task<ActionResult> Save(int id)
        {
            // Loads the master with its detail lines, then its transaction type. The type's name
            // is shown in the current language, and its ShownPrice flag goes to the view.
            WebApiResponse<StoreTransactionMasterModel> result = await _apiInventoryService.GetStoreTransaction(id);
            StoreTransactionMasterModel model = result.Response;
            WebApiResponse<TransactionTypeModel> transactionType = await _apiInventoryService.GetTransactionType(model.TransactionTypeCode);
            ViewBag.transactionType = CurrentLanguage == Languages.Arabic ? transactionType.Response.Arabic_Name : transactionType.Response.Name;
            ViewBag.ShownPrice = transactionType.Response.ShownPrice;

            WebApiResponse<IList<ItemCardModel>> itemCard = await _apiInventoryService.GetItemCard();
            ViewBag.ItemCard = itemCard.Response ?? new List<ItemCardModel>();
            WebApiResponse<IList<ItemUnitModel>> itemUnit = await _apiInventoryService.GetItemUnit();
            ViewBag.ItemUnit = itemUnit.Response ?? new List<ItemUnitModel>();
            // Null detail codes become 0 through GetValueOrDefault. ToDictionary throws on
            // duplicate keys, so two lines with the same code, or two lines without one, make this
            // step throw.
            StoreTransactionDetailsList = model.StoreTransactionDetails.ToDictionary(p => p.StoreTransactionDetailCode.GetValueOrDefault(), p => p);
            // For indicator types 3 and 4 the list is replaced by only the lines whose Indicator
            // is -1. TransactionToStoreCode takes the StoreCode of the first line whose Indicator
            // is 1, or the default if there is none.
            if (transactionType.Response.IndicatorType == 3 || transactionType.Response.IndicatorType == 4)
            {
                StoreTransactionDetailsList = model.StoreTransactionDetails.Where(p => p.Indicator == -1).ToDictionary(p => p.StoreTransactionDetailCode.GetValueOrDefault(), p => p);
                model.TransactionToStoreCode = model.StoreTransactionDetails.Where(p => p.Indicator == 1).Select(p => p.StoreCode).FirstOrDefault();
            }
            model.IndicatorType = (int)transactionType.Response.IndicatorType;
            return View(model);
        }

        public ActionResult StoreTransactionSignatureDetails_Read([DataSourceRequest] DataSourceRequest request)
        {
            if (StoreTransactionDetailsList.Count == 0)
            {
                Json(new List<StoreTransactionMasterModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            // Returns the lines cached by Save(int); Kendo applies the grid's paging, sorting and
            // filtering in memory.
            return Json(StoreTransactionDetailsList.Select(p => p.Value).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.StoreTransactionSignature_ForApprove, SecurityPrivilege.StoreTransactionSignature_Approve, SecurityPrivilege.StoreTransactionSignature_Unapprove })]
        public async Task<ActionResult> Save(StoreTransactionSignatureModel model)
        {
            // Invalid input returns (false, error text) without calling the API.
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }
            try
            {
                // The acting user and the time are set on the server, overwriting any posted
                // values; GetClientDateTime converts the current UTC time.
                model.TransactionStatusBy = CurrentUser.UserCode;
                model.TransactionStatusDate = GetClientDateTime(DateTime.UtcNow);
                var response = await _apiInventoryService.SaveStoreTransactionSignature(model);
                if (response.IsSucceded)
                {
                    return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
                }
                return ResponseFailedMessage<StoreTransactionRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to the general-error reply below, while
                // API failures return through ResponseFailedMessage instead.
                global::BLL.Base.LogInterface.WriteLog(ex.ToString(), global::BLL.Base.LogInterface.LogCategory.General, "Save Store Transaction Signature Error");
            }
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }
    }
}
