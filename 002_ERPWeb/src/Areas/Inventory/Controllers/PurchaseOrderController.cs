/*
 * Serves the purchase-order screens by passing requests to an inventory API service and a workflow
 * API service, and returns JSON or views. Grid reads page through the inventory service, then the
 * workflow service adds master request numbers to orders linked to a consolidated purchases
 * request. Detail lines come from one of two places: from the consolidated request when a new
 * order picks one, or from the saved order when it is edited. Orders tied to a consolidated
 * request call UpdateHasPurchasesOrder on each save and delete so the request's flag follows the
 * order. Direct orders use the same add and edit calls but skip the flag. CurrentLanguage decides
 * whether Arabic or English names are shown.
 */
using BLL.Base;
using Models.ERP.Resources.INV;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.ERP.PUR;
using Models.ERP.Resources.PUR;
using Models.WorkFlow;
using SST.Integration.Dto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using ERPWeb.Areas.Inventory;
using System.Threading.Tasks;
using static Azure.Core.HttpHeader;
using Models.ERP.INV;
using BLL.Common;

namespace ERPWeb.Areas.Inventory.Controllers
{   
    /// <summary>
    /// Thin controller: every action delegates persistence to the injected services and keeps no
    /// state between requests.
    /// </summary>
    public class PurchaseOrderController : BaseController
    {
        private readonly IServices.IApiInventoryService _apiInventoryService;
        private readonly WorkFlow.IApiWorkFlowService _apiWorkFlowService;

        public PurchaseOrderController(IServices.IApiInventoryService apiInventoryService, WorkFlow.IApiWorkFlowService apiWorkFlowService)
        {
            _apiInventoryService = apiInventoryService;
            _apiWorkFlowService = apiWorkFlowService;
        }

