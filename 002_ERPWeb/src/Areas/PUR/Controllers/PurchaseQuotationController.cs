/*
 * Serves the purchase quotation screens: a Kendo grid listing, an add/edit form, save, delete and
 * a details grid. Each action is gated by a purchase privilege attribute and hands data work to
 * injected API services. Their WebApiResponse wrappers are turned into views, or into JSON objects
 * with success and message fields. The details grid either builds fresh rows from a consolidated
 * purchases request, naming items through the inventory service, or loads the quotation's saved
 * rows. Saving an existing quotation first asks the workflow service whether its consolidated
 * request already has a purchase order, and refuses the edit if so.
 */
using BLL.Base;
using ERPWeb.Areas.Attendance.IServices;
using ERPWeb.Areas.Inventory;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Areas.PUR.IServices;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.ERP.INV;
using Models.ERP.PUR;
using Models.ERP.Resources.PUR;
using Models.WorkFlow.ApiDto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.Base.Resources;
using Microsoft.Ajax.Utilities;
using Models.ERP.Resources;
using Models.WorkFlow;

namespace ERPWeb.Areas.PUR.Controllers
{
    using PrivilegeSecurityIds = global::Models.Base.PurchasePrivileges;
    public class PurchaseQuotationController : BaseController
    {
        /// <summary>
        /// Purchasing API: quotation list, load, add, edit, delete and saved detail rows.
        /// </summary>
        private readonly IApiServicePUR _apiServicePUR;
        /// <summary>
        /// Used only to look up item cards by code when detail rows come from a consolidated
        /// request.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;
        /// <summary>
        /// Workflow API: consolidated purchases requests, and whether one already has a purchase
        /// order.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public PurchaseQuotationController(IApiServicePUR apiServicePUR, IApiWorkFlowService apiWorkFlowService,IApiInventoryService apiInventoryService)
        {
            _apiServicePUR = apiServicePUR;
            _apiWorkFlowService = apiWorkFlowService;
            _apiInventoryService = apiInventoryService;
        }

