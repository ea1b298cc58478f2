/*
 * Manages leave-early attendance policies through the injected policy service with a grid read, a
 * create/edit form, a save and a delete. The form shows one to three attendance periods chosen by
 * checkboxes. Loading maps the stored split-shift count onto those checkboxes, and saving maps
 * them back to a count and clears the allowed-time settings of the unticked periods. Save and
 * delete answer with JSON carrying a success flag and message, and service failures go through
 * ResponseFailedMessage.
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
    public class PolicyLeaveEarlyController : BaseController
    {
        private readonly IPolicyService _policyService;

        public PolicyLeaveEarlyController(IPolicyService policyService)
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
        public async Task<ActionResult> PolicyLeaveEarly_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _policyService.GetPolicyLeaveEarly();
            // On failure the service message and status code go to ResponseFailedMessage, so a
            // missing list is never serialized.
            return response.IsSucceded ?
                Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet) :
                ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
        }
        #endregion Index

        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            PolicyLeaveEarlyModel model;
            // With an id the stored policy is loaded for editing, and without one a blank policy
            // is prepared.
            if (id.HasValue)
            {
                var response = await _policyService.GetPolicyLeaveEarly(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                // The first period is ticked before the switch, so a count outside 1 to 3 still
                // reaches the default branch with the first checkbox selected.
                response.Response.SelectFirstTimeAttendance = true;

                model = response.Response;

                // Each count ticks that many periods. For example, a count of 2 ticks the first
                // and second periods and leaves the third unticked.
                switch (model.Policy.SplitShiftsCount)
                {
                    case 1:
                        model.SelectFirstTimeAttendance = true;
                        break;
                    case 2:
                        model.SelectFirstTimeAttendance = true;
                        model.SelectSecondTimeAttendance = true;
                        break;
                    case 3:
                        model.SelectFirstTimeAttendance = true;
                        model.SelectSecondTimeAttendance = true;
                        model.SelectThirdTimeAttendance = true;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                model = new PolicyLeaveEarlyModel();
                // New policies carry policy type code 3 and start with only the first period
                // ticked.
                model.Policy.PolicyTypeCode = 3;
                model.SelectFirstTimeAttendance = true;
            }
            // An AJAX request gets only the partial markup, and a normal request gets the full
            // view.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PolicyLeaveEarlyModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, content = GetModelError() });
            try
            {
                // The highest ticked period decides the count, so ticking the third gives 3
                // whatever the others hold. For example, first and second ticked with third
                // unticked gives 2 and clears the third period's allowed-time fields. If no box is
                // ticked, the posted count and fields stay as they are.
                if (model.SelectThirdTimeAttendance)
                    model.Policy.SplitShiftsCount = 3;
                else if (model.SelectSecondTimeAttendance)
                {
                    model.Policy.SplitShiftsCount = 2;
                    model.ThirdAfterAllowedTime = false;
                    model.ThirdAllowedTime = null;
                }
                else if (model.SelectFirstTimeAttendance)
                {
                    model.Policy.SplitShiftsCount = 1;
                    model.SecondAfterAllowedTime = false;
                    model.SecondAllowedTime = null;
                    model.ThirdAfterAllowedTime = false;
                    model.ThirdAllowedTime = null;
                }
                // Copies the form's policy code into the nested policy before the edit-or-add
                // choice, using 0 for a new policy.
                model.Policy.PolicyCode = model.PolicyCode.GetValueOrDefault();
                WebApiResponse<PolicyLeaveEarlyModel> response;
                // A posted policy code means an edit of that policy, and otherwise a new one is
                // added.
                if (model.PolicyCode.HasValue)
                {
                    response = await _policyService.EditPolicyLeaveEarly(model, model.PolicyCode);
                    return response.IsSucceded ?
                        Json(new { success = true, content = ValidationMessageRes.SaveSuccess }) :
                        ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);

                }
                response = await _policyService.AddPolicyLeaveEarly(model);
                return response.IsSucceded ?
                    Json(new { success = true, content = ValidationMessageRes.SaveSuccess }) :
                    ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the generic error reply
                // below.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Policy Leave Early Error", false);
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
                var response = await _policyService.RemovePolicyLeaveEarly(id);
                return response.IsSucceded ?
                    Json(new { success = true, content = ValidationMessageRes.DeleteSuccess }) :
                    ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Policy Leave Early Error", false);
                return Json(new { success = false, content = ValidationMessageRes.GeneralError });
            }
        }

        #endregion Delete

    }
}
