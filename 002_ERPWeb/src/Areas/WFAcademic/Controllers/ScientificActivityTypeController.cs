/*
 * Supports the maintenance pages for academic scientific activity types by calling the injected
 * academic workflow API service and shaping each answer for the browser. The page from Index uses
 * AcademicScientificActivityType_Read for its Kendo grid and the GET Save for its add or edit
 * form. Submitted forms go to the POST Save and removals go to Delete, and both reply with JSON
 * carrying a success flag and a message. When the service reports failure, ResponseFailedMessage
 * builds the reply from the service's message and status code.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using JetBrains.Annotations;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using BLL.Base;
using SST.Integration.Dto;
using static Models.WorkFlow.AcademicResources.AcademicCommonRes;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using static Models.Base.Resources.ValidationMessageRes;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class ScientificActivityTypeController : BaseController
    {
        /// <summary>
        /// The single dependency, set once by the constructor and used by every data action.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public ScientificActivityTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public ActionResult Index()
        {
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicScientificActivityType_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicScientificActivityType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // ToDataSourceResult carries out the grid's paging, sorting and filtering on the full
            // list held in memory. MVC rejects JSON on a GET unless AllowGet is passed.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicScientificActivityTypeModel model;
            // When no id is given, the form is for a new record and starts empty. An id loads that
            // record, and a failed load returns the failure result in place of the form.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicScientificActivityType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;

            }
            else
            {
                model = new AcademicScientificActivityTypeModel();
            }
            // Ajax requests receive just the form as a partial view, and other requests receive
            // the complete view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicScientificActivityTypeModel model)
        {
            // Validation errors are returned as JSON before anything is sent to the service.
            if (!ModelState.IsValid)
                return Json(new
                {
                    success = false,
                    message = GetModelError()
                });

            try
            {
                // ScientificActivityTypeCode decides between edit and add. A posted code of 7
                // updates record 7, while a missing code creates a new scientific activity type.
                if (model.ScientificActivityTypeCode.HasValue)
                {
                    //Edit
                    var response = await _apiWorkFlowAcademicService.EditAcademicScientificActivityType(model, model.ScientificActivityTypeCode);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    //Add
                    var response = await _apiWorkFlowAcademicService.AddAcademicScientificActivityType(model);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Scientific Activity Type Error");
            }
            // Both service branches return from the try, so this line runs only when an exception
            // was caught and logged.
            return Json(new { success = false, message = GeneralError });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The service is asked to remove the record with this id. Its failure result is
                // passed on, and exceptions are logged and answered with the general error below.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicScientificActivityType(id);
                return response.IsSucceded ? Json(new { success = true, message = DeleteSuccess }) :
                    ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete  Scientific Activity Type Error");
            }
            return Json(new { success = false, message = GeneralError });
        }

        /// <summary>
        /// The list is served from the output cache for 60 seconds, so recent changes can be
        /// missing from it for up to that long.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicScientificActivityType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicScientificActivityType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
