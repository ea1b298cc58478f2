/*
 * Manages Wi-Fi network records for attendance through the injected API service: a grid read, a
 * create or edit form, save and delete, each gated by privilege IDs on an attribute. Save and
 * delete pass on the service's own message when it has one. When it does not, they fall back to
 * the matching resource text for success or failure. Exceptions are logged and answered with a
 * generic error.
 */
using BLL.Base;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Base;
using Models.Base.Resources;
using ERPWeb.Areas.Attendance.IServices;
using ERPWeb.Controllers;
namespace ERPWeb.Areas.Attendance.Controllers
{
    public class WifiNetworkController : BaseController
    {
        private readonly IApiAttendanceService _apiAttendanceService;

        public WifiNetworkController(IApiAttendanceService apiAttendanceService)
        {
            _apiAttendanceService = apiAttendanceService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 15555 })]
        public ActionResult Index()
        {
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 15555 })]
        public async Task<ActionResult> WifiNetworks_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The quick search model is passed straight to the service. Kendo paging, sorting and
            // filtering are then applied to the returned list.
            var response = await _apiAttendanceService.GetWifiNetwork_Read(search);
            var result = response.Response;

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Both Save actions carry the same pair of privilege IDs.
        /// </summary>
        [SSTPermissionAction(
            SecurityPrivilegeIDs = new int[]
                { 15557, 15556 })]
        public async Task<ActionResult> Save(int? id)
        {
            WifiNetworkModel WifiNetwork;
            // With an id, the existing network is loaded. Without one, an empty model is used for
            // a new record.
            if (id.HasValue)
            {
                var resposne = await _apiAttendanceService.GetWifiNetwork(id.GetValueOrDefault());
                WifiNetwork = resposne.Response;
            }
            else
            {
                WifiNetwork = new WifiNetworkModel();
            }
            // AJAX requests get a partial view, and other requests get the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(WifiNetwork);
            }
            return View(WifiNetwork);
        }

        [HttpPost]
        [SSTPermissionAction(
            SecurityPrivilegeIDs = new int[] { 15557, 15556 })]
        public async Task<ActionResult> Save(WifiNetworkModel WifiNetworks)
        {
            // Invalid input returns status false with the model errors, without calling the
            // service.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            try
            {
                bool status;
                string message;
                // Whether WifiNetworkCode is present decides between edit and add.
                if (WifiNetworks.WifiNetworkCode.HasValue)
                {
                    var response = await _apiAttendanceService.EditWifiNetwork(WifiNetworks, WifiNetworks.WifiNetworkCode.GetValueOrDefault());
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiAttendanceService.AddWifiNetwork(WifiNetworks);
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // A non-empty service message always wins. For example, a failed save with message
                // "Duplicate" returns that text, while a failed save with an empty message returns
                // SaveFailed.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
                }
                return Json(new { status, message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Wifi Network Error");
            }
            // This line is reached only when the try block throws.
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 15558 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiAttendanceService.RemoveWifiNetwork(id);
                bool status = response.IsSucceded; 
                string message = response.Message;
                // Delete uses the same message rule as Save, with DeleteSuccess and DeleteFailed
                // as the fallbacks.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message;
                }
                return Json(new { status, message });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the generic error response.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Wifi Networks Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
    }
}
