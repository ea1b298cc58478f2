/*
 * Lets the academic logistic pages list, show, add, edit and delete records by relaying each
 * request to the injected academic workflow service. Index renders the page and
 * AcademicLogistic_Read answers Kendo data source reads. The GET Save prepares the form model, and
 * the POST Save and Delete send changes back. Every service reply is tested with IsSucceded; a
 * failed one is handed to ResponseFailedMessage with its message and status code rather than being
 * used.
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
    public class LogisticController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// Assigned once in the constructor; every action except Index goes through it.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public LogisticController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicLogistic_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The service returns the whole list and ToDataSourceResult cuts it to the grid's
            // request, e.g. sorting by a column and taking page 3 at size 20 yields items 41 to 60
            // with the full count.
            var response = await _apiWorkFlowAcademicService.GetAcademicLogistic();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicLogisticModel model;
            // Editing loads the record by id and stops with the failure result if that lookup
            // fails; creating starts from an empty AcademicLogisticModel.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicLogistic(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicLogisticModel();
            }
            // Script requests receive the partial view without a layout; a normal page load
            // receives the full view.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicLogisticModel model)
        {
            // The model state is checked first so that nothing invalid is sent to the service.
            if (!ModelState.IsValid)
                return Json(new { Result = false, Message = GetModelError() });
            try
            {
                // A non-null LogisticCode in the posted model means an edit of the record under
                // that code; when it is null the model is added as a new record.
                if (model.LogisticCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicLogistic(model, model.LogisticCode);
                    return response.IsSucceded
                        ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

                var addResponse = await _apiWorkFlowAcademicService.AddAcademicLogistic(model);
                return addResponse.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(addResponse.Message, addResponse.StatusCode);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed here, so the caller only sees the generic error
                // message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Logistic Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // On success the reply uses the same Result and Message shape as Save, with
                // DeleteSuccess as the text.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicLogistic(id);
                return response.IsSucceded
                    ? Json(new { Result = true, Message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Logistic Error");
            }
            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The response is held in the MVC output cache for 60 seconds, so a change saved within
        /// that time can be missing here until it expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicLogistic()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicLogistic();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
