/*
 * Handles the come-early policy screens (grid read, details form, save and delete) through the
 * shared policy service. The model carries First, Second and Third selection flags, each with its
 * own set of fields. Policy.SplitShiftsCount stores how many of those sets are in use, from 1 to
 * 3. The GET Save passes the stored count to SetSelectedProps so the form's flags can be rebuilt
 * from it. The POST Save turns the flags back into a count and clears the fields of unused sets
 * before it adds or edits. Service failures go through ResponseFailedMessage; exceptions are
 * logged and answered with a general error JSON.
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
    public class PolicyComeEarlyController : BaseController
    {
        #region - Ctors
        /// <summary>
        /// The constructor sets this field once, and every action uses it.
        /// </summary>
        private readonly IPolicyService _policyService;
        public PolicyComeEarlyController(IPolicyService policyService) : base()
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

        #region - PolicyComeEarly Search
        /// <summary>
        /// Loads every come-early policy and lets ToDataSourceResult apply the grid request's
        /// paging, sorting and filtering to that list.
        /// </summary>
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> PolicyComeEarly_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _policyService.GetPolicyComeEarly();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Save (Details)
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(int? id)
        {
            PolicyComeEarlyModel model;
            if (id.HasValue)
            {
                var response = await _policyService.GetPolicyComeEarly(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                model = response.Response;
                // The stored count drives the selection flags, so an edited record opens with the
                // same number of filled sets it was saved with.
                model.SetSelectedProps(model.Policy.SplitShiftsCount);
            }
            else
            {
                // A new policy gets type code 1 and starts with only the first set selected.
                model = new PolicyComeEarlyModel();
                model.Policy.PolicyTypeCode = 1;
                model.SelectFirstTimeAttendance = true;
            }

            // Ajax requests get the partial form; other requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(PolicyComeEarlyModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() }, JsonRequestBehavior.AllowGet);

            // The flags are checked from Third down to First, so the highest selected flag wins.
            // For example, if Second and First are both true and Third is false, the count becomes
            // 2 and only the Third fields are reset. If no flag is set, the posted count is kept
            // and nothing is cleared.
            if (model.SelectThirdTimeAttendance)
                model.Policy.SplitShiftsCount = 3;
            else if (model.SelectSecondTimeAttendance)
            {
                model.Policy.SplitShiftsCount = 2;
                model.ThirdIgnoreMinutesBeforeTimeIn = false;
                model.ThirdIsAddToOverTime = false;
                model.ThirdMaximumInDay = null;
                model.ThirdMaximumInDayType = null;
                model.ThirdThereIsAMaximum = false;
            }
            else if (model.SelectFirstTimeAttendance)
            {
                model.Policy.SplitShiftsCount = 1;
                model.SecondIgnoreMinutesBeforeTimeIn = false;
                model.SecondIsAddToOverTime = false;
                model.SecondMaximumInDay = null;
                model.SecondMaximumInDayType = null;
                model.SecondThereIsAMaximum = false;
                model.ThirdIgnoreMinutesBeforeTimeIn = false;
                model.ThirdIsAddToOverTime = false;
                model.ThirdMaximumInDay = null;
                model.ThirdMaximumInDayType = null;
                model.ThirdThereIsAMaximum = false;
            }

            try
            {
                // PolicyCode is copied into the nested Policy so both carry the same key for the
                // edit; HasValue ensures the cast cannot throw.
                if (model.PolicyCode.HasValue)
                {
                    model.Policy.PolicyCode = (int)model.PolicyCode;
                    var response = await _policyService.EditPolicyComeEarly(model, model.PolicyCode);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                    return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var response = await _policyService.AddPolicyComeEarly(model);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                    return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and falls through to the general error reply.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Policy Come Early Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Delete
        /// <summary>
        /// Deletes by id, using the same success and error JSON shape as Save.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _policyService.RemovePolicyComeEarly(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Policy Come Early Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion
    }
}