        // GET: Inventory/PurchaseOrder
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        // GET: Inventory/PurchaseOrder/PurchaseOrder_Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PurchaseOrder_Read([DataSourceRequest] DataSourceRequest request, SearchPurchasesOrderModel search)
        {
            // Kendo's grid paging, sorting and filtering are turned into the service's own paging
            // request before the query runs.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiInventoryService.GetPurchasesOrder_Read(search);
            var purchasesOrders = response.Response;
            // The workflow lookup runs only when the page has rows, so an empty page makes no
            // second service call.
            if (purchasesOrders.Count > 0)
                await SetMasterRequestNo(purchasesOrders.Items);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        private async Task SetMasterRequestNo(IList<PurchasesOrderModel> purchasesOrders)
        {
            // Orders without a consolidated request send 0 so the list still has one entry per
            // order; the loop below skips those orders anyway.
            var getMasterRequestNumbersByIdz = await _apiWorkFlowService.GetMasterRequestNumbersByIdz(purchasesOrders.Select(p => p.ConslidatedPurchasesRequestCode ?? 0).ToList());
            var responseMasterRequestNumbersByIdz = getMasterRequestNumbersByIdz.Response;
            foreach (var purchasesOrder in purchasesOrders)
            {
                if (purchasesOrder.ConslidatedPurchasesRequestCode != null)
                {
                    // If the workflow response has no matching code, MasterRequestNo becomes 0.
                    // For example, code 7 matched to a row with MasterRequestNo 120 gives 120, and
                    // an unmatched code 7 gives 0.
                    purchasesOrder.MasterRequestNo = responseMasterRequestNumbersByIdz.FirstOrDefault(p => p.MasterRequestCode == purchasesOrder.ConslidatedPurchasesRequestCode)?.MasterRequestNo??0;
                    // The flag is set from the order's own code, even when no master request
                    // number was found.
                    purchasesOrder.IsConslidatedPurchasesRequest = true;
                }
            }
        }

        // GET: Inventory/PurchaseOrder/PurchasesOrderDetails_Read
        public async Task<ActionResult> PurchasesOrderDetails_Read(
            [DataSourceRequest] DataSourceRequest request,
            int? purchasesOrderCode,
            int? conslidatedPurchasesCode,
            int constConslidatedPurchasesRequestCode)
        {

            // A new order (code 0) whose chosen consolidated request differs from the stored one
            // gets its lines from that request. For example, with stored request 5, chosen request
            // 9 and order 0, the lines are built from request 9. A null chosen request counts as
            // 0.
            if ((conslidatedPurchasesCode ?? 0) != constConslidatedPurchasesRequestCode && purchasesOrderCode == 0) {
                var getPurchasesRequests = await _apiWorkFlowService.GetConslidatedPurchasesRequest(conslidatedPurchasesCode);
                var purchasesRequests = getPurchasesRequests.Response;
                // Only the item card, unit and quantity are copied from the request lines; every
                // other field keeps its default.
                var purchasesOrderDetail = purchasesRequests.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestDetailNavigations.Select(x => new PurchasesOrderDetailModel()
                {
                    ItemCardCode = x.ItemCardCode,
                    ItemUnitCode = x.ItemUnitCode,
                    Quantity = x.Quantity
                }).ToList();

                // All item cards are fetched in one call so names can be resolved locally rather
                // than per line.
                var itemCardsResponse = await _apiInventoryService.GetListItemCardsByCodes(purchasesOrderDetail.Select(x => x.ItemCardCode).ToList());


                SetPurchaseOrderDetailsPropFromConslidated(purchasesOrderDetail, itemCardsResponse.Response);
                return Json(purchasesOrderDetail.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if(purchasesOrderCode!= 0 && conslidatedPurchasesCode == constConslidatedPurchasesRequestCode)
            {
                // Consolidated request saved before
                var response = await _apiInventoryService.GetPurchasesOrderDetails(purchasesOrderCode ?? 0);
                // An existing order whose consolidated request is unchanged shows its saved lines,
                // which come with their card and unit already loaded.
                var purchasesOrderDetail = response.Response;
                SetPurchaseOrderDetailsPropEditMode(purchasesOrderDetail);
                return Json(purchasesOrderDetail.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else
            {
                // Any other mix, such as an existing order being switched to another request,
                // returns an empty grid.
                var purchasesOrderDetailModel = new List<PurchasesOrderDetailModel>();
                return Json(purchasesOrderDetailModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

        }


        /// <summary>
        /// Expects every line's item card to be in itemCardsList and its unit to be among that
        /// card's ItemCardUnit entries, because the lookups below dereference the FirstOrDefault
        /// results directly.
        /// </summary>
        private void SetPurchaseOrderDetailsPropFromConslidated(List<PurchasesOrderDetailModel> purchasesOrderDetailList, IList<ItemCardModel> itemCardsList)
        {
            foreach (var item in purchasesOrderDetailList)
            {
                var itemcard = itemCardsList.Where(p => p.ItemCardCode == item.ItemCardCode).FirstOrDefault();
                var itemunit = itemCardsList.Where(p => p.ItemCardCode == item.ItemCardCode).FirstOrDefault().ItemCardUnit;

                item.ItemCardName = CurrentLanguage == Languages.Arabic ? itemcard.Arabic_Name : itemcard.Name;
                item.ItemUnitName = CurrentLanguage == Languages.Arabic ? itemunit.FirstOrDefault(u => u.ItemUnitCode == item.ItemUnitCode).ItemUnit.Arabic_Name : itemunit.FirstOrDefault(u => u.ItemUnitCode == item.ItemUnitCode).ItemUnit.Name;

            }
        }

        /// <summary>
        /// Relies on the service having filled ItemCard and ItemUnit on each line; the names are
        /// written onto the same objects in place.
        /// </summary>
        private void SetPurchaseOrderDetailsPropEditMode(List<PurchasesOrderDetailModel> purchasesOrderDetailList)
        {
            foreach (var item in purchasesOrderDetailList)
            {
                item.ItemCardName = CurrentLanguage == Languages.Arabic ? item.ItemCard.Arabic_Name : item.ItemCard.Name;
                item.ItemUnitName = CurrentLanguage == Languages.Arabic ? item.ItemUnit.Arabic_Name : item.ItemUnit.Name;
            }
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time is the default order date and shipment date for a new order.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            PurchasesOrderModel model;
            if (id.HasValue)
            {
                var response = await _apiInventoryService.GetPurchasesOrder(id);

                // A failed load returns JSON instead of a view, so the caller must handle both
                // kinds of response.
                if (!response.IsSucceded)
                    return Json(new { success = false, message = response.Message });

                model = response.Response;
                var purchasesOrderDetail = model.PurchasesOrderDetails;
                SetPurchaseOrderDetailsPropEditMode(purchasesOrderDetail);
                model.PurchasesOrderDetails = purchasesOrderDetail;

            }
            else
            {
                model = new PurchasesOrderModel();
                model.PurchasesOrderDate = clientDateTime;
                model.ShipmentDate = clientDateTime;
            }

            // AJAX requests get the partial view, and full navigations get the whole page.
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PurchasesOrderModel model)
        {
            try
            {
                // Checks run in order: a line with a unit price of exactly 0 is rejected first,
                // then a missing consolidated request. Negative prices are not caught here.
                if (model.PurchasesOrderDetails.Any(p => p.UnitPrice == 0))
                    return Json(new
                    {
                        success = false,
                    message = PurchaseRes.MsgUnitPriceMustBeGraterThanZero
                    });

                if (model.ConslidatedPurchasesRequestCode == null)
                    return Json(new
                    {
                        success = false,
                        message = PurchaseRes.MsgConslidatedPurchasesRequestCodeRequired
                    });

                // A non-null PurchasesOrderCode means the order already exists and is edited; null
                // means it is added.
                if (model.PurchasesOrderCode != null)
                {
                    var response = await _apiInventoryService.EditPurchasesOrder(model, model.PurchasesOrderCode);

                    // After a successful edit that moved the order to another request, the old
                    // request's flag is cleared and the new one's set. For example, stored 5 and
                    // new 9 gives 5 false, then 9 true. The results of these flag calls are not
                    // checked, and the reply reflects only the edit.
                    if (response.IsSucceded)
                        if (model.constConslidatedPurchasesRequestCode != model.ConslidatedPurchasesRequestCode)
                        {
                            await _apiInventoryService.UpdateHasPurchasesOrder(model.constConslidatedPurchasesRequestCode, false);
                            await _apiInventoryService.UpdateHasPurchasesOrder(model.ConslidatedPurchasesRequestCode??0, true);
                        }
                    return response.IsSucceded
                        ? Json(new
                        {
                            success = true,
                            message = ValidationMessageRes.SaveSuccess
                        }): Json(new { success = false, message = response.Message });

                }
                else
                {
                    // On a new order the flag is set only after the add succeeds, so a failed add
                    // leaves the request untouched.
                    var response = await _apiInventoryService.AddPurchasesOrder(model);
                    if (response.IsSucceded)
                        await _apiInventoryService.UpdateHasPurchasesOrder(model.ConslidatedPurchasesRequestCode??0, true);
                    return response.IsSucceded
                      ? Json(new
                      {
                          success = true,
                          message = ValidationMessageRes.SaveSuccess
                      })
                      : Json(new { success = false, message = response.Message });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and then fall through to the general error reply below, so
                // the client never sees exception details.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Purchases Order Error");
            }

            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        // Direct Purchases Order
        // GET: Inventory/PurchaseOrder/SaveDirectPurchasesOrder

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveDirectPurchasesOrder(int? id)
        {
            // The direct order form loads the order the same way as Save, but it also builds the
            // item picker list.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            PurchasesOrderModel model;
            if (id.HasValue)
            {
                var response = await _apiInventoryService.GetPurchasesOrder(id);

                if (!response.IsSucceded)
                    return Json(new { success = false, message = response.Message });

                model = response.Response;
                var purchasesOrderDetail = model.PurchasesOrderDetails;
                SetPurchaseOrderDetailsPropEditMode(purchasesOrderDetail);
                model.PurchasesOrderDetails = purchasesOrderDetail;
              
            }
            else
            {
                model = new PurchasesOrderModel();
                model.PurchasesOrderDate = clientDateTime;
                model.ShipmentDate = clientDateTime;
            }


            // Picker entries are labelled with the serial before the name. For example, serial A12
            // and name Bolt give "A12 - Bolt".
            var itemCard = await _apiInventoryService.GetItemCard();
            var itemUnit = await _apiInventoryService.GetItemUnit(); 
            // A null unit response becomes an empty list, so the unit-name lookup below gives null
            // instead of throwing.
            var itemUnitResponse = itemUnit.Response ?? new List<ItemUnitModel>();

            // DefaultItemUnitCode is the first unit marked IsDefault, or the type's default when
            // no unit is marked. ItemUnitName is that unit's name in the current language.
            List<ItemCardModel> result = itemCard.Response.Select(s => new ItemCardModel
            {

                ItemCardCode = s.ItemCardCode,
                Name = s.ItemCardSerial + " - " + s.Name,
                Arabic_Name = s.ItemCardSerial + " - " + s.Arabic_Name,
                DefaultItemUnitCode = s.ItemCardUnit.Where(p => p.IsDefault).Select(p => p.ItemUnitCode).FirstOrDefault(),
                ItemUnitName = itemUnitResponse.Where(p => p.ItemUnitCode == s.ItemCardUnit.Where(x => x.IsDefault).Select(x => x.ItemUnitCode).FirstOrDefault()).Select(p => CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name).FirstOrDefault()
            }).ToList();

            // The view reads the picker entries from ViewBag.ItemCard.
            ViewBag.ItemCard = result;
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveDirectPurchasesOrder(PurchasesOrderModel model)
        {
            try
            {
               
                // Direct orders reject a zero unit price and a zero quantity, but need no
                // consolidated request and make no UpdateHasPurchasesOrder calls.
                if (model.PurchasesOrderDetails.Any(p => p.UnitPrice == 0))
                    return Json(new
                    {
                        success = false,
                        message = PurchaseRes.MsgUnitPriceMustBeGraterThanZero
                    });

                if (model.PurchasesOrderDetails.Any(p => p.Quantity == 0))
                    return Json(new
                    {
                        success = false,
                        message = PurchaseRes.MsgQuantityMustBeGraterThanZero
                    });

                // The add-or-edit choice is the same as in Save: a non-null PurchasesOrderCode
                // selects edit.
                if (model.PurchasesOrderCode != null)
                {
                    var response = await _apiInventoryService.EditPurchasesOrder(model, model.PurchasesOrderCode);
                    return response.IsSucceded
                        ? Json(new
                        {
                            success = true,
                            message = ValidationMessageRes.SaveSuccess
                        })
                        : Json(new { success = false, message = response.Message });
                }
                else
                {
                    var response = await _apiInventoryService.AddPurchasesOrder(model);
                    return response.IsSucceded
                      ? Json(new
                      {
                          success = true,
                          message = ValidationMessageRes.SaveSuccess
                      })
                      : Json(new { success = false, message = response.Message });
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Purchases Order Error");
            }

            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        // POST: Inventory/PurchaseOrder/Delete/5
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id,int conslidatedPurchasesRequestCode)
        {
            try
            {
                // The order is removed first, and only then is the flag cleared on the
                // consolidated request code the client sent. A failed removal leaves the flag as
                // it was.
                var response = await _apiInventoryService.RemovePurchasesOrder(id);
                if (response.IsSucceded)
                  await _apiInventoryService.UpdateHasPurchasesOrder(conslidatedPurchasesRequestCode, false);
                // Failures go through ResponseFailedMessage with the service's status code, unlike
                // the Save actions, which return the raw message.
                return response.IsSucceded
                    ? Json(new
                    {
                        success = true,
                        message = ValidationMessageRes.DeleteSuccess
                    })
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Purchases Order Error");
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        // GET: Inventory/PurchaseOrder/GetPurchasesOrder
        public async Task<ActionResult> GetPurchasesOrder()
        {
            // Returns every purchase order without paging, as plain JSON.
            var response = await _apiInventoryService.GetPurchasesOrder();

            if (!response.IsSucceded)
                return Json(new { success = false, message = response.Message });

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }



    }
}
