/*
 * Manages fingerprint check-in and check-out records for employees on projects through the
 * workflow API service. The read action turns the Kendo grid request into a paging request so the
 * service pages the data, then maps the paged result back to a grid result. Save and LogOut each
 * have a GET that builds or loads a model for a form and a POST that validates the edited model
 * and sends it to the service. Delete removes a record by id. Every POST answers with JSON holding
 * success and message, and any exception is logged and turned into the general error message.
 */
using BLL.Base;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.WorkFlow;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Threading.Tasks;
using System.Web.Hosting;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    using Models = global::Models;
    public class FingerPrintInOutProjectController : BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public FingerPrintInOutProjectController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] {
         (int)global::Models.Base.SecurityPrivilegeIDs.ViewListFingerprintsinandoutProjects,
        })]
        public ActionResult Index()
        {
            return View();
        }


        /// <summary>
        /// Paging is done by the service: the search model carries paging derived from the grid
        /// request, so only the requested page comes back.
        /// </summary>
        public async Task<ActionResult> FingerPrintInOutProject_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            searchModel.PagingRequest = this.ConvertDataSourceRequestToPagingRequest(request);
            // The form's search dates are copied into FromRequestDate and ToRequestDate, the date
            // fields sent with the search model.
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;
            // A missing employee id is sent as 0; for example, null becomes 0 before the call.
            searchModel.SrchEmployeeId = searchModel.SrchEmployeeId.GetValueOrDefault();
            // Page and PageSize are written back from the converted paging request, so the grid
            // request matches the page the service was asked for.
            request.Page = searchModel.PagingRequest.Page;
            request.PageSize = searchModel.PagingRequest.PageSize;
            WebApiResponse<PagingResult<EmployeeFingerAreaPointModel>> Response = await _apiWorkFlowService.GetFingerPrintInOutProject(searchModel);
            var result = Response.Response;
            // A null service response is replaced by an empty PagingResult, so the conversion
            // always gets an object and the grid receives an empty result.
            if (result == null)
            {
                result = new PagingResult<EmployeeFingerAreaPointModel>();
            }
            return Json(this.ConvertPagingResultToDataSourceResult<EmployeeFingerAreaPointModel>(result), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] {
        (int)global::Models.Base.SecurityPrivilegeIDs.AddFingerInandOutEmployeesProject,
        (int)global::Models.Base.SecurityPrivilegeIDs.LogOutFingerInandOutEmployeesProject,
        })]
        public async Task<ActionResult> Save(int? id)
        {
            // With an id, the existing record is loaded for editing. Without one, a new record
            // starts at the current UTC time passed through GetClientDateTime.
            var model = new FingerPrintInProjectModel();
            if (id.HasValue)
            {
                WebApiResponse<FingerPrintInProjectModel> response = await this._apiWorkFlowService.GetFingerPrintInProject(id);
                model = response.Response;
            }
            else
            {
                model.CheckDateTime = GetClientDateTime(DateTime.UtcNow);
            }

            // Ajax callers get the partial form; other requests get the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] {
         (int)global::Models.Base.SecurityPrivilegeIDs.EditFingerInandOutEmployeesProject,
        })]
        [HttpPost]
        public async Task<ActionResult> Save(FingerPrintInProjectModel model)
        {
            // Invalid input returns the model errors as JSON without calling the service.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            try
            {
                var message = string.Empty;
                WebApiResponse<int> response = await _apiWorkFlowService.SaveFingerPrintInProject(model);
                // On success the generic save message is returned; on failure the service's
                // message and status code are passed to ResponseFailedMessage.
                return response.IsSucceded
                    ? Json(new { success = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                    : this.ResponseFailedMessage<Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to the general error reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save FingerPrint In Project Error", false);
            }

            return Json(new { success = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] {
         (int)global::Models.Base.SecurityPrivilegeIDs.DeleteFingerInandOutEmployeesProject,
        })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The outcome depends only on the service's IsSucceded flag, which picks
                // DeleteSuccess or DeleteFailed; the service's own message is not returned.
                WebApiResponse<bool> response = await _apiWorkFlowService.RemoveFingerPrintInProject(id);
                var status = response.IsSucceded;
                string message;
                if (status)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }
                return Json(new { success = status, message });

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete FingerPrint InOut Project  Error", false);
            }
            return Json(new { success = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] {
         (int)global::Models.Base.SecurityPrivilegeIDs.AddFingerInandOutEmployeesProject,
        (int)global::Models.Base.SecurityPrivilegeIDs.LogOutFingerInandOutEmployeesProject,
        })]
        public async Task<ActionResult> LogOut(int id)
        {
            // Unlike Save, LogOut always loads an existing record by id, and the loaded model
            // replaces the empty one created first.
            var model = new FingerPrintInProjectModel();
            WebApiResponse<FingerPrintInProjectModel> response = await this._apiWorkFlowService.GetFingerPrintInProject(id);
            model = response.Response;
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] {
        (int)global::Models.Base.SecurityPrivilegeIDs.EditFingerInandOutEmployeesProject,
        })]
        [HttpPost]
        public async Task<ActionResult> LogOut(FingerPrintOutProjectModel model)
        {
            // Follows the same flow as the Save POST, but the check-out model goes to
            // SaveFingerPrintOutProject.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            try
            {
                var message = string.Empty;
                WebApiResponse<int> response = await _apiWorkFlowService.SaveFingerPrintOutProject(model);
                return response.IsSucceded
                    ? Json(new { success = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                    : this.ResponseFailedMessage<Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save FingerPrint In Project Error", false);
            }

            return Json(new { success = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }


    }
}
