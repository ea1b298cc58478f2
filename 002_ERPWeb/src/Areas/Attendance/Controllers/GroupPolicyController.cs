/*
 * Serves the group policy screens (index page, grid read, details form, save and delete) by
 * passing each request to the injected policy service. Every service call returns a response whose
 * IsSucceded flag chooses the path. On failure the action returns ResponseFailedMessage from the
 * base controller, carrying the service's message and status code. On success it returns a view or
 * JSON. The GET Save builds the model that the form later posts back to the POST Save. Save and
 * Delete answer with JSON objects holding success and message fields, and they turn thrown
 * exceptions into a log entry plus a general error message.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

using ERPWeb.Areas.Attendance.IServices;
using ERPWeb.Controllers;

using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;

using Models.Attendance;
using Models.Attendance.Policy;
using Models.Attendance.Resources;
using Models.Base.Resources;

using SST.Integration.Dto;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class GroupPolicyController : BaseController
    {
        #region - Ctors
        /// <summary>
        /// The constructor sets this field once, and every action uses it; the controller keeps no
        /// other state between calls.
        /// </summary>
        private readonly IPolicyService _policyService;
        public GroupPolicyController(IPolicyService policyService) : base()
        {
            _policyService = policyService;
        }
        #endregion

        #region - Index
        [Audit]
        [SSTAuthorizationActionFilterBefore()]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region - Actions

        #region - GroupPolicy Search
        /// <summary>
        /// Fetches every group policy, then ToDataSourceResult applies the grid's paging, sorting
        /// and filtering from the request to that list. AllowGet is needed because MVC refuses to
        /// return JSON to a GET request without it.
        /// </summary>
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> GroupPolicy_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _policyService.GetGroupPolicy();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Save (Details)
        /// <summary>
        /// With an id, the existing record is loaded and any service failure ends the action early.
        /// Without an id, an empty model is returned, so the same form serves both create and edit.
        /// </summary>
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(int? id)
        {
            GroupPolicyModel model;
            if (id.HasValue)
            {
                var response = await _policyService.GetGroupPolicy(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new GroupPolicyModel();
            }
            // Ajax callers get only the partial markup; a plain browser request gets the full page
            // with its layout.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// Validation errors are returned as JSON before any service call is made. Otherwise,
        /// whether GroupPolicyCode has a value decides between editing that record and adding a new
        /// one.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(GroupPolicyModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() }, JsonRequestBehavior.AllowGet);
            try
            {
                // Any value, even 0, selects edit; only null selects add.
                if (model.GroupPolicyCode.HasValue)
                {
                    var response = await _policyService.EditGroupPolicy(model, model.GroupPolicyCode);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
                    return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var response = await _policyService.AddGroupPolicy(model);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
                    return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its full text and then falls through to the general
                // error reply below, so the client still receives a JSON answer with success set
                // to false.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Group Policy Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Delete
        /// <summary>
        /// Removes the record with this id. The reply has the same JSON shape as Save, so the
        /// client can handle both in the same way.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _policyService.RemoveGroupPolicy(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Group Policy Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Policy By Type
        /// <summary>
        /// Returns the policies of the given type code as plain JSON, with no grid processing
        /// applied.
        /// </summary>
        public async Task<ActionResult> GetPolicyByType(int policyTypeCode)
        {
            var response = await _policyService.GetPolicyByType(policyTypeCode);
            if (!response.IsSucceded)
                return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Group Policy
        /// <summary>
        /// Makes the same service call as GroupPolicy_Read but returns the whole list unchanged,
        /// with no paging or filtering from a grid request.
        /// </summary>
        public async Task<ActionResult> GetGroupPolicy()
        {
            var response = await _policyService.GetGroupPolicy();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion
    }
}
