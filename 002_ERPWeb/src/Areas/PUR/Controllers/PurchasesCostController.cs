/*
 * Serves the purchase cost screens by forwarding requests to the injected PUR API service and
 * returning a view or JSON from its reply. The grid reads through PurchasesCost_Read, the GET Save
 * opens a new or existing record and the POST Save sends it back as an add or an edit. Delete, the
 * default check and the plain list follow the same pattern, with failed replies sent through
 * ResponseFailedMessage using PurchaseRes resources. Exceptions in the POST actions are logged and
 * answered with a general error JSON.
 */
using ERPWeb.Areas.PUR.IServices;
using Kendo.Mvc.UI;
using Models.Base;
using Models.ERP.PUR;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.ERP.Resources.PUR;
using BLL.Base;

namespace ERPWeb.Areas.PUR.Controllers
{
    using Models = global::Models;
    public class PurchasesCostController : ERPWeb.Controllers.BaseController
    {
        #region Fields

        /// <summary>
        /// The service every action goes through; assigned once in the constructor.
        /// </summary>
        private readonly IApiServicePUR _apiServicePUR;

        #endregion

        #region Ctor

        public PurchasesCostController(IApiServicePUR apiPURServicePUR)
        {
            _apiServicePUR = apiPURServicePUR;
        }

        #endregion

        #region Methods

        #region Actions

        /// <summary>
        /// Deff Index page
        /// </summary>
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22033 })]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Get all data
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22033 })]
        public async Task<ActionResult> PurchasesCost_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid request must be turned into the search's PagingRequest before the call, or
            // the service would get the search without the grid's request.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiServicePUR.GetPurchasesCost_Read(search);
            if (!response.IsSucceded)
                return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            // The paging result is converted back for the grid; AllowGet is required because the
            // grid reads with GET.
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Add new or edit existing 
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22034, 22035 })]
        public async Task<ActionResult> Save(int? id)
        {
            PurchasesCostModel model;
            // Without an id an empty model opens the add form and the service is not called; with
            // an id the stored record is loaded, and a failed load returns the failure instead of
            // the form.
            if (id != null)
            {
                var response = await _apiServicePUR.GetPurchasesCost(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

                model = response.Response;


            }
            else
            {
                model = new PurchasesCostModel();
            }

            // Ajax requests get only the partial view; others get the full view.
            return IsAjaxRequest() ? PartialView(model) : View(model);
        }

        /// <summary>
        /// Save Data
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22034, 22035, 22037 })]
        public async Task<ActionResult> Save(PurchasesCostModel model)
        {
            // Model validation runs first, so invalid input never reaches the service.
            if (!ModelState.IsValid)
                return Json(new { Success = false, Message = GetModelError() });

            try
            {
                // A value in PurchasesCostCode marks an existing record to edit under that code; a
                // missing value makes this an add.
                if (model.PurchasesCostCode.HasValue)
                {
                    var response = await _apiServicePUR.EditPurchasesCost(model, model.PurchasesCostCode);


                    return response.IsSucceded
                      ? Json(new { Success = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                      : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiServicePUR.AddPurchasesCost(model);

                    return response.IsSucceded
                      ? Json(new { Success = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                      : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Purchases Cost Error", false);
            }
            // Reached only when an exception was caught, as both branches inside the try return.
            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Delete record
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22036 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A failed removal returns the service's failure through ResponseFailedMessage;
                // exceptions are logged and end in the general error below.
                var response = await _apiServicePUR.RemovePurchasesCost(id);

                return response.IsSucceded
                  ? Json(new { Success = true, Message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess })
                  : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Purchases Cost Error", false);
            }
            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// checks if there is other Purchases Cost that assigned as default item
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CheckExisteddefaultPurchasesCost(int? purchasesCostCode)
        {
            try
            {

                var response = await _apiServicePUR.PurchasesCostCheckIfThereIsOtherDefaultItem(purchasesCostCode);
                // Success follows the boolean returned by the service, and its message is passed
                // on only when that is true; otherwise the message is empty.
                return response.Response ? Json(new { Success = true, Message = response.Message }) : Json(new { Success = false, Message = string.Empty });

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Check Existed default Purchases Cost Error", false);
            }

            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Returns the whole list from the service as JSON without paging, unlike
        /// PurchasesCost_Read.
        /// </summary>
        public async Task<ActionResult> GetPurchasesCostList()
        {
            var response = await _apiServicePUR.GetPurchasesCostList();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #endregion
    }
}
