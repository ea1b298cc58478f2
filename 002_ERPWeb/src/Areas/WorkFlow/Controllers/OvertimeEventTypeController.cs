/*
 * Manages overtime event types by passing each request to the injected workflow API service and
 * shaping its replies for Kendo grids, forms and AJAX callers. Read returns grid rows; the GET
 * Save loads a record by id or starts a blank model; the POST Save edits or adds; Delete removes
 * by id. Save and Delete answer with a JSON status and message, using resource text when the
 * service sends no message. They log any exception and then return a general error.
 */
using BLL.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using SST.Integration.Dto;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class OvertimeEventTypeController : ERPWeb.Controllers.BaseController
    {
        private readonly IApiWorkFlowService _apiWfService;

        /// <summary>
        /// The service is supplied by constructor injection and shared by every action in this
        /// controller.
        /// </summary>
        public OvertimeEventTypeController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OvertimeEventType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The search model goes to the service. ToDataSourceResult then applies the Kendo
            // request's paging, sorting and filtering to the returned collection.
            var response = await _apiWfService.GetOvertimeEventType_Read(search);
            var result = response.Response;
            // AllowGet is required because MVC otherwise refuses JSON results for GET requests,
            // which grid reads can use.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            OvertimeEventTypeModel overtimeEventType;

            // A null id means a new record, so no service call is made and an empty model is
            // shown.
            if (id != null)
            {
                var response = await _apiWfService.GetOvertimeEventType(id.Value);
                var result = response.Response;
                overtimeEventType = result;
            }
            else
            {
                overtimeEventType = new OvertimeEventTypeModel();
            }

            // AJAX callers get the form without the layout so it can be inserted into an existing
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(overtimeEventType);

            return View(overtimeEventType);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(OvertimeEventTypeModel overtimeEventType)
        {
            // Invalid input returns before any service call, carrying the collected model errors.
            if (!ModelState.IsValid)
                return Json(new { status = false, message = GetModelError() });

            try
            {
                bool status = false;
                string message = "";

                // A non-null EventTypeCode marks an existing record to edit, with the code as the
                // key. A null code means the record is added.
                if (overtimeEventType.EventTypeCode != null)
                {
                    var response = await _apiWfService.EditOvertimeEventType(overtimeEventType, overtimeEventType.EventTypeCode);
                    message = response.Message;
                    status = response.IsSucceded;
                }
                else
                {
                    var response = await _apiWfService.AddOvertimeEventType(overtimeEventType);
                    message = response.Message;
                    status = response.IsSucceded;
                }

                // The service's message wins when present. For example, a success with an empty
                // message becomes SaveSuccess, and a failure with text keeps that text.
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
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Overtime Event Type Error");
            }

            // Reached only after an exception has been caught and logged.
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWfService.RemoveOvertimeEventType(id);
                string message = response.Message;
                bool status = response.IsSucceded;
                // Same rule as Save: a non-empty service message is kept, otherwise DeleteSuccess
                // or DeleteFailed is used.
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
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete OvertimeEventType Error");
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        public async Task<JsonResult> GetOvertimeEventType()
        {
            // Returns the service's full list as plain JSON, with no Kendo paging or filtering
            // applied.
            var response = await _apiWfService.GetOvertimeEventType();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
