/*
 * Handles the academic ProfDevCommServiceType pages by relaying list, single-record, add, edit and
 * delete requests to the injected academic workflow service. Index shows the page,
 * AcademicProfDevCommServiceType_Read serves Kendo data source reads, and the GET Save prepares a
 * form model. The POST Save and Delete carry changes to the service. Each service reply must
 * report IsSucceded before its Response is used. Otherwise ResponseFailedMessage is returned with
 * the service's message and status code.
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
    public class ProfDevCommServiceTypeController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// Given by the constructor and never replaced; all reads and writes in this controller
        /// pass through it.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public ProfDevCommServiceTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicProfDevCommServiceType_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicProfDevCommServiceType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the full
            // list, for instance page 1 at size 5 returns the first five items and the total
            // count; AllowGet lets MVC send this JSON to a GET.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicProfDevCommServiceTypeModel model;
            // With an id the form shows the stored record, or the failure result if the lookup
            // fails; without one a blank model is shown so a new entry can be typed.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicProfDevCommServiceType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicProfDevCommServiceTypeModel();
            }
            // A script request gets the partial view without a layout, while a direct request gets
            // the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicProfDevCommServiceTypeModel model)
        {
            // Invalid input is turned back here with Result false and the model errors, before any
            // service call.
            if (!ModelState.IsValid)
                return Json(new { Result = false, Message = GetModelError() });
            try
            {
                // Which call is made depends on the posted
                // ProfessionalDevelopmentCommunityServiceTypeCode: when it holds a value the
                // record under that code is edited, and when it is null a new record is added.
                if (model.ProfessionalDevelopmentCommunityServiceTypeCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicProfDevCommServiceType(model, model.ProfessionalDevelopmentCommunityServiceTypeCode);
                    return response.IsSucceded
                        ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

                var addResponse = await _apiWorkFlowAcademicService.AddAcademicProfDevCommServiceType(model);
                return addResponse.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(addResponse.Message, addResponse.StatusCode);
            }
            catch (Exception ex)
            {
                // Only logging happens here; the method then ends with the generic error reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Professional Development Community Service Type Error");
            }
            // Reached only after a caught exception, because every path inside the try returns.
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A successful removal answers with Result true and DeleteSuccess, the same shape
                // Save uses.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicProfDevCommServiceType(id);
                return response.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Professional Development Community Service Type Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// MVC caches this output for 60 seconds, so edits made meanwhile may not be seen here
        /// until then; the list is sent as it is, without Kendo paging.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicProfDevCommServiceType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicProfDevCommServiceType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
