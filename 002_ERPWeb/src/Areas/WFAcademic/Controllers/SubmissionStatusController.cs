/*
 * Manages the academic submission statuses that this area lets users add, change and remove,
 * routing every data request through the injected academic workflow API service. Index shows the
 * page, AcademicSubmissionStatus_Read gives its Kendo grid the data and the GET Save returns an
 * empty or filled form. The POST Save adds or edits, and Delete removes by id. Each reply is JSON
 * holding a success flag and a message, or the result of ResponseFailedMessage when the service
 * did not succeed.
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
    public class SubmissionStatusController : BaseController
    {
        /// <summary>
        /// Actions depend on this service for reading and writing submission statuses.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public SubmissionStatusController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> AcademicSubmissionStatus_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicSubmissionStatus();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // The complete list is paged, sorted and filtered in memory to match the grid request.
            // AllowGet is required for MVC to return JSON to a GET.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicSubmissionStatusModel model;
            // An absent id gives an empty model for adding. A present id fetches the stored
            // status, and if that fails the failure result is returned.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicSubmissionStatus(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;

            }
            else
            {
                model = new AcademicSubmissionStatusModel();
            }
            // Ajax requests get a partial view with only the form; other requests get the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicSubmissionStatusModel model)
        {
            // The action stops here with the validation errors if the posted model is invalid,
            // before the service is called.
            if (!ModelState.IsValid)
                return Json(new
                {
                    success = false,
                    message = GetModelError()
                });

            try
            {
                // A posted SubmissionStatusCode of 2 edits status 2; with no code the model is
                // added as a new submission status.
                if (model.SubmissionStatusCode.HasValue)
                {
                    //Edit
                    var response = await _apiWorkFlowAcademicService.EditAcademicSubmissionStatus(model, model.SubmissionStatusCode);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    //Add
                    var response = await _apiWorkFlowAcademicService.AddAcademicSubmissionStatus(model);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Submission Status Error");
            }
            // Only exceptions reach this point, since every path in the try returns. The caller
            // gets the general error message after the exception is logged.
            return Json(new { success = false, message = GeneralError });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Removal is done by id. A failed result returns the service's message and status,
                // and an exception is logged and answered with the general error.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicSubmissionStatus(id);
                return response.IsSucceded ? Json(new { success = true, message = DeleteSuccess }) :
                    ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete  Submission Status Error");
            }
            return Json(new { success = false, message = GeneralError });
        }

        /// <summary>
        /// OutputCache holds this response for 60 seconds, so edits and deletions may not appear in
        /// it until then.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicSubmissionStatus()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicSubmissionStatus();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
