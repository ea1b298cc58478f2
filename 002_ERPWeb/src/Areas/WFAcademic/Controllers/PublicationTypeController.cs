/*
 * Drives the academic publication type pages by forwarding list, single-record, add, edit and
 * delete requests to the injected academic workflow service. Index renders the page,
 * AcademicPublicationType_Read feeds a Kendo data source, and the GET Save prepares the form
 * model. The POST Save and Delete apply changes. Each service reply is checked with IsSucceded
 * before its Response is read. Failed replies are returned through ResponseFailedMessage with the
 * service's message and status code.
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
    public class PublicationTypeController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// Assigned once in the constructor and used by every action except Index.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public PublicationTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicPublicationType_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The list comes back whole and ToDataSourceResult applies the grid's request to it,
            // e.g. sorting by name and taking page 2 at size 25 returns items 26 to 50 and the
            // total count.
            var response = await _apiWorkFlowAcademicService.GetAcademicPublicationType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // MVC refuses to return JSON to a GET unless AllowGet is given.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicPublicationTypeModel model;
            // An id loads that record, returning the failure result if the lookup fails; without
            // an id the form starts from a blank model.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicPublicationType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicPublicationTypeModel();
            }
            // Requests sent by script get the partial view without a layout; normal navigation
            // gets the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicPublicationTypeModel model)
        {
            // Invalid posts stop here with Result false and the collected model errors, so the
            // service is never called with them.
            if (!ModelState.IsValid)
                return Json(new { Result = false, Message = GetModelError() });
            try
            {
                // The posted PublicationTypeCode, not the id used to open the form, chooses the
                // path: a value edits the record under that code, and null adds a new record.
                if (model.PublicationTypeCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicPublicationType(model, model.PublicationTypeCode);
                    return response.IsSucceded
                        ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

                var addResponse = await _apiWorkFlowAcademicService.AddAcademicPublicationType(model);
                return addResponse.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(addResponse.Message, addResponse.StatusCode);
            }
            catch (Exception ex)
            {
                // Errors are logged only; the method then answers with the generic error message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Publication Type Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Success answers with Result true and DeleteSuccess, in the same shape as the
                // Save replies.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicPublicationType(id);
                return response.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Publication Type Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// MVC caches this reply for 60 seconds, so changes made in that time may not show here
        /// until it expires; the list is returned without Kendo paging.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicPublicationType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicPublicationType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
