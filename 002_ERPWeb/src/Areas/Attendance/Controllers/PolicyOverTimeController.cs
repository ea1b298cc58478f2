/*
 * Manages overtime attendance policies through the injected policy service with a grid read, a
 * create/edit form, a save and a delete. Loading hands the stored split-shift count to the model's
 * SetSelectedProps to tick the period checkboxes. Saving derives the count from the ticked boxes
 * and clears the overtime settings of the periods beyond it before calling the service. Replies
 * are JSON with a success flag and message, or ResponseFailedMessage when the service reports
 * failure.
 */
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System;
using BLL.Base;
using Models.Attendance.Policy;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base;
using ERPWeb.Areas.Attendance.IServices;
using Models.Base.Resources;
using Models.Attendance.Resources;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class PolicyOverTimeController : BaseController
    {
        private readonly IPolicyService _policyService;

        public PolicyOverTimeController(IPolicyService policyService)
        {
            _policyService = policyService;
        }

        #region Index
        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PolicyOverTime_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _policyService.GetPolicyOverTime();
            return response.IsSucceded ?
                Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet) :
                ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
        }
        #endregion Index

        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            PolicyOverTimeModel model;
            if (id.HasValue)
            {
                var response = await _policyService.GetPolicyOverTime(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                model = response.Response;
                // The model maps the count onto its own selection flags.
                model.SetSelectedProps(model.Policy.SplitShiftsCount);
            }
            else
            {
                model = new PolicyOverTimeModel();
                // New policies carry policy type code 5 and start with only the first period
                // ticked.
                model.Policy.PolicyTypeCode = 5;
                model.SelectFirstTimeAttendance = true;
            }
            // An AJAX request gets only the partial markup, and a normal request gets the full
            // view.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PolicyOverTimeModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, content = GetModelError() });
            // The highest ticked period decides the count. For example, first and second ticked
            // gives 2 and resets the third period's calc-after minute, minimum and maximum counts
            // to null and its ignore flag to false. If nothing is ticked, the count and all period
            // fields stay as posted. This trimming runs before the try block, so its exceptions
            // are not caught below.
            if (model.SelectThirdTimeAttendance)
                model.Policy.SplitShiftsCount = 3;
            else if (model.SelectSecondTimeAttendance)
            {
                model.Policy.SplitShiftsCount = 2;
                model.ThirdCalcOverTimeAfterMinute = null;
                model.ThirdIgnoreOverTime = false;
                model.ThirdMaximumTimeCount = null;
                model.ThirdMinimumTimeCount = null;
            }
            else if (model.SelectFirstTimeAttendance)
            {
                model.Policy.SplitShiftsCount = 1;
                model.SecondCalcOverTimeAfterMinute = null;
                model.SecondIgnoreOverTime = false;
                model.SecondMaximumTimeCount = null;
                model.SecondMinimumTimeCount = null;
                model.ThirdCalcOverTimeAfterMinute = null;
                model.ThirdIgnoreOverTime = false;
                model.ThirdMaximumTimeCount = null;
                model.ThirdMinimumTimeCount = null;
            }
            try
            {
                WebApiResponse<PolicyOverTimeModel> response;
                // The nested policy code is copied only on the edit branch, so an add sends the
                // nested code as posted.
                if (model.PolicyCode.HasValue)
                {
                    model.Policy.PolicyCode = model.PolicyCode.GetValueOrDefault();
                    response = await _policyService.EditPolicyOverTime(model, model.PolicyCode);
                    return response.IsSucceded ?
                        Json(new { success = true, content = ValidationMessageRes.SaveSuccess }) :
                        ResponseFailedMessage<PolicyRes>(response.Message , response.StatusCode);

                }
                response = await _policyService.AddPolicyOverTime(model);
                return response.IsSucceded ?
                    Json(new { success = true, content = ValidationMessageRes.SaveSuccess }) :
                    ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the generic error reply
                // below.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Policy OverTime Error", false);
            }

            return Json(new { success = false, content = ValidationMessageRes.GeneralError });
        }

        #endregion Save

        #region Delete
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Removes the policy by id. A service failure and a thrown exception both produce
                // a reply with success false.
                var response = await _policyService.RemovePolicyOverTime(id);
                return response.IsSucceded ?
                    Json(new { success = true, content = ValidationMessageRes.DeleteSuccess }) :
                    ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Policy OverTime Error", false);
                return Json(new { success = false, content = ValidationMessageRes.GeneralError });
            }
        }

        #endregion Delete

    }
}
