/*
 * Lists, edits and deletes financial branches by forwarding every request to the injected
 * inventory API service instead of reading a database. Each action is gated by privilege IDs on
 * SSTPermissionAction. Each one awaits a WebApiResponse, and when IsSucceded is false it turns the
 * message and status code into a reply through ResponseFailedMessage with InventoryCommonRes. Save
 * is split into a GET that loads or creates the model for the form and a POST that chooses edit or
 * add by whether FinancialBranchCode is set. Save POST and Delete catch exceptions, log them and
 * fall back to a generic error JSON.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using System.Threading.Tasks;
using SST.Integration.Dto;
using ERPWeb.Areas.Inventory.IServices;
using System.Web.Routing;
using Models.ERP.Resources.INV;
using Models.ERP.Common;
using Models.Base.Resources;
using BLL.Base;
namespace ERPWeb.Areas.Inventory.Controllers
{
    using Models = global::Models;
    public class FinancialBranchController : BaseController
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and never replaced; every action calls through it.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;

        #endregion

        public FinancialBranchController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }
        #region Actions

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14203 })]
        public ActionResult Index()
        {
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14203 })]
        public async Task<ActionResult> FinancialBranch_Read([Kendo.Mvc.UI.DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request, Models.Base.QuickSearchModel search)
        {
            // The Kendo grid's paging and sorting request is copied onto the search model before
            // the call, so the service gets the quick-search filter and the page window together.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<FinancialBranchModel>> response = await _apiInventoryService.GetFinancialBranch_Read(search);

            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            // The paging result is converted back into the DataSourceResult shape the grid reads.
            // AllowGet lets the grid fetch it with GET.
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14204, 14205 })]
        public async Task<ActionResult> Save(int? id)
        {
            FinancialBranchModel model;

            // A null id means a new branch: an empty model is made without a service call.
            // Otherwise the branch is fetched, and a failed fetch returns the failure before any
            // view renders.
            if (id != null)
            {
                WebApiResponse<FinancialBranchModel> response = await _apiInventoryService.GetFinancialBranch(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }

            else
            {
                model = new FinancialBranchModel();
            }

            // The model is the same either way. AJAX callers get only the partial markup, while
            // other callers get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14204, 14205, 14207 })]
        public async Task<ActionResult> Save(FinancialBranchModel model)
        {
            // Validation failures return Success false with the text from GetModelError, and the
            // service is never called.
            if (!ModelState.IsValid)
                return Json(new { Success = false, Message = GetModelError() });

            try
            {
                // A non-null FinancialBranchCode is treated as an existing record and passed as
                // the key to edit. A null code sends the model to add.
                if (model.FinancialBranchCode != null)
                {
                    WebApiResponse<FinancialBranchModel> response =
                        await _apiInventoryService.EditFinancialBranch(model, model.FinancialBranchCode);

                    return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }

                else
                {
                    WebApiResponse<FinancialBranchModel> response = await _apiInventoryService.AddFinancialBranch(model);

                    return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the generic error below. The caller
                // therefore always gets Success false JSON, never an error page, when a service
                // call throws.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Financial Branch Error", false);
            }

            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14206 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The bool payload is not read; only IsSucceded decides between the delete-success
                // message and the failure reply.
                WebApiResponse<bool> response = await _apiInventoryService.RemoveFinancialBranch(id);

                return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.DeleteSuccess }) :
                    ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Financial Branch Error", false);
            }

            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        public async Task<ActionResult> GetFinancialBranch()
        {
            // Returns the whole unpaged list as raw JSON. There is no try/catch here, so an
            // exception from the service propagates to MVC's error handling.
            WebApiResponse<IList<FinancialBranchModel>> response = await _apiInventoryService.GetFinancialBranch();

            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }


        #endregion Actions
    }
}
