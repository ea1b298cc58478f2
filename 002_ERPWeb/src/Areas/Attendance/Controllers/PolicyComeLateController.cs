/*
 * Handles the come-late policy screens (grid read, details form, save and delete) through the
 * shared policy service. A policy holds up to three sets of delay fields, labelled First, Second
 * and Third, and Policy.SplitShiftsCount records how many of them are used. The GET Save rebuilds
 * the selection flags from that count. The POST Save derives the count from the flags and resets
 * the fields of the sets that are not used. Service failures return ResponseFailedMessage;
 * exceptions are logged and answered with a general error message in JSON.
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
    public class PolicyComeLateController : BaseController
    {
        #region - Ctors
        /// <summary>
        /// The constructor sets this field once, and every action uses it.
        /// </summary>
        private readonly IPolicyService _policyService;
        public PolicyComeLateController(IPolicyService policyService) : base()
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

        #region - PolicyComeLate Search
        /// <summary>
        /// Loads every come-late policy and applies the grid request to it with ToDataSourceResult.
        /// </summary>
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> PolicyComeLate_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _policyService.GetPolicyComeLate();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Save (Details)
        /// <summary>
        /// Unlike the other policy forms, this action always returns a partial view, whether or not
        /// the request is Ajax.
        /// </summary>
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(int? id)
        {
            PolicyComeLateModel model;
            if (id.HasValue)
            {
                var response = await _policyService.GetPolicyComeLate(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                model = response.Response;
                // The saved count is passed to SetSelectedProps so the form's selection flags can
                // be rebuilt from it.
                model.SetSelectedProps(model.Policy.SplitShiftsCount);
            }
            else
            {
                // The nested initializer sets PolicyTypeCode on the Policy object the model
                // already holds instead of creating a new one, so it needs the constructor to have
                // created Policy. A new record gets type code 2 with the first set selected.
                model = new PolicyComeLateModel() { Policy = { PolicyTypeCode = 2 }, SelectFirstTimeAttendance = true };
            }
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(PolicyComeLateModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() }, JsonRequestBehavior.AllowGet);

            // Flags are read from Third down to First, and the highest true flag fixes the count.
            // For example, Second true with Third false gives 2 and resets the four Third fields.
            // If no flag is set, the count and all fields stay as posted.
            if (model.SelectThirdTimeAttendance)
                model.Policy.SplitShiftsCount = 3;
            else if (model.SelectSecondTimeAttendance)
            {
                model.Policy.SplitShiftsCount = 2;
                model.ThirdAllowedDelayTime = null;
                model.ThirdIsAfterAllowedDelay = false;
                model.ThirdIsDeductedFromOverTime = false;
                model.ThirdMaximumAllowanceDeducted = null;
            }
            else if (model.SelectFirstTimeAttendance)
            {
                model.Policy.SplitShiftsCount = 1;
                model.SecondAllowedDelayTime = null;
                model.SecondIsAfterAllowedDelay = false;
                model.SecondIsDeductedFromOverTime = false;
                model.SecondMaximumAllowanceDeducted = null;
                model.ThirdAllowedDelayTime = null;
                model.ThirdIsAfterAllowedDelay = false;
                model.ThirdIsDeductedFromOverTime = false;
                model.ThirdMaximumAllowanceDeducted = null;
            }

            try
            {
                // A value in PolicyCode means edit. It is copied into Policy.PolicyCode first so
                // the nested record carries the key; a null value means add.
                if (model.PolicyCode.HasValue)
                {
                    model.Policy.PolicyCode = (int)model.PolicyCode;
                    var response = await _policyService.EditPolicyComeLate(model, model.PolicyCode);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                    return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var response = await _policyService.AddPolicyComeLate(model);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                    return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and falls through to the general error reply below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Policy Come Late Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Delete
        /// <summary>
        /// Deletes by id and replies with the same JSON shape as Save.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _policyService.RemovePolicyComeLate(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Policy Come Late Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion
    }
}