        #region "Purchase Quotation"
        /// <summary>
        /// View privilege only; Audit is applied here and on no other action in this controller.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PrivilegeSecurityIds.PurchaseQuotationView })]
        [Audit]
        public ActionResult Index()
        {
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PrivilegeSecurityIds.PurchaseQuotationView })]
        public async Task<ActionResult> PurchaseQuotation_Read([DataSourceRequest] DataSourceRequest request, SearchPurchasesQuotationModel search)
        {
            // Kendo's page, size and sort state is copied into the search model so paging runs on
            // the server. The returned page is then converted back into a DataSourceResult for the
            // grid.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiServicePUR.GetPurchasesQuotation(search);

            // On failure, the service message and status code go through ResponseFailedMessage
            // with PurchaseRes resources instead of grid data.
            if (!response.IsSucceded)
                return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            var result = ConvertPagingResultToDataSourceResult(response.Response);

            // AllowGet is needed because MVC refuses to return JSON to GET requests by default.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Add and Edit share this action; either listed privilege admits the request.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PrivilegeSecurityIds.PurchaseQuotationAdd, (int)PrivilegeSecurityIds.PurchaseQuotationEdit })]
        public async Task<ActionResult> Save(int? id)
        {
            // Client local time, used as the default shipment date and quotation date for a new
            // quotation.
            var clienteTimeNow = this.GetClientDateTime(DateTime.UtcNow);
            PurchasesQuotationModel model;
            if (id != null)
            {
                var responsePurchasesQuotation = await _apiServicePUR.GetPurchasesQuotation(id);

                // A failed load returns a JSON error object even when the request is not AJAX.
                if (!responsePurchasesQuotation.IsSucceded)
                    return Json(new { success = false, message = responsePurchasesQuotation.Message });
                else
                    model = responsePurchasesQuotation.Response;
            }
            else
            {
                model = new PurchasesQuotationModel();
                model.ShipmentDate = clienteTimeNow;
                model.PurchasesQuotationDate = clienteTimeNow;

            }
            // AJAX callers get the partial view; a direct navigation gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        /// <summary>
        /// The Signature privilege also admits posting here, alongside Add and Edit.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PrivilegeSecurityIds.PurchaseQuotationAdd, (int)PrivilegeSecurityIds.PurchaseQuotationEdit, (int)PrivilegeSecurityIds.PurchaseQuotationSignature })]
        public async Task<ActionResult> Save(PurchasesQuotationModel model)
        {
            string message = string.Empty;

            try
            {
                // A quotation with no code is new; an existing code marks an edit.
                var isAdd = (!model.PurchasesQuotationCode.HasValue);

                if (!isAdd)
                {
                    // Stamps each detail row with the header code so edited rows stay tied to this
                    // quotation; new quotations have no code yet. A null detail list throws here
                    // and ends in the catch below.
                    model.PurchasesQuotationDetails.ForEach(p => p.PurchasesQuotationCode = model.PurchasesQuotationCode.Value);
                }

                WebApiResponse<PurchasesQuotationModel> response;
                // Convert.ToString of a null int? gives an empty string, so this test matches
                // !isAdd. For example, code 12 gives "12" and takes the edit path.
                if (Convert.ToString(model.PurchasesQuotationCode) != "")
                {
                    // Once the linked consolidated request has a purchase order, the quotation is
                    // locked against edits; adds skip this check.
                    var responsehasPurchasesOrder = await _apiWorkFlowService.GetHasPurchasesOrderForConslidatedPurchasesRequest((int)model.ConslidatedPurchasesRequestCode);

                    if (responsehasPurchasesOrder.Response == true)
                    {
                        return Json(new { success = false,  message = PurchaseRes.MsgQuotationCannotModified });
                    }

                    response = await _apiServicePUR.EditPurchasesQuotation(model, model.PurchasesQuotationCode);
                }
                else
                {
                    response = await _apiServicePUR.AddPurchasesQuotation(model);
                }

                if (!response.IsSucceded)
                    return Json(new { success = false, message = response.Message });

                // Reached only on success, so the success value below is always true.
                message = ValidationMessageRes.SaveSuccess;

                return Json(new { success = response.IsSucceded, message = message });
            }

            catch (Exception ex)
            {
                // Any exception, whether from the services or from null input above, is logged and
                // reported as the general error below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save Purchases Quotation Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Three branches. A positive code that differs from constConslidatedPurchasesRequestCode
        /// (say 7 against 4) rebuilds rows from that request. A non-null code equal to it (4
        /// against 4), or zero or negative, loads saved rows by purchasesQuotationDetailCode. A
        /// null code returns an empty grid.
        /// </summary>
        public async Task<ActionResult> PurchaseQuotationDetails_Read([DataSourceRequest] DataSourceRequest request, int? conslidatedPurchasesCode , int constConslidatedPurchasesRequestCode,int? purchasesQuotationDetailCode)
        {
            if (conslidatedPurchasesCode != null && conslidatedPurchasesCode != constConslidatedPurchasesRequestCode && conslidatedPurchasesCode > 0)
            {
                // Response is read directly. Each consolidated detail line becomes one quotation
                // row carrying only item card, unit and quantity; other fields keep their
                // defaults.
                var getPurchasesRequests = await _apiWorkFlowService.GetConslidatedPurchasesRequest((int)conslidatedPurchasesCode);
                ApiMasterRequestsModel purchasesRequests = getPurchasesRequests.Response;

                // Map ConslidatedPurchasesRequestDetailModel to PurchasesQuotationDetailModel
                List<PurchasesQuotationDetailModel> purchasesQuotationDetail = purchasesRequests.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestDetailNavigations.Select(x => new PurchasesQuotationDetailModel
                {
                    ItemCardCode = x.ItemCardCode,
                    ItemUnitCode = x.ItemUnitCode,
                    Quantity = x.Quantity,
                }).ToList();

                //Set  The properties of purchasesQuotationDetail Item list like ItemName ,UnitName.  

                WebApiResponse<IList<ItemCardModel>> itemCardsResponse = await _apiInventoryService.GetListItemCardsByCodes(purchasesQuotationDetail.Select(x => x.ItemCardCode).ToList());

                // The item cards, fetched in one call by the rows' codes, supply the display names
                // the grid shows.
                SetpurchaseQuotationDetailsPropFromConslidated(purchasesQuotationDetail, itemCardsResponse.Response);

                return Json(purchasesQuotationDetail.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (conslidatedPurchasesCode != null)
            {
                // Saved rows must carry their ItemCard and ItemUnit navigations, which the
                // edit-mode helper reads for names.
                var response = await _apiServicePUR.GetPurchasesQuotationDetails(purchasesQuotationDetailCode);
                List<PurchasesQuotationDetailModel> purchaseQuotationDetails = response.Response;
               
                SetPurchaseQuotationDetailsPropEditMode(purchaseQuotationDetails);
                return Json(purchaseQuotationDetails.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            }
            else
            {
                List<PurchasesQuotationDetailModel> purchasesQuotationDetailModel = new List<PurchasesQuotationDetailModel>();
                return Json(purchasesQuotationDetailModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

        }
        /// <summary>
        /// Matches each row to its item card by code and takes the Arabic or default name according
        /// to CurrentLanguage. The unit name comes from the card's ItemCardUnit entry with the
        /// row's unit code. Every row's card must be in itemCardsList and list that unit; otherwise
        /// FirstOrDefault returns null and the dereference throws.
        /// </summary>
        private void SetpurchaseQuotationDetailsPropFromConslidated(List<PurchasesQuotationDetailModel> purchasesQuotationDetailList, IList<ItemCardModel> itemCardsList)
        {
            foreach (var item in purchasesQuotationDetailList)
            {
                var itemCard = itemCardsList.Where(p => p.ItemCardCode == item.ItemCardCode).FirstOrDefault();
                // Repeats the card lookup above to reach the card's unit list.
                var itemCardUnits = itemCardsList.Where(p => p.ItemCardCode == item.ItemCardCode).FirstOrDefault().ItemCardUnit;

                item.ItemName = CurrentLanguage == Languages.Arabic ? itemCard.Arabic_Name : itemCard.Name;
                item.UnitName = CurrentLanguage == Languages.Arabic ? itemCardUnits.FirstOrDefault(u => u.ItemUnitCode == item.ItemUnitCode).ItemUnit.Arabic_Name : itemCardUnits.FirstOrDefault(u => u.ItemUnitCode == item.ItemUnitCode).ItemUnit.Name;

            }
        }
        /// <summary>
        /// Unlike the consolidated path, names come straight from each row's own ItemCard and
        /// ItemUnit, so no service call is made; both must be loaded.
        /// </summary>
        private void  SetPurchaseQuotationDetailsPropEditMode(List<PurchasesQuotationDetailModel> purchasesQuotationDetailList)
        {
            foreach (var item in purchasesQuotationDetailList)
            {
                item.ItemName = CurrentLanguage == Languages.Arabic ? item.ItemCard.Arabic_Name : item.ItemCard.Name;
                item.UnitName = CurrentLanguage == Languages.Arabic ? item.ItemUnit.Arabic_Name : item.ItemUnit.Name;
            }
        }
      
        /// <summary>
        /// Delete privilege only.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PrivilegeSecurityIds.PurchaseQuotationDelete})]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiServicePUR.RemovePurchasesQuotation(id);
                // A failure goes through ResponseFailedMessage so the service's status code and
                // message reach the caller.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into the general error below instead of
                // propagating.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Delete Remove Purchases Quotation Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion
    }
}
