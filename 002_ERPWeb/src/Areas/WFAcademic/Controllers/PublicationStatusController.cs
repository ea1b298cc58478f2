/*
 * Backs the pages and JSON endpoints for maintaining academic publication status records, sending
 * every read and write to the injected academic workflow service. The grid receives the service's
 * full list shaped by Kendo from the request, and a second action returns the same list as plain
 * JSON cached for a minute. The save form is filled from a record found by id or left blank; when
 * posted, a set PublicationStatusCode leads to an edit and a null one to an add. Each failed
 * service response is returned through ResponseFailedMessage, and exceptions in the write actions
 * end in a logged general error.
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
    public class PublicationStatusController : BaseController
    {
        /// <summary>
        /// Assigned in the constructor and used by every action; each call to it returns a response
        /// carrying IsSucceded, Message, StatusCode and Response.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public PublicationStatusController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        #region Methods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicPublicationStatus_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The service gives back the full list; paging, sorting and filtering happen
            // afterwards in ToDataSourceResult using the grid's request.
            var response = await _apiWorkFlowAcademicService.GetAcademicPublicationStatus();

            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicPublicationStatusModel model;
            if (id.HasValue)
            {
                // A failed lookup stops here with the service's message and status code, so the
                // form is never shown empty for an id that was asked for.
                var response = await _apiWorkFlowAcademicService.GetAcademicPublicationStatus(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
                model = new AcademicPublicationStatusModel { };

            // An AJAX request gets the partial form for the page's script to show; otherwise the
            // full view is rendered.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicPublicationStatusModel model)
        {
            // Validation errors return before the try, with GetModelError's text, and do not reach
            // the service or the log.
            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });

            try
            {
                // A PublicationStatusCode on the posted model means an existing record, edited
                // under that code; a null code adds the model as new.
                if (model.PublicationStatusCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicPublicationStatus(model, model.PublicationStatusCode);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicPublicationStatus(model);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Writes the full exception to the log under the Error category; the user sees
                // only the general error returned below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Publication Status Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A failure the service reports returns its own message and status code; only a
                // thrown exception leads to the general error.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicPublicationStatus(id);
                return response.IsSucceded
                       ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet)
                       : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Publication Status Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        /// <summary>
        /// The result is cached for 60 seconds, so recent saves and deletes may not appear in it
        /// yet; it is the whole list with no grid paging.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicPublicationStatus()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicPublicationStatus();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
