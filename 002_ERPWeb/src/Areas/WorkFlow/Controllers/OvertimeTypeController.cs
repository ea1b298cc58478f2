/*
 * Serves the overtime type screens and their JSON endpoints by forwarding each request to an
 * injected workflow API service and reshaping what it returns. The grid read passes the service's
 * list through Kendo's ToDataSourceResult. Save and Delete reduce each service response to a
 * status and message JSON object, using resource messages when the service supplies none.
 * Exceptions in those two actions are logged and reported as a general error. The injected
 * service, set once in the constructor, is the only state the actions share.
 */
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.Base;
using Models.Base.Resources;
using BLL.Base;
using ERPWeb.Helper;
using SST.Integration.Dto;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class OvertimeTypeController : BaseController
    {
        /// <summary>
        /// The workflow API client that every action uses to fetch, add, edit or remove overtime
        /// types.
        /// </summary>
        private readonly IApiWorkFlowService _apiWfService;

        public OvertimeTypeController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        #region Actions
        //
        // GET: /OvertimeType/
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OvertimeType_Read([DataSourceRequest]DataSourceRequest request,QuickSearchModel search)
        {  
            var response = await _apiWfService.GetOvertimeType_Read(search);
            #region Translations
            var overtimetype = response.Response;
            #endregion
            // ToDataSourceResult applies the grid request's paging, sorting and filtering to the
            // returned collection. AllowGet is needed so the grid can read this JSON through a GET
            // request.
            return Json(overtimetype.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        //Save OvertimeType

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            OvertimeTypeModel overtimeType;
            // A missing id means the form is for a new overtime type and gets an empty model. Any
            // id loads the existing record from the service.
            if (id.HasValue)
            {
                var response = await _apiWfService.GetOvertimeType(id.Value);
                overtimeType = response.Response;
            }
            else
            {
                overtimeType = new OvertimeTypeModel();
            }
            // An AJAX request gets only the partial markup so it can be inserted into an existing
            // page. Any other request gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(overtimeType);
            return View(overtimeType);
        }
        
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(OvertimeTypeModel overtimeType)
        {
            // An invalid model is rejected with its errors before the service is called.
            if (!ModelState.IsValid)
            {
                var error = GetModelError();
                return Json(new { status = false, message = error }
                    );
            }
            try
            {
                bool status;
                string message;
                // The presence of a code decides between edit and add. For example, a code of 5
                // calls EditOvertimeType with 5, while a null code calls AddOvertimeType.
                if (overtimeType.OvertimeTypeCode.HasValue)
                {
                    var response = await _apiWfService.EditOvertimeType(overtimeType, overtimeType.OvertimeTypeCode);
                    message = response.Message;
                    status = response.IsSucceded;
                }
                else
                {
                    var response = await _apiWfService.AddOvertimeType(overtimeType);
                    message = response.Message;
                    status = response.IsSucceded;
                }
                if (status)
                {
                    status = true;
                    // A non-empty message from the service takes precedence. A null or empty
                    // message is replaced by the generic save result text.
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
                }
                return Json(new { status = status, message = message });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the general error response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Overtime Type Error", false);
            }
            // Reached only when the service call or the response handling threw.
            return Json(new { status = false, message = ValidationMessageRes.GeneralError});
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try 
            {
                var response = await _apiWfService.RemoveOvertimeType(id);
                bool status = response.IsSucceded;
                string message = response.Message;
                if (status)
                {
                    status = true;
                    // As in Save, the service's own message wins, and the resource text is used
                    // only when it is null or empty.
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message;
                }
                return Json(new { status = status, message = message});

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete OvertimeType Error", false);
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// The nullable code is passed unchanged, and the service result is returned as bare JSON
        /// without a wrapper.
        /// </summary>
        public async Task<JsonResult> GetFactor(int? overTypeCode)
        {
            var response = await _apiWfService.GetFactorbyOverTimeType(overTypeCode);
            var approvalStatus = response.Response;
            return Json(approvalStatus ,JsonRequestBehavior.AllowGet);
        }


        public async Task<JsonResult> GetOvertimeTypeByCode(int overtimeTypeCode)
        {
            var response = await _apiWfService.GetOvertimeType(overtimeTypeCode);
            var overtimeType = response.Response;
            // The model is wrapped under a "response" property, unlike GetFactor, so callers must
            // unwrap it.
            return Json(new { response = overtimeType }, JsonRequestBehavior.AllowGet);
        }
        public async Task<JsonResult> GetOvertimeType(int? employeeCode, DateTime? overtimeDate)
        {
            // Both filters may be null and are passed to the service unchanged.
            var response = await _apiWfService.GetOvertimeTypebyEmpId(employeeCode, overtimeDate);
            var overtimeType = response.Response;
            return Json(new { response = overtimeType }, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
