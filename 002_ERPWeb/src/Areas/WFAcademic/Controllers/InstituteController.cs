/*
 * Passes list, single-record, add, edit and delete requests for academic institutes to the
 * injected academic workflow service, and returns its results as views or JSON. Index renders the
 * page and AcademicInstitute_Read feeds a Kendo data source. The GET Save builds the form model,
 * while the POST Save and Delete write changes. Each service reply is checked through IsSucceded
 * before its Response is used. Failures go out through ResponseFailedMessage with the service's
 * message and status code.
 */
using BLL.Base;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class InstituteController : ERPWeb.Controllers.BaseController
    {
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public InstituteController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicInstitute_Read([DataSourceRequest] DataSourceRequest request)
        {
            // ToDataSourceResult then applies the grid request's paging, sorting and filtering to
            // the returned list, so a request for page 2 at size 10 gets items 11 to 20 plus the
            // total count.
            var response = await _apiWorkFlowAcademicService.GetAcademicInstitute();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // AllowGet is required because MVC otherwise refuses to send JSON in answer to a GET.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicInstituteModel model;
            // An id loads the stored record, and a failed lookup returns the failure result
            // instead of a form; no id gives a blank model for a new entry.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicInstitute(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicInstituteModel();
            }
            // Requests made by script get the partial view without a layout; ordinary navigation
            // gets the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicInstituteModel model)
        {
            // Invalid input never reaches the service; the reply carries Result false and the text
            // from GetModelError.
            if (!ModelState.IsValid)
                return Json(new { Result = false, Message = GetModelError() });
            try
            {
                // The posted code, not the id that opened the form, picks the branch: a non-null
                // InstituteCode edits the record under that code, and a null one adds a new
                // record.
                if (model.InstituteCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicInstitute(model, model.InstituteCode);
                    return response.IsSucceded
                        ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

                var addResponse = await _apiWorkFlowAcademicService.AddAcademicInstitute(model);
                return addResponse.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(addResponse.Message, addResponse.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is only logged, then control falls through to the generic error
                // reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Institute Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowAcademicService.RemoveAcademicInstitute(id);
                return response.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Institute Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// MVC caches this reply for 60 seconds, so records saved or deleted in that time may not
        /// show here until it expires; the list is returned whole, without Kendo paging.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicInstitute()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicInstitute();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
