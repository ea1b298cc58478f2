/*
 * Manages reasons for rejecting a hire through the recruitment API service: a paged grid read, a
 * load-or-create form, save, delete and a cached full list. The grid read returns the service's
 * failure message when the call does not succeed, rather than falling back to an empty result.
 * Saves pick edit or add from RejectHiringCode. Writes log any exception and reply with a generic
 * error message.
 */
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Recruitment;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base.Resources;
using Models.Common;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class RejectHiringController : BaseController
    {
        /// <summary>
        /// Set once by the constructor and shared by all actions.
        /// </summary>
        private readonly IApiRecruitmentService _recruitmentService;

        public RejectHiringController(IApiRecruitmentService recruitmentService)
        {
            _recruitmentService = recruitmentService;
        }

        #region RejectHiring

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> RejectHiring_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // Paging from the Kendo request is placed on the search model first, so the service
            // pages and filters in one call; a failed call returns its message and status code
            // instead of grid data.
            var response = await _recruitmentService.GetReasonsRejectHirings_Read(search);
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) :
             Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // An id loads the existing reason and stops with the failure message if the lookup
            // fails; with no id a blank model is sent, with no fields pre-filled.
            RejectHiringModel model;
            if (id.HasValue)
            {
                var response = await _recruitmentService.GetReasonsRejectHirings(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new RejectHiringModel();
            }
            return PartialView(model);
        }

        [Audit, HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(RejectHiringModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, msg = GetModelError() });
            }
            try
            {
                // A code means an existing reason, edited under that code, e.g. code 7 calls
                // EditReasonsRejectHiring(model, 7); a null code adds a new one. Both report
                // SaveSuccess only when the service succeeds.
                if (model.RejectHiringCode.HasValue)
                {
                    var response = await _recruitmentService.EditReasonsRejectHiring(model, model.RejectHiringCode);
                    return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

                }
                else
                {
                    var response = await _recruitmentService.AddReasonsRejectHiring(model);
                    return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; the method then falls through to the general error
                // reply.
                WriteLog(ex.ToString(), LogCategory.Error, "Save Reject Hiring Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [Audit, HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The id goes straight to the service, and the outcome reaches the client only as
                // the success flag and message.
                var response = await _recruitmentService.RemoveReasonsRejectHiring(id);
                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Reasons Reject Hiring Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The JSON list is output-cached for 60 seconds, so adds, edits and deletes may not appear
        /// in it until the cached copy expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetRejectHiring()
        {
            var response = await _recruitmentService.GetReasonsRejectHirings();
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) :
                 Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion === end RejectHiring ===
    }
}
