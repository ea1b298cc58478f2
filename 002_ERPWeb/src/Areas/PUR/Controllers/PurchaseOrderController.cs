/*
 * Serves the purchase order screens: it lists orders, edits orders tied to a consolidated purchase
 * request, and handles direct orders that have no such request. List and detail reads turn Kendo
 * grid requests into service calls, then fill in display fields before returning JSON. Most of
 * these display fields are item and unit names chosen by the current language. Saves and deletes
 * of request-linked orders also set or clear a "has purchases order" flag on the consolidated
 * request, but only after the order call succeeds. Every failure comes back as a ReturnedResult
 * with Result false instead of an exception.
 */
using AutoMapper;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Areas.PUR.IServices;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.IdentityModel.Tokens;
using Models.ERP.INV;
using Models.ERP.PUR;
using Models.ERP.Resources.PUR;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.PUR.Controllers
{
    using Models = global::Models;
    public class PurchaseOrderController : BaseController
    {
        /// <summary>
        /// Purchase order data, inventory item cards and workflow request data each come from their
        /// own API service, so one screen often needs two or three round trips.
        /// </summary>
        private readonly IApiServicePUR _apiServicePUR;
        private readonly IApiInventoryService _apiInventoryService;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// The services are supplied from outside and only stored, so tests can pass in fakes.
        /// </summary>
        public PurchaseOrderController(IApiServicePUR apiServicePUR
, IApiWorkFlowService apiWorkFlowService, IApiInventoryService apiInventoryService)
        {
            _apiServicePUR = apiServicePUR;
            _apiWorkFlowService = apiWorkFlowService;
            _apiInventoryService = apiInventoryService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)PurchaseOrderPrivilege.View })]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Paging, sorting and filtering come from the grid's DataSourceRequest; the search model
        /// carries those paging settings through to the service call.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)PurchaseOrderPrivilege.View })]
        public async System.Threading.Tasks.Task<ActionResult> PurchaseOrder_Read([DataSourceRequest] DataSourceRequest request, Models.ERP.PUR.SearchPurchasesOrderModel search)
        {
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiServicePUR.GetPurchasesOrder_Read(search);

            // Master request numbers are only looked up when the page has rows, which avoids a
            // workflow call with an empty code list.
            if (response.IsSucceded && response.Response?.Count > 0)
                await SetMasterRequestNo(response.Response.Items);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Fetches master request numbers for a whole page in one workflow call, then matches them
        /// to orders in memory. Orders with no consolidated request code are sent as 0 and left
        /// unchanged afterwards. For example, codes [5, null, 9] are sent as [5, 0, 9], and only
        /// the first and third orders get a MasterRequestNo and the consolidated flag.
        /// </summary>
        private async System.Threading.Tasks.Task SetMasterRequestNo(IList<PurchasesOrderModel> purchasesOrders)
        {
            var getMasterRequestNumbersByIdz = await _apiWorkFlowService.GetMasterRequestNumbersByIdz(purchasesOrders.Select(p => p.ConslidatedPurchasesRequestCode ?? 0).ToList());
            var responseMasterRequestNumbersByIdz = getMasterRequestNumbersByIdz.Response;
            foreach (var purchasesOrder in purchasesOrders)
            {
                if (purchasesOrder.ConslidatedPurchasesRequestCode.HasValue)
                {
                    // If the workflow reply has no entry for the code, MasterRequestNo becomes 0,
                    // yet the order is still marked as coming from a consolidated request.
                    purchasesOrder.MasterRequestNo = responseMasterRequestNumbersByIdz.FirstOrDefault(p => p.MasterRequestCode == purchasesOrder.ConslidatedPurchasesRequestCode)?.MasterRequestNo ?? 0;
                    purchasesOrder.IsConslidatedPurchasesRequest = true;
                }
            }
        }

        /// <summary>
        /// Picks one of three detail sources. A new order (purchasesOrderCode 0) whose consolidated
        /// code differs from constConslidatedPurchasesRequestCode gets its lines from that
        /// consolidated request. An existing order whose consolidated code equals the constant gets
        /// its saved lines. Any other mix returns an empty grid.
        /// </summary>
        public async System.Threading.Tasks.Task<ActionResult> PurchasesOrderDetails_Read([DataSourceRequest] DataSourceRequest request, int? purchasesOrderCode, int? conslidatedPurchasesCode, int constConslidatedPurchasesRequestCode)
        {
            // A null consolidated code counts as 0 here. A null purchasesOrderCode does not equal
            // 0, so this branch is skipped. Example: purchasesOrderCode 0, consolidated 5,
            // constant 3 takes this branch; 12, 3, 3 takes the next; 12, 7, 3 falls to the empty
            // list.
            if (conslidatedPurchasesCode.GetValueOrDefault() != constConslidatedPurchasesRequestCode && purchasesOrderCode == 0)
            {
                var getPurchasesRequests = await _apiWorkFlowService.GetConslidatedPurchasesRequest(conslidatedPurchasesCode);

                var purchasesRequests = getPurchasesRequests.Response;

                // Only item, unit and quantity are copied from the request lines; price and other
                // order fields stay at their defaults for the user to fill in.
                var purchasesOrderDetail = purchasesRequests.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestDetailNavigations.Select(x => new PurchasesOrderDetailModel
                {
                    ItemCardCode = x.ItemCardCode,
                    ItemUnitCode = x.ItemUnitCode,
                    Quantity = x.Quantity
                }).ToList();

                // Item cards for all lines are loaded in one call so the names can be filled in
                // without a query per line.
                var itemCardsResponse = await _apiInventoryService.GetListItemCardsByCodes(purchasesOrderDetail.Select(x => x.ItemCardCode).ToList());
                SetPurchaseOrderDetailsPropFromConslidated(purchasesOrderDetail, itemCardsResponse.Response);
                return Json(purchasesOrderDetail.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (purchasesOrderCode != 0 && conslidatedPurchasesCode == constConslidatedPurchasesRequestCode)
            {
                // A null code cannot reach this point as null, because the condition above already
                // checked it, so GetValueOrDefault only unwraps the value.
                var response = await _apiServicePUR.GetPurchasesOrderDetails(purchasesOrderCode.GetValueOrDefault());
                var purchasesOrderDetail = response.Response;

                SetPurchaseOrderDetailsPropEditMode(purchasesOrderDetail);
                return Json(purchasesOrderDetail.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else
            {
                var purchasesOrderDetailModel = new List<PurchasesOrderDetailModel>();
                return Json(purchasesOrderDetailModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Fills display names on lines built from a consolidated request. It expects every line's
        /// ItemCardCode to be among the loaded item cards and its ItemUnitCode to be among that
        /// card's units. A line with no match hits a null dereference, which makes the whole read
        /// fail.
        /// </summary>
        private void SetPurchaseOrderDetailsPropFromConslidated(List<PurchasesOrderDetailModel> purchasesOrderDetailList, IList<ItemCardModel> itemCardsList)
        {
            foreach (var item in purchasesOrderDetailList)
            {
                var itemCard = itemCardsList.Where(p => p.ItemCardCode == item.ItemCardCode).FirstOrDefault();
                var itemUnitCard = itemCardsList.Where(p => p.ItemCardCode == item.ItemCardCode).FirstOrDefault().ItemCardUnit;
                // Arabic users see Arabic_Name and every other language sees Name; the same rule
                // is used in all name lookups in this controller.
                item.ItemCardName = CurrentLanguage == Models.Base.Languages.Arabic ? itemCard.Arabic_Name : itemCard.Name;
                item.ItemUnitName = CurrentLanguage == Models.Base.Languages.Arabic ? itemUnitCard.FirstOrDefault(u => u.ItemUnitCode == item.ItemUnitCode).ItemUnit.Arabic_Name : itemUnitCard.FirstOrDefault(u => u.ItemUnitCode == item.ItemUnitCode).ItemUnit.Name;
            }
        }

        /// <summary>
        /// Expects each saved line to come back with its ItemCard and ItemUnit already loaded,
        /// since the names are read straight from them without any further lookup.
        /// </summary>
        private void SetPurchaseOrderDetailsPropEditMode(List<PurchasesOrderDetailModel> purchasesOrderDetailList)
        {
            foreach (var purchasesOrderDetail in purchasesOrderDetailList)
            {
                purchasesOrderDetail.ItemCardName = CurrentLanguage == Models.Base.Languages.Arabic ? purchasesOrderDetail.ItemCard.Arabic_Name : purchasesOrderDetail.ItemCard.Name;
                purchasesOrderDetail.ItemUnitName = CurrentLanguage == Models.Base.Languages.Arabic ? purchasesOrderDetail.ItemUnit.Arabic_Name : purchasesOrderDetail.ItemUnit.Name;
            }
        }

        /// <summary>
        /// Opens the editor for a request-linked order. With an id it loads the order and fills
        /// line names; without one it starts a blank order dated at the client's local time.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)PurchaseOrderPrivilege.Add, (int)PurchaseOrderPrivilege.Edit })]
        public async System.Threading.Tasks.Task<ActionResult> Save(int? id)
        {
            // The client time is taken from the current UTC time, so the default order and
            // shipment dates match the user's clock and not the server's.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            PurchasesOrderModel model;
            if (id != null)
            {
                var response = await _apiServicePUR.GetPurchasesOrder(id);

                if (!response.IsSucceded)
                {
                    return Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = response.Message
                    });
                }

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

            // Ajax calls get only the partial view, for use in a dialog; direct navigation gets
            // the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        #region CRUD

        /// <summary>
        /// Allows add, edit and approve, so approval saves go through this same action.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)PurchaseOrderPrivilege.Add, (int)PurchaseOrderPrivilege.Edit, (int)PurchaseOrderPrivilege.Approve })]
        public async System.Threading.Tasks.Task<ActionResult> Save(PurchasesOrderModel model)
        {
            try
            {
                // Any line priced at zero rejects the whole save before the service is called.
                if (model.PurchasesOrderDetails.Any(p => p.UnitPrice == 0))
                    return Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = Models.ERP.Resources.PUR.PurchaseRes.MsgUnitPriceMustBeGraterThanZero
                    });

                // Request-linked orders must name a consolidated request, since the flag updates
                // below depend on it.
                if (model.ConslidatedPurchasesRequestCode == null)
                    return Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = PurchaseRes.MsgConslidatedPurchasesRequestCodeRequired
                    });

                if (model.PurchasesOrderCode != null)
                {
                    var response = await _apiServicePUR.EditPurchasesOrder(model, model.PurchasesOrderCode);
                    // constConslidatedPurchasesRequestCode holds the request the order was linked
                    // to when it was loaded. If the user switched requests, for example from 3 to
                    // 7, request 3 is freed (flag false) and request 7 is taken (flag true). This
                    // happens only after the edit succeeds, so a failed edit leaves both flags as
                    // they were.
                    if (response.IsSucceded && model.constConslidatedPurchasesRequestCode != model.ConslidatedPurchasesRequestCode)
                    {
                        var updateHasPurchasesOrderOld = await _apiServicePUR.UpdateHasPurchasesOrder(model.constConslidatedPurchasesRequestCode, false);
                        var updateHasPurchasesOrderNew = await _apiServicePUR.UpdateHasPurchasesOrder(model.ConslidatedPurchasesRequestCode ?? 0, true);
                    }


                    return response.IsSucceded ? Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = true,
                        ErrorMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccess,
                    }) : Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = response.Message
                    });
                }
                else
                {
                    // A new order marks its consolidated request as taken only once the add has
                    // succeeded.
                    var response = await _apiServicePUR.AddPurchasesOrder(model);
                    if (response.IsSucceded)
                        await _apiServicePUR.UpdateHasPurchasesOrder(model.ConslidatedPurchasesRequestCode ?? 0, true);


                    return response.IsSucceded ? Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = true,
                        ErrorMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccess,
                    }) : Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = response.Message
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and then falls through to the general error reply below,
                // so the client always gets JSON back.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Save Purchases Order Error");
            }
            return Json(new Models.Base.ReturnedResult<bool, string>
            {
                Result = false,
                ErrorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// Same as the request-linked editor, but it also puts the item card list into ViewBag for
        /// picking items freely.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)PurchaseOrderPrivilege.DirectPurchasesOrderAdd, (int)PurchaseOrderPrivilege.DirectPurchasesOrderEdit })]
        public async System.Threading.Tasks.Task<ActionResult> SaveDirectPurchasesOrder(int? id)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            PurchasesOrderModel model;
            if (id != null)
            {
                var response = await _apiServicePUR.GetPurchasesOrder(id);

                if (!response.IsSucceded)
                {
                    return Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = response.Message
                    });
                }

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

            var itemCard = (await _apiInventoryService.GetItemCard()).Response;
            var itemUnit = await _apiInventoryService.GetItemUnit();
            // A null unit list is treated as empty, so the unit name is null when no units come
            // back.
            var itemUnitResponse = itemUnit.Response ?? new List<ItemUnitModel>();
            // Builds picker entries whose names are prefixed by the serial, e.g. serial A01 and
            // name Bolt give "A01 - Bolt". The default unit is the card's first unit marked
            // IsDefault. With none, the code becomes 0 and the unit name is taken from a unit with
            // code 0 if one exists, otherwise it is null.
            var result = itemCard.Select(s => new ItemCardModel
            {
                ItemCardCode = s.ItemCardCode,
                Name = s.ItemCardSerial + " - " + s.Name,
                Arabic_Name = s.ItemCardSerial + " - " + s.Arabic_Name,
                DefaultItemUnitCode = s.ItemCardUnit.Where(p => p.IsDefault).Select(p => p.ItemUnitCode).FirstOrDefault(),
                ItemUnitName = itemUnitResponse.Where(p => p.ItemUnitCode == s.ItemCardUnit.Where(x => x.IsDefault).Select(x => x.ItemUnitCode).FirstOrDefault())
                                               .Select(p => CurrentLanguage == Models.Base.Languages.Arabic ? p.Arabic_Name : p.Name).FirstOrDefault()
            }).ToList();

            ViewBag.ItemCard = result;
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// Direct orders have no consolidated request, so there is no request-code check and no
        /// flag update here.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)PurchaseOrderPrivilege.DirectPurchasesOrderAdd, (int)PurchaseOrderPrivilege.DirectPurchasesOrderEdit, (int)PurchaseOrderPrivilege.DirectPurchasesOrderApprove })]
        public async System.Threading.Tasks.Task<ActionResult> SaveDirectPurchasesOrder(PurchasesOrderModel model)
        {
            try
            {
                if (model.PurchasesOrderDetails.Any(p => p.UnitPrice == 0))
                    return Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = Models.ERP.Resources.PUR.PurchaseRes.MsgUnitPriceMustBeGraterThanZero
                    });
                // Direct lines are entered by hand, so a zero quantity is also rejected;
                // request-linked lines get their quantity from the request.
                if (model.PurchasesOrderDetails.Any(p => p.Quantity == 0))
                    return Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = Models.ERP.Resources.PUR.PurchaseRes.MsgQuantityMustBeGraterThanZero
                    });

                if (model.PurchasesOrderCode != null)
                {
                    var response = await _apiServicePUR.EditPurchasesOrder(model, model.PurchasesOrderCode);

                    return response.IsSucceded ? Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = true,
                        ErrorMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccess,
                    }) : Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = response.Message
                    });
                }
                else
                {
                    var response = await _apiServicePUR.AddPurchasesOrder(model);

                    return response.IsSucceded ? Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = true,
                        ErrorMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccess,
                    }) : Json(new Models.Base.ReturnedResult<bool, string>
                    {
                        Result = false,
                        ErrorMessage = response.Message
                    });
                }
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Save Purchases Order Error");
            }
            return Json(new Models.Base.ReturnedResult<bool, string>
            {
                Result = false,
                ErrorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError
            });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)PurchaseOrderPrivilege.Delete })]
        public async System.Threading.Tasks.Task<ActionResult> Delete(int id, int conslidatedPurchasesRequestCode)
        {
            try
            {
                // The order is removed first and the consolidated request is freed only if that
                // works. The caller must pass the request code, because the order is gone once
                // removed and can no longer supply it.
                var response = await _apiServicePUR.RemovePurchasesOrder(id);
                if (response.IsSucceded)
                    await _apiServicePUR.UpdateHasPurchasesOrder(conslidatedPurchasesRequestCode, false);

                return response.IsSucceded ? Json(new Models.Base.ReturnedResult<bool, string>
                {
                    Result = true,
                    ErrorMessage = Models.Base.Resources.ValidationMessageRes.DeleteSuccess,
                }) : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Delete Purchases Order Error");
            }
            return Json(new Models.Base.ReturnedResult<bool, string>
            {
                Result = false,
                ErrorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError
            });
        }
        #endregion
        /// <summary>
        /// Returns every purchase order without paging, as JSON that GET requests can read, e.g.
        /// for filling a drop-down.
        /// </summary>
        public async System.Threading.Tasks.Task<ActionResult> GetPurchasesOrder()
        {
            var response = await _apiServicePUR.GetPurchasesOrder();

            return response.IsSucceded ? Json(response.Response, JsonRequestBehavior.AllowGet)
                : Json(new Models.Base.ReturnedResult<bool, string>
                {
                    Result = false,
                    ErrorMessage = response.Message
                });
        }
    }
}
