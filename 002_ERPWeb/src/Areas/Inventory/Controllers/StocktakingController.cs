/*
 * Serves the stocktaking screens: it loads lookup lists into ViewBag, feeds Kendo grids with
 * stocktaking master rows and per-store item rows, and sends adds, edits and deletes to the
 * inventory API. Every action goes through the injected IApiInventoryService, and the controller
 * keeps no other state. A failed API response becomes an error result through
 * ResponseFailedMessage, which receives the API's message and status code. Save and Delete also
 * catch unexpected exceptions, log them, and answer with a generic error payload instead of
 * throwing.
 */
using System.Web.Mvc;
using Models.Base;
using BLL.Base;
using Models.ERP.Resources.INV;
using Kendo.Mvc.UI;
using System.Threading.Tasks;
using ERPWeb.Controllers;
using ERPWeb.Areas.Inventory.IServices;
using System;
using SST.Integration.Dto;
using System.Collections.Generic;
using Models.ERP.INV;
using Kendo.Mvc.Extensions;
using SSTArchitectureBase.Paging;
using Models.Base.Resources;
using System.Collections;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class StocktakingController : BaseController
    {
        /// <summary>
        /// The only dependency. It is set once in the constructor and used by every action.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;

        public StocktakingController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #region Stocktaking
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.StockTaking_View })]
        public async Task<ActionResult> Index()
        {
            // The store list reaches the view only through ViewBag.StoreList. The view itself gets
            // no model.
            WebApiResponse<IList<StoreModel>> responseStoreList = await _apiInventoryService.GetStore();

            ViewBag.StoreList = responseStoreList.Response;

            return View();
        }
        #endregion Stocktaking

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.StockTaking_View })]
        public async Task<ActionResult> Stocktaking_Read([DataSourceRequest] DataSourceRequest request, SearchStockTakingModel search)
        {
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<PagingResult<StocktakingMasterModel>> searchResponse = await _apiInventoryService.GetStocktaking(search);

            if (searchResponse.IsSucceded == false)
            {
                return ResponseFailedMessage<InventoryCommonRes>(searchResponse.Message, searchResponse.StatusCode);
            }

            var dsResult = ConvertPagingResultToDataSourceResult(searchResponse.Response);

            return Json(dsResult, JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.StockTaking_View, SecurityPrivilege.StockTaking_Add, SecurityPrivilege.StockTaking_Edit })]
        public async Task<ActionResult> StocktakingDetail_Read([DataSourceRequest] DataSourceRequest request,
            int? storeCode,
            DateTime stocktakingDate,
            int? srchNatureItemCode,
            int? srchItemCategoryCode,
            int? srchItemGroupCode,
            int? srchItemTypeCode)
        {
            // With no store chosen, the action returns an empty JSON list without calling the API.
            // The shape is a plain list, not a DataSourceResult.
            if (storeCode == null)
            {
                return Json(new List<StocktakingDetailModel>(), JsonRequestBehavior.AllowGet);
            }

            WebApiResponse<IList<StocktakingDetailModel>> searchResponse = await _apiInventoryService.GetItems((int)storeCode, stocktakingDate, srchNatureItemCode, srchItemCategoryCode, srchItemGroupCode, srchItemTypeCode);

            if (searchResponse.IsSucceded == false)
            {
                return ResponseFailedMessage<InventoryCommonRes>(searchResponse.Message, searchResponse.StatusCode);
            }

            // Unlike the master read, the API returns the whole item list here. Kendo's
            // ToDataSourceResult then applies the grid's paging, sorting and filtering in memory.
            var dsResult = searchResponse.Response.ToDataSourceResult(request);

            return Json(dsResult, JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.StockTaking_Add })]
        public async Task<ActionResult> Save(int? id)
        {
            StocktakingMasterModel model;
            // A supplied id loads an existing stocktaking for editing. Without an id, a new model
            // is created and dated from DateTime.Now through GetClientDateTime.
            if (id.HasValue)
            {
                WebApiResponse<StocktakingMasterModel> response = await _apiInventoryService.GetStocktaking(id);

                if (response.IsSucceded == false)
                {
                    return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }

                model = response.Response;
            }
            else
            {
                model = new StocktakingMasterModel();
                model.StocktakingDate = GetClientDateTime(DateTime.Now);
            }

            WebApiResponse<IList<ItemCardModel>> itemCard = await _apiInventoryService.GetItemCard();
            // A null response is replaced with an empty list, so the view always receives a
            // collection. The same fallback is used for item units below.
            ViewBag.ItemCard = itemCard.Response ?? new List<ItemCardModel>();

            WebApiResponse<IList<ItemUnitModel>> itemUnit = await _apiInventoryService.GetItemUnit();
            ViewBag.ItemUnit = itemUnit.Response ?? new List<ItemUnitModel>();

            return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.StockTaking_Add, SecurityPrivilege.StockTaking_Edit })]
        public async Task<ActionResult> Save(StocktakingMasterModel model)
        {
            // Invalid posted data returns false plus the model errors, and the API is never
            // called.
            if (!ModelState.IsValid)
            {
                return Json(new AjaxReturnModel<bool, string>(false, GetModelError()));
            }

            try
            {
                // Audit is cleared before the model is sent, so any audit values posted by the
                // client are never forwarded to the API.
                model.Audit = null;

                // A non-null StocktakingMasterCode selects the edit path, which always returns.
                // Only a model without a code falls through to AddStocktaking.
                if (model.StocktakingMasterCode != null) //Edit
                {
                    WebApiResponse<StocktakingMasterModel> response = await _apiInventoryService.EditStocktaking(model, model.StocktakingMasterCode);

                    if (response.IsSucceded == true)
                    {
                        return Json(new AjaxReturnModel<bool, string>(true, ValidationMessageRes.SaveSuccess));
                    }
                    else
                    {
                        return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                    }
                }

                WebApiResponse<StocktakingMasterModel> _response = await _apiInventoryService.AddStocktaking(model);

                // Success yields true with the save message. Failure passes the API's message and
                // status code to ResponseFailedMessage.
                return _response.IsSucceded ? Json(new AjaxReturnModel<bool, string>(true, ValidationMessageRes.SaveSuccess)) : ResponseFailedMessage<InventoryCommonRes>(_response.Message, _response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Stock taking Error", false);
            }

            return Json(new AjaxReturnModel<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.StockTaking_Delete })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The outcome follows the same pattern as Save: a delete-success message when
                // IsSucceded is true, otherwise ResponseFailedMessage.
                WebApiResponse<bool> response = await _apiInventoryService.RemoveStocktaking(id);

                return response.IsSucceded ? Json(new AjaxReturnModel<bool, string>(true, ValidationMessageRes.DeleteSuccess)) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Stocktaking Error", false);
            }

            return Json(new AjaxReturnModel<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.StockTaking_View })]
        public async Task<ActionResult> Details(int id)
        {
            // The same lookup loading as Save(int?) follows, so the details view receives item
            // cards and units as well.
            WebApiResponse<StocktakingMasterModel> response = await _apiInventoryService.GetStocktaking(id);

            var model = response.Response;

            WebApiResponse<IList<ItemCardModel>> itemCard = await _apiInventoryService.GetItemCard();
            ViewBag.ItemCard = itemCard.Response ?? new List<ItemCardModel>();

            WebApiResponse<IList<ItemUnitModel>> itemUnit = await _apiInventoryService.GetItemUnit();
            ViewBag.ItemUnit = itemUnit.Response ?? new List<ItemUnitModel>();

            // An AJAX request receives a partial view without the layout. A normal request
            // receives the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

    }
}
