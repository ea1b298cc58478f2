/*
 * Manages visa status records through the recruitment API service with a paged grid read, a
 * load-or-create form, save, delete and a cached full list. Grid reads attach Kendo paging to a
 * quick-search model and return the service's failure message on error rather than an empty grid.
 * Saves decide between edit and add by VisaStatusCode. Every write logs exceptions and answers
 * with the generic error message.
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
    public class VisaStatusController : BaseController
    {
        /// <summary>
        /// Set once from the constructor and used by every action.
        /// </summary>
        private readonly IApiRecruitmentService _recruitmentService;

        public VisaStatusController(IApiRecruitmentService recruitmentService)
        {
            _recruitmentService = recruitmentService;
        }

        #region VisaStatus

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> VisaStatus_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // The paging taken from the grid request is already on the search model here, so one
            // call returns the filtered page that is then converted back to the grid format.
            var response = await _recruitmentService.GetVisaStatuss_Read(search);
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) :
             Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            VisaStatusModel model;
            // An existing status is loaded by id and a failed lookup ends the request with its
            // message; without an id an empty model is rendered.
            if (id.HasValue)
            {
                var response = await _recruitmentService.GetVisaStatus(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new VisaStatusModel();
            }
            return PartialView(model);
        }

        [Audit, HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(VisaStatusModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, msg = GetModelError() });
            }
            try
            {
                // A code selects edit under that code, e.g. VisaStatusCode 3 calls
                // EditVisaStatus(model, 3); a null code calls AddVisaStatus instead.
                if (model.VisaStatusCode.HasValue)
                {
                    var response = await _recruitmentService.EditVisaStatus(model, model.VisaStatusCode);
                    return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

                }
                else
                {
                    var response = await _recruitmentService.AddVisaStatus(model);
                    return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; control reaches the general error reply after the
                // catch.
                WriteLog(ex.ToString(), LogCategory.Error, "Save Visa Status Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [Audit, HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Success gives DeleteSuccess; a failed call passes the service's message and
                // status code to ResponseFailedMessage.
                var response = await _recruitmentService.RemoveVisaStatus(id);
                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Delete  Visa Status Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The list is output-cached for 60 seconds, so changes may take up to a minute to show in
        /// it.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetVisaStatus()
        {
            var response = await _recruitmentService.GetVisaStatus();
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) :
                 Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion === end VisaStatus ===
    }
}
