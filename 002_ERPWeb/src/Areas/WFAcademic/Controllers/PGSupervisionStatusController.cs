/*
 * Runs the maintenance screens for PG supervision status records. It sends every read, add, edit
 * and delete to the academic workflow API service and turns each reply into a view or JSON. Each
 * action checks the reply's IsSucceded flag and passes failures to ResponseFailedMessage with the
 * reply's message and status code. The GET Save builds the form model, the POST Save picks add or
 * edit from the record's code, and Delete removes by id. The POST actions answer with a success
 * flag plus a resource message.
 */
using BLL.Base;
using ERPWeb.Controllers;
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
    public class PGSupervisionStatusController : BaseController
    {
        /// <summary>
        /// Set once by the constructor and used by every action except Index, which only returns
        /// its view.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;



        public PGSupervisionStatusController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicPGSupervisionStatus_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The service call takes no grid arguments, so the full list comes back.
            // ToDataSourceResult then cuts it down to the page, sort and filter the grid request
            // carries.
            var response = await _apiWorkFlowAcademicService.GetAcademicPGSupervisionStatus();

            if (!response.IsSucceded)
            {
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }

            // AllowGet lets this JSON go back to a GET request, which MVC blocks by default.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicPGSupervisionStatusModel model;

            // A null id means a new record and gets an empty model. Otherwise the stored record is
            // loaded, and a failed lookup ends the action with the service's message instead of a
            // form.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicPGSupervisionStatus(id);

                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new AcademicPGSupervisionStatusModel();
            }

            // Ajax calls get the form without the layout page, and plain requests get the full
            // view.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicPGSupervisionStatusModel model)
        {
            // Validation runs before the try block, so an invalid model returns success false with
            // the GetModelError output and the service is never called.
            if (!ModelState.IsValid)
                return Json(new { success = false, Response = GetModelError() });

            try
            {
                // The code field picks the operation. A model with PGSupervisionStatusCode 7 goes
                // to Edit with 7 as its key, and a model with no code goes to Add.
                if (model.PGSupervisionStatusCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicPGSupervisionStatus(model, model.PGSupervisionStatusCode);

                    return response.IsSucceded
                        ? Json(new { success = true, Response = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicPGSupervisionStatus(model);

                    return response.IsSucceded
                        ? Json(new { success = true, Response = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {

                // The exception is logged and not rethrown, so control falls through to the
                // generic error reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save PG Supervision Status Error");
            }

            // Reached only after an exception, because every other path inside the try returns.
            return Json(new { success = false, Response = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {

                // A failure the service reports is answered through ResponseFailedMessage. A
                // thrown exception is logged below and answered with GeneralError.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicPGSupervisionStatus(id);
                return response.IsSucceded ? Json(new { success = true, Response = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {

                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete PG Supervision Status Error");
            }
            return Json(new { success = false, Response = ValidationMessageRes.GeneralError });
        }

        //Comon API
        //Get API
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicPGSupervisionStatus()
        {
            // OutputCache holds this response for 60 seconds. Repeat calls in that window may not
            // reach the service, so an add made at second 10 can stay unseen until the entry
            // expires. The list is sent as-is, not wrapped for a grid.
            var response = await _apiWorkFlowAcademicService.GetAcademicPGSupervisionStatus();

            if (!response.IsSucceded)
            {
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
