/*
 * Serves the academic project type pages, sending list, single-record, add, edit and delete
 * requests to the injected academic workflow service. Index renders the page and
 * AcademicProjectType_Read returns Kendo grid data. The GET Save supplies the form model, and the
 * POST Save and Delete make changes. Each reply is checked with IsSucceded before its Response is
 * used. On failure the service's message and status code go to ResponseFailedMessage.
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
    public class ProjectTypeController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// Set once by the constructor; every action but Index depends on it.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public ProjectTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicProjectType_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The full list is fetched, then ToDataSourceResult applies the grid request, so
            // filtering to 12 matching items at page size 10 returns a page of 10 and a total of
            // 12.
            var response = await _apiWorkFlowAcademicService.GetAcademicProjectType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicProjectTypeModel model;
            // An id fills the form from the stored record, or returns the failure result if it
            // cannot be read; otherwise a new blank model is used.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicProjectType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicProjectTypeModel();
            }
            // The partial view, without a layout, answers requests sent by script; other requests
            // get the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicProjectTypeModel model)
        {
            // This runs before the try, so invalid input is answered with Result false and
            // GetModelError's text and never reaches the service.
            if (!ModelState.IsValid)
                return Json(new { Result = false, Message = GetModelError() });
            try
            {
                // A posted ProjectTypeCode with a value edits the record under that code; a null
                // code adds the model as a new record.
                if (model.ProjectTypeCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicProjectType(model, model.ProjectTypeCode);
                    return response.IsSucceded
                        ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

                var addResponse = await _apiWorkFlowAcademicService.AddAcademicProjectType(model);
                return addResponse.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(addResponse.Message, addResponse.StatusCode);
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the generic error reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Project Type Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A successful delete returns Result true with DeleteSuccess, matching the shape
                // of the Save replies.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicProjectType(id);
                return response.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Project Type Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The output cache keeps this reply for 60 seconds, so project types saved or deleted in
        /// that time may not appear here until it expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicProjectType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicProjectType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
