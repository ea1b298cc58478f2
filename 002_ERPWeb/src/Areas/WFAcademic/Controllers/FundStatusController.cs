/*
 * Maintains academic fund status records: a grid page, a form that is loaded for editing or
 * creating, and post actions that save or delete, all backed by the injected academic workflow
 * service. Reads return the service's whole list, either shaped by the Kendo grid's request or as
 * plain JSON cached for a minute. Writes pick an edit or an add from the model's FundStatusCode.
 * Any failed service response is turned into ResponseFailedMessage with the service's message and
 * status code, and thrown exceptions in the write actions are logged and answered with a general
 * error.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.WorkFlow.AcademicDto;
using BLL.Base;
using Models.WorkFlow.AcademicResources;
using Models.Base.Resources;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class FundStatusController : BaseController
    {
        /// <summary>
        /// Set once by the constructor and used by every action; this controller declares no other
        /// fields.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public FundStatusController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        #region Methods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicFundStatus_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The whole list is fetched first, then cut to the page, sort order and filters the
            // grid asked for, so each grid request costs one full list from the service.
            var response = await _apiWorkFlowAcademicService.GetAcademicFundStatus();

            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicFundStatusModel model;
            if (id.HasValue)
            {
                // The nullable id is passed on as it is; if the service cannot supply the record,
                // the action returns its failure instead of rendering the form.
                var response = await _apiWorkFlowAcademicService.GetAcademicFundStatus(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
                model = new AcademicFundStatusModel { };

            // The AJAX branch returns only the form fragment for a script to place in the page;
            // other requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicFundStatusModel model)
        {
            // Checked outside the try, so validation errors reach the client as GetModelError's
            // text with success false and skip the error log.
            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });

            try
            {
                // A non-null FundStatusCode marks an existing record, which is edited under that
                // code; without one the model is added as new.
                if (model.FundStatusCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicFundStatus(model, model.FundStatusCode);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicFundStatus(model);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text under the Error category, then falls through to the
                // general error reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Fund Status Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Success returns the delete message; a failure the service reports keeps its own
                // message and status code instead of the general error.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicFundStatus(id);
                return response.IsSucceded
                       ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet)
                       : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Fund Status Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        /// <summary>
        /// The output is cached for 60 seconds, so a fund status saved or deleted moments earlier
        /// can still be missing from this list.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicFundStatus()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicFundStatus();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
