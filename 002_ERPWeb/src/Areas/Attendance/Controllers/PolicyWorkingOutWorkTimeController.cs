/*
 * Handles the screens for the policy that covers work outside working time: grid read, details
 * form, save and delete, each done through the shared policy service. This policy has no per-set
 * fields, so Save always stores a count of 0. Save also clears the six overtime rates whenever
 * IsAddToOverTime is off. Edit and add are told apart by PolicyCode, as in the other policy
 * controllers. Service failures go through ResponseFailedMessage, and exceptions are logged and
 * answered with a general error JSON.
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
    public class PolicyWorkingOutWorkTimeController : BaseController
    {
        #region - Ctors
        /// <summary>
        /// The constructor sets this field once, and every action uses it.
        /// </summary>
        private readonly IPolicyService _policyService;
        public PolicyWorkingOutWorkTimeController(IPolicyService policyService) : base()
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

        #region - PolicyWorkingOutWork Search
        /// <summary>
        /// Loads every policy of this kind and applies the grid request's paging, sorting and
        /// filtering with ToDataSourceResult.
        /// </summary>
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> PolicyWorkingOutWork_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _policyService.GetPolicyWorkingOutWorkTime();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Save (Details)
        /// <summary>
        /// An id loads the stored record; without one, a new model with policy type code 4 is
        /// created.
        /// </summary>
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(int? id)
        {
            PolicyWorkingOutWorkTimeModel model;
            if (id.HasValue)
            {
                var response = await _policyService.GetPolicyWorkingOutWorkTime(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new PolicyWorkingOutWorkTimeModel();
                model.Policy.PolicyTypeCode = 4;
            }

            // Ajax requests get the partial form; other requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// Invalid input is returned as JSON before any service call; the clearing and saving below
        /// run inside the try, so an exception in any of them is logged.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(PolicyWorkingOutWorkTimeModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() }, JsonRequestBehavior.AllowGet);
            try
            {
                // When overtime is not added, all six rates (normal, holiday and day off, each
                // morning and evening) are set to null so that values typed earlier are not
                // stored.
                if (!model.IsAddToOverTime)
                {
                    model.NormalMorningRate = null;
                    model.NormalEveningRate = null;
                    model.HolidayMorningRate = null;
                    model.HolidayEveningRate = null;
                    model.DayOffMorningRate = null;
                    model.DayOffEveningRate = null;
                }
                // This policy uses no split sets, so the count is forced to 0 whatever was posted.
                model.Policy.SplitShiftsCount = 0;
                // A new record gets key 0 in the nested Policy; an edited one gets its own
                // PolicyCode.
                model.Policy.PolicyCode = model.PolicyCode ?? 0;

                if (model.PolicyCode.HasValue)
                {
                    var response = await _policyService.EditPolicyWorkingOutWork(model, model.PolicyCode);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
                    return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var response = await _policyService.AddPolicyWorkingOutWork(model);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
                    return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and falls through to the general error reply below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Policy Working Out Work Time Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Delete
        /// <summary>
        /// Deletes by id, replying in the same JSON shape as Save.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _policyService.RemovePolicyWorkingOutWork(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                return Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Policy Working Out Work Time Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion
    }
}
