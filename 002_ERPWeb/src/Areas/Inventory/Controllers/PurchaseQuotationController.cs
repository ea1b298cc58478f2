/*
 * Serves the purchase quotation screens: a grid read, a create-or-edit form, saving, line-item
 * reads and deletion, each calling the inventory service and, for consolidated purchase requests,
 * the workflow service. Grid reads turn Kendo DataSourceRequest paging into a service paging
 * request and back into a DataSourceResult. Line items come either from a consolidated purchase
 * request, named through fetched item cards, or from a saved quotation whose lines already hold
 * their item and unit. Failures return JSON with status false and a message, and save and delete
 * log exceptions before giving the general error.
 */
using BLL.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.Ajax.Utilities;
using Models.Base;
using Models.Base.Resources;
using Models.ERP.PUR;
using Models.ERP.Resources.PUR;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class PurchaseQuotationController : BaseController
    {
        #region Properties

        /// <summary>
        /// Both services are injected once and used by the actions; the workflow service is needed
        /// only for consolidated purchase request data.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        #endregion

        #region  Constructors

        public PurchaseQuotationController(IApiInventoryService apiInventoryService, IApiWorkFlowService apiWorkFlowService)
        {
            _apiInventoryService = apiInventoryService;
            _apiWorkFlowService = apiWorkFlowService;
        }

        #endregion

        #region  Actions

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        public async Task<ActionResult> PurchaseQuotation_Read([DataSourceRequest] DataSourceRequest request, SearchPurchasesQuotationModel search)
        {
            // Kendo's grid request is converted so the API pages and sorts on its side.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiInventoryService.GetPurchasesQuotation(search);

            // Failure goes through ResponseFailedMessage with PurchaseRes resources; success
            // returns the page as a DataSourceResult for the grid.
            return !response.IsSucceded ?
                ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode) :
                Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Client-local time, used to prefill dates on a new quotation.
            var currentClientDateTime = GetClientDateTime(DateTime.UtcNow);
            PurchasesQuotationModel model;
            // An id means edit: the stored quotation is loaded and a failed load returns JSON
            // instead of a view.
            if (id.HasValue)
            {
                var responsePurchasesQuotation = await _apiInventoryService.GetPurchasesQuotation(id);
                if (!responsePurchasesQuotation.IsSucceded)
                    return Json(new { status = false, message = responsePurchasesQuotation.Message });

                model = responsePurchasesQuotation.Response;
            }
            else
            {
                // New quotations start with shipment and quotation dates set to the client's
                // current time.
                model = new PurchasesQuotationModel();
                model.ShipmentDate = currentClientDateTime;
                model.PurchasesQuotationDate = currentClientDateTime;
            }

            // AJAX requests get the partial view for dialogs; ordinary requests get the full page.
            return Request.IsAjaxRequest() ?
                PartialView(model) :
                View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PurchasesQuotationModel model)
        {
            string message = string.Empty;
            try
            {
                // No PurchasesQuotationCode means a new quotation.
                bool isAdd = (!model.PurchasesQuotationCode.HasValue);
                // On edit, each detail line is stamped with the parent code so the lines stay tied
                // to this quotation.
                if (!isAdd)
                    model.PurchasesQuotationDetails.ForEach(p => p.PurchasesQuotationCode = model.PurchasesQuotationCode.Value);

                WebApiResponse<PurchasesQuotationModel> response;
                if (model.PurchasesQuotationCode.HasValue)
                {
                    // Before editing, asks whether the consolidated purchase request already has a
                    // purchase order; if so the quotation is refused with
                    // MsgQuotationCannotModified.
                    var responsehasPurchasesOrder = await _apiWorkFlowService.GetHasPurchasesOrderForConslidatedPurchasesRequest((int)model.ConslidatedPurchasesRequestCode);
                    if (responsehasPurchasesOrder.Response)
                    {
                        return Json(new { status = false, message = PurchaseRes.MsgQuotationCannotModified });
                    }
                    response = await _apiInventoryService.EditPurchasesQuotation(model, model.PurchasesQuotationCode);
                }
                else
                {
                    response = await _apiInventoryService.AddPurchasesQuotation(model);
                }
                
                // Add and edit share this check, so a failed API call returns its own message.
                if (!response.IsSucceded)
                    return Json(new { status = false, message = response.Message });

                message = ValidationMessageRes.SaveSuccess;
                return Json(new { status = response.IsSucceded, message });
            }
            catch (Exception ex)
            {
                // Any exception in the try, the nullable cast above included, is logged and falls
                // through to the general error.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Purchases Quotation Error");
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        public async Task<ActionResult> PurchaseQuotationDetails_Read([DataSourceRequest] DataSourceRequest request, int? conslidatedPurchasesCode, int constConslidatedPurchasesRequestCode, int? purchasesQuotationDetailCode)
        {
            // Three cases by code: a positive code differing from
            // constConslidatedPurchasesRequestCode builds lines from that request (5 vs 3); any
            // other non-null code, such as 5 vs 5 or 0 vs 3, loads saved lines; null gives an
            // empty grid, since null > 0 is false.
            if (conslidatedPurchasesCode != constConslidatedPurchasesRequestCode && conslidatedPurchasesCode > 0)
            {
                var getPurchasesRequests = await _apiWorkFlowService.GetConslidatedPurchasesRequest(conslidatedPurchasesCode);
                var purchasesRequests = getPurchasesRequests.Response;

                // Only item card, unit and quantity are copied from the request lines; names are
                // filled after the item cards are fetched.
                var purchasesQuotationDetail = purchasesRequests.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestDetailNavigations
                    .Select(x => new PurchasesQuotationDetailModel() { ItemCardCode = x.ItemCardCode, ItemUnitCode = x.ItemUnitCode, Quantity = x.Quantity }).ToList();

                // Fetches all item cards for the lines in one call so names can be resolved
                // locally.
                var itemCardsResponse = await _apiInventoryService.GetListItemCardsByCodes(purchasesQuotationDetail.Select(x => +x.ItemCardCode).ToList());

                SetpurchaseQuotationDetailsPropFromConslidated(purchasesQuotationDetail, itemCardsResponse.Response);
                return Json(purchasesQuotationDetail.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (conslidatedPurchasesCode != null)
            {
                // Saved details are loaded by purchasesQuotationDetailCode, not by the
                // consolidated code tested above.
                var response = await _apiInventoryService.GetPurchasesQuotationDetails(purchasesQuotationDetailCode);
                var purchaseQuotationDetails = response.Response;
                // Saved lines carry their ItemCard and ItemUnit, so names are read without another
                // service call.
                SetPurchaseQuotationDetailsPropEditMode(purchaseQuotationDetails);
                return Json(purchaseQuotationDetails.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else
            {
                // With no consolidated code there is nothing to show, so the grid gets an empty
                // result.
                var purchasesQuotationDetailModel = new List<PurchasesQuotationDetailModel>();
                return Json(purchasesQuotationDetailModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Fills item and unit names in the current language from the fetched item cards. The unit
        /// name is that of the line's own ItemUnitCode on the card.
        /// </summary>
        private void SetpurchaseQuotationDetailsPropFromConslidated(List<PurchasesQuotationDetailModel> purchasesQuotationDetailList, IList<ItemCardModel> itemCardsList)
        {
            foreach (var item in purchasesQuotationDetailList)
            {
                // First card whose ItemCardCode matches the line; the card's unit list is read
                // from the same match.
                var itemCardsItem = itemCardsList.Where(p => p.ItemCardCode == item.ItemCardCode).FirstOrDefault();
                var ItemCardUnit = itemCardsList.Where(p => p.ItemCardCode == item.ItemCardCode).FirstOrDefault().ItemCardUnit;

                // Arabic names are used only when the current language is Arabic; every other
                // language gets Name.
                item.ItemName = CurrentLanguage == Languages.Arabic ? itemCardsItem.Arabic_Name : itemCardsItem.Name;
                item.UnitName = CurrentLanguage == Languages.Arabic ? ItemCardUnit.FirstOrDefault(u => u.ItemUnitCode == item.ItemUnitCode).ItemUnit.Arabic_Name : ItemCardUnit.FirstOrDefault(u => u.ItemUnitCode == item.ItemUnitCode).ItemUnit.Name;
            }
        }

        private void SetPurchaseQuotationDetailsPropEditMode(List<PurchasesQuotationDetailModel> purchasesQuotationDetailList)
        {
            foreach (var item in purchasesQuotationDetailList)
            {
                // Same language choice as the consolidated path, read from navigation objects
                // loaded with the details.
                item.ItemName = CurrentLanguage == Languages.Arabic ? item.ItemCard.Arabic_Name : item.ItemCard.Name;
                item.UnitName = CurrentLanguage == Languages.Arabic ? item.ItemUnit.Arabic_Name : item.ItemUnit.Name;
            }
        }

        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Deletion is by quotation id.
                var response = await _apiInventoryService.RemovePurchasesQuotation(id);

                // Failure messages resolve through InventoryCommonRes, unlike the grid read which
                // uses PurchaseRes.
                return response.IsSucceded ?
                    Json(new { status = true, message = ValidationMessageRes.DeleteSuccess }) :
                    ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged under their own category text, then the general error is
                // returned below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Remove Purchases Quotation Error");
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion
    }
}
