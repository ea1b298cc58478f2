/*
 * Backs a maintenance-type list-and-edit screen that sends every read and write through the
 * workflow API service. The read actions feed a Kendo grid and a plain JSON list. The GET Save
 * loads an existing type or a blank one, and the POST Save edits or adds depending on whether the
 * type code is set. The write actions reply with a Success flag and a localized resource message
 * in place of the API's own message, and they log any exception before returning a general error.
 */
using BLL.Base;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using static BLL.Base.LogInterface;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MaintenanceTypeController : BaseController
    {
        private readonly IApiWorkFlowService _apiWfService;

        public MaintenanceTypeController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        // GET: MaintenanceType
        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public ActionResult Index()
        {
            return View();
        }
        
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MaintenanceType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            var resposne = await _apiWfService.GetMaintenanceType_Read(search);
            var result = resposne.Response;
            // ToDataSourceResult applies paging, sorting and filtering in memory to the whole list
            // the API returns for the quick search.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            MaintenanceTypeModel maintenanceType;
            // A null id means a new type, so a blank model is shown; otherwise the existing type
            // is fetched from the API.
            if (id != null)
            {
                var response = await _apiWfService.GetMaintenanceType(id);
                maintenanceType = response.Response;
            }
            else
            {
                maintenanceType = new MaintenanceTypeModel();
            }

            // Ajax requests receive only the partial form; full page loads receive the complete
            // view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(maintenanceType);
            }

            return View(maintenanceType);
        }
        
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MaintenanceTypeModel maintenanceType)
        {
            // Invalid model state returns the collected model errors without calling the API.
            if (!ModelState.IsValid)
            {
                return Json(new { Success = false, Msg = GetModelError() });
            }
            try
            {
                bool status;
                string message;
                // A set MaintenanceTypeCode means the record already exists and is edited under
                // that code; a null code adds a new record.
                if (maintenanceType.MaintenanceTypeCode != null)
                {
                    var response = await _apiWfService.EditMaintenanceType(maintenanceType, maintenanceType.MaintenanceTypeCode);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWfService.AddMaintenanceType(maintenanceType);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                // The API's message is replaced by the fixed localized save-success or save-failed
                // text, chosen by the response status.
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { Success = status, Msg = message });
            }
            catch (Exception ex)
            {
                // The exception is logged, and control falls through to the general-error reply
                // below.
                WriteLog(ex.ToString(), LogCategory.Error, "Save Maintenance Type Error");
            }

            return Json(new { Success = false, Msg = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWfService.RemoveMaintenanceType(id);
                bool status = response.IsSucceded;
                string message = response.Message;
                // The delete result is mapped to the localized delete messages the same way Save
                // maps its result.
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
                return Json(new { Success = status, Msg = message });
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Maintenance Type Error");
            }

            return Json(new { Success = false, Msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Returns the unfiltered list of maintenance types as JSON and allows GET requests.
        /// </summary>
        public async Task<JsonResult> GetMaintenancetype()
        {
            var response = await _apiWfService.GetMaintenanceType();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
