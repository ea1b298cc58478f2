/*
 * Manages inventory item units through the inventory API service: a paged grid read, an add or
 * edit form, save, delete, an Excel template download and an import from an uploaded file. Grid
 * paging is translated from the Kendo DataSourceRequest into the service's paging request and back
 * into a DataSourceResult. Each write action turns the service response into JSON with a success
 * message, or into ResponseFailedMessage on failure. Unexpected exceptions are logged before a
 * generic error is returned. Import reads a file already placed in the current user's temporary
 * archive folder for the selected branch.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.Inventory.IServices;
using BLL.Base;
using Models.Base.Resources;
using SharedKernel;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.ERP.INV;
using Models.ERP.Resources.GL;
using AutoMapper;
using SST.Integration.Dto;
using Models.ERP.Resources.INV;
using LogInterface = BLL.Base.LogInterface;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class ItemUnitController : BaseController
    {
        #region - Constructor -
        private readonly IApiInventoryService _apiInventoryService;
        public ItemUnitController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }
        #endregion

        #region - Index -
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14025 })]
        public ActionResult Index()
        {
            return View();
        }

        #endregion

        #region - ItemUnit_Read -
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14025 })]
        public async Task<ActionResult> ItemUnit_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid's paging request is copied onto the quick-search model before the call. The
            // paged result is then converted back into the shape the Kendo grid reads.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiInventoryService.GetItemUnit_Read(search);
            return !response.IsSucceded ? ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode) : Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region - Save -
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14026, 14027 })]
        public async Task<ActionResult> Save(int? id)
        {
            // With an id, the unit is loaded, and a failed load returns the service's failure
            // message instead of a form. Without an id, an empty model is used for a new unit.
            ItemUnitModel model;
            if (id != null)
            {
                var response = await _apiInventoryService.GetItemUnit(id);
                if (!response.IsSucceded) return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new ItemUnitModel();
            }

            // The same action serves a modal and a full page: AJAX callers get the partial view,
            // and direct navigation gets the full view.
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14026, 14027, 14029 })]
        public async Task<ActionResult> Save(ItemUnitModel model)
        {
            // Invalid model state returns before any service call. A null ItemUnitCode means a new
            // unit to add, and any other value edits the unit with that code.
            if (!ModelState.IsValid) return Json(new { Success = false, Message = GetModelError() });
            try
            {
                if (model.ItemUnitCode != null)
                {
                    var response = await _apiInventoryService.EditItemUnit(model, model.ItemUnitCode);
                    return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiInventoryService.AddItemUnit(model);
                    return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception e)
            {
                // Logged exceptions fall through to the generic error JSON below, so the client
                // still gets Success false.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Exception, "Save Item Unit Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region - Delete -
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14028 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Any rule against removing a unit is applied by the service, and its failure
                // message is relayed to the client.
                var response = await _apiInventoryService.RemoveItemUnit(id);
                return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Exception, "Delete Item Unit Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region -DownloadTemplateFile -
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14026 })]
        public async Task<ActionResult> DownloadTemplateFile()
        {
            try
            {
                // The template bytes come from the service and are written to disk under
                // ~/Template/Inventory, then served by redirecting the browser to that path. The
                // application therefore needs write access to that folder. A service failure
                // returns JSON with its message instead of a file.
                var response = await _apiInventoryService.DownloadItemUnitTemplateFile();
                if (!response.IsSucceded) return Json(new { Success = false, Message = response.Message });

                var file = response.Response;
                // FileName is overwritten before FileFullName is read to build both the redirect
                // URL and the disk path.
                file.FileName = "itemUnits";
                var fileUrl = "~/Template/Inventory/" + file.FileFullName;
                System.IO.File.WriteAllBytes(Path.Combine(Server.MapPath(fileUrl)), file.FileContent);

                return response.IsSucceded ? Redirect(fileUrl) : ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Exception, "Download Template File ItemUnit Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region - ImportFromFile -
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14026, 14029 })]
        public async Task<ActionResult> ImportFromFile(string fileName)
        {
            try
            {
                // Path.GetFileName keeps only the last name segment of fileName, so any directory
                // part sent by the client is dropped. The file is then looked up in the user's
                // folder under the selected branch's TempArchiveFolder. The whole file is read
                // into memory and always labelled .xlsx for the service.
                var sourceFile = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), Path.GetFileName(fileName));
                var dto = new PostedFileDataModel
                {
                    FileExtension = ".xlsx",
                    FileContent = System.IO.File.ReadAllBytes(sourceFile)
                };
                var response = await _apiInventoryService.ImportItemUnitFromFile(dto);
                return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Exception, "Import From File ItemUnit Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Passes a fixed array of four strings as the model of the upload window partial view. The
        /// last value matches a privilege id on ImportFromFile and on the posting Save.
        /// </summary>
        public ActionResult ImportFromUploadFile()
        {
            return PartialView(new[] { "itemUnit", "UploadFileWindow", "gridItemUnit", "14029" });
        }
        #endregion

        #region - Used For Other Controllers -
        /// <summary>
        /// Returns every item unit as one unpaged JSON list for other screens, or the service's
        /// failure message when the call does not succeed.
        /// </summary>
        public async Task<ActionResult> GetItemUnit()
        {
            var response = await _apiInventoryService.GetItemUnit();
            if (!response.IsSucceded) return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
