/*
 * Serves the inventory bill-of-materials screens and their AJAX calls, passing every request to
 * _apiInventoryService and turning each reply into a view or JSON. A reply whose IsSucceded is
 * false goes back through ResponseFailedMessage with its message and status code. Index and the
 * GET Save fill ViewBag with item units and item cards for the views, and BillMaterial_Read serves
 * paged grid rows. The POST Save checks the content lines before choosing between edit and add,
 * while Delete and the lookup actions return the service data as JSON.
 */
using BLL.Base;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class BillMaterialController : BaseController
    {
        /// <summary>
        /// Set once in the constructor and used by every action; the controller keeps no other
        /// state between calls.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;

        public BillMaterialController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #region Bill Material

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14055 })]
        public async Task<ActionResult> Index()
        {
            var itemUnits = await _apiInventoryService.GetItemUnit();
            // A null Response becomes an empty list, so the view can enumerate ViewBag.ItemUnits
            // without a null check.
            ViewBag.ItemUnits = itemUnits.Response ?? new List<ItemUnitModel>();
            var itemCards = await _apiInventoryService.GetItemCard();
            ViewBag.ItemCards = itemCards.Response ?? new List<ItemCardModel>();
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14055 })]
        public async Task<ActionResult> BillMaterial_Read([DataSourceRequest] DataSourceRequest request, InventorySearchModel searchModel)
        {
            // The grid's paging and sorting are copied into the search model before the query, and
            // the paged result is converted back into a grid result on return.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiInventoryService.GetBillMaterial(searchModel);
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14056, 14057 })]
        public async Task<ActionResult> Save(int? id)
        {
            // Only the date part of the client's local time is used, as the default Date of a new
            // record.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            BillMaterialModel model;
            // With an id the existing record is loaded for editing; without one a new record is
            // made active, dated today and given the next serial number from the service.
            if (id.HasValue)
            {
                var response = await _apiInventoryService.GetBillMaterial(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new BillMaterialModel();
                model.Date = clientDateTime.Date;
                model.IsActive = true;
                var response = await _apiInventoryService.GetNextSerialNo();
                model.SerialNo = response.Response;
            }

            var itemUnits = await _apiInventoryService.GetItemUnit();
            ViewBag.ItemUnits = itemUnits.Response ?? new List<ItemUnitModel>();

            var itemCards = await _apiInventoryService.GetItemCard();
            // Only item cards whose NatureItemCode is 1 or 4 are offered, each labelled with its
            // serial, so serial "A10" and name "Flour" become "A10 - Flour" in both languages.
            List<ItemCardModel> itemSimiAndRawMaterial = itemCards.Response.Where(p => p.NatureItemCode == 1 || p.NatureItemCode == 4)
                .Select(s => new ItemCardModel()
                {
                    ItemCardCode = s.ItemCardCode,
                    Name = s.ItemCardSerial + " - " + s.Name,
                    Arabic_Name = s.ItemCardSerial + " - " + s.Arabic_Name
                }).ToList();
            ViewBag.ItemCards = itemSimiAndRawMaterial ?? new List<ItemCardModel>();

            var getRecipe = await _apiInventoryService.GetRecipe();
            // The first recipe's code is used for every record; an empty recipe list gives 0.
            int? recipeCode = getRecipe.Response.Select(p => p.RecipeCode).FirstOrDefault();
            model.RecipeCode = recipeCode ?? 0;

            // AJAX callers get only the partial view, for example to load it inside a dialog,
            // while normal requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14056, 14057, 14059 })]
        public async Task<ActionResult> Save(BillMaterialModel model)
        {
            // An invalid model is rejected with its errors before any service call.
            if (!ModelState.IsValid)
                return Json(new { Success = false, Message = GetModelError() });

            try
            {
                // Each content line gets the header's code, or 0 when the record is new and has no
                // code yet.
                model.BillMaterialItemContent.ForEach(p => p.BillMaterialCode = model.BillMaterialCode ?? 0);
                List<int> itemCardCodeList = model.BillMaterialItemContent.Select(p => p.ItemCardCode).ToList();
                var distinctCount = itemCardCodeList.Distinct();

                // Two content lines may not share an item: codes [5, 7, 5] give a count of 3
                // against 2 distinct codes, so the save is refused.
                if (itemCardCodeList.Count != distinctCount.Count())
                {
                    return Json(new { Success = false, Message = BillMaterialRes.AddMorThanRowBySameItemCode });
                }

                // The item the bill is for may not also appear among its own content lines.
                bool checkSameItemCard = model.BillMaterialItemContent.Where(p => p.ItemCardCode == model.ItemCardCode).Select(p => p.ItemCardCode).Any();
                if (checkSameItemCard)
                {
                    return Json(new { Success = false, Message = BillMaterialRes.CannotSelectSameItemInItemContent });
                }

                // A BillMaterialCode value means the record already exists and is edited; without
                // one it is added.
                if (model.BillMaterialCode.HasValue)
                {
                    var response = await _apiInventoryService.EditBillMaterial(model, model.BillMaterialCode);
                    return response.IsSucceded
                        ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiInventoryService.AddBillMaterial(model);
                    return response.IsSucceded
                        ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and then falls through to the general error reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Bill Material Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14058 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Failures from the service carry its message and status code, and exceptions
                // reach the same general error reply as Save.
                var response = await _apiInventoryService.RemoveBillMaterial(id);
                return response.IsSucceded
                    ? Json(new { Success = true, Message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Bill Material Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// These lookup actions allow GET for JSON, so client scripts can fetch them directly.
        /// </summary>
        public async Task<ActionResult> GetBillMaterial()
        {
            var response = await _apiInventoryService.GetBillMaterial();
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetRecipe()
        {
            var response = await _apiInventoryService.GetRecipe();
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetItemCardUnitByBarCode(string barCode)
        {
            // The barcode is passed to the service unchanged; a failed lookup returns the
            // service's message.
            var response = await _apiInventoryService.GetItemCardUnitByBarCode(barCode);
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
