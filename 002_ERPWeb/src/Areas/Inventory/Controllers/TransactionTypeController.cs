/*
 * Serves the inventory transaction-type screens: an index page with indicator and shown-price
 * lookups, a server-paged grid driven by a quick-search model, a create/edit form and delete, plus
 * JSON lookups. Each action forwards to the injected inventory API service and checks IsSucceded.
 * Success returns the payload, and failure returns a result built with the inventory resource
 * type. Save and delete answer with a success flag and a localized message, and exceptions there
 * are logged and answered with a general error.
 */
using ERPWeb.Areas.Inventory.IServices;
using Kendo.Mvc.UI;
using Models.Base;
using Models.ERP.INV;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    using Models = global::Models;
    public class TransactionTypeController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// Set once in the constructor and used by every action.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;
        public TransactionTypeController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #region Actions   

        #region Grid 

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14169 })]
        public async Task<ActionResult> Index()
        {
            // Indicator types reach ViewBag only when the call succeeded. On failure the entry
            // stays unset, so the view sees null.
            var indicatorTypes = await _apiInventoryService.GetIndicatorType();

            if (indicatorTypes.IsSucceded)
            {
                ViewBag.IndicatorTypes = indicatorTypes.Response;
            }

            // No success check here, so ViewBag receives whatever Response holds.
            var shownPriceTypes = await _apiInventoryService.GetShownPriceType();
            ViewBag.ShownPriceTypes = shownPriceTypes.Response;
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14169 })]
        public async Task<ActionResult> TransactionType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid's page, size and sort are converted onto the search model, and the API's
            // paging result is converted back for the grid.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiInventoryService.GetTransactionType_Read(search);

            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }



        #endregion

        #region Save/Edit   

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14170, 14171 })]
        public async Task<ActionResult> Save(int? id)
        {
            // Indicator types load before the record, for both new and existing records, with the
            // same success guard as Index.
            var indicatorTypes = await _apiInventoryService.GetIndicatorType();

            if (indicatorTypes.IsSucceded)
            {
                ViewBag.IndicatorTypes = indicatorTypes.Response;
            }

            TransactionTypeModel model;
            // An id loads the existing record, and an API failure returns the failure result
            // before any view is built.
            if (id.HasValue)
            {
                var response = await _apiInventoryService.GetTransactionType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                // A new record starts from defaults with no code, which later sends the POST down
                // the add path.
                model = new TransactionTypeModel();

            }

            // AJAX callers get only the partial view, and plain requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14170, 14171, 14173 })]
        public async Task<ActionResult> Save(TransactionTypeModel model)
        {
            // Validation failures are answered as JSON with the model error text, and no API call
            // is made.
            if (!ModelState.IsValid)
                return Json(new { success = false, responseText = GetModelError() }, JsonRequestBehavior.AllowGet);

            try
            {
                // A present TransactionTypeCode selects the edit path. Without one, the record is
                // added.
                if (model.TransactionTypeCode.HasValue)
                {
                    var response = await _apiInventoryService.EditTransactionType(model, model.TransactionTypeCode);
                    if (response.IsSucceded)
                        return Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);

                    return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiInventoryService.AddTransactionType(model);
                    if (response.IsSucceded)
                        return Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                    return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and execution falls through to the general-error reply.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Item Unit Error");
            }

            // Reached only after an exception, because the normal paths have returned.
            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Delete   

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14172 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Success returns the localized delete message. API failures go through the shared
                // failure result.
                var response = await _apiInventoryService.RemoveTransactionType(id);

                if (response.IsSucceded)
                    return Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet);

                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Logged, and then answered with the general error below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Item Unit Error");
            }
            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Functions

        /// <summary>
        /// The filter is forwarded unchanged to the service, null included, and the list comes back
        /// as JSON.
        /// </summary>
        public async Task<ActionResult> GetTransactionType(bool? isNeedApprove = null)
        {
            var response = await _apiInventoryService.GetTransactionType(isNeedApprove);

            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lookup endpoint that returns indicator types as JSON, with the shared failure handling.
        /// </summary>
        public async Task<ActionResult> GetIndicatorType()
        {

            var response = await _apiInventoryService.GetIndicatorType();


            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Lookup endpoint that returns shown price types as JSON.
        /// </summary>
        public async Task<ActionResult> GetShownPriceType()
        {

            var response = await _apiInventoryService.GetShownPriceType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion
    }
}
