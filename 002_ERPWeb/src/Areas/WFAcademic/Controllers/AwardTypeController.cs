/*
 * Maintains the list of academic award types by passing each request to the injected academic
 * workflow API service and turning its result into a view, a Kendo grid payload or a small JSON
 * object. Index renders the page, AcademicAwardType_Read fills its grid, the GET Save builds the
 * edit form and the POST Save and Delete write changes. Each service result is checked through
 * IsSucceded, and a failed one is handed to ResponseFailedMessage with the service's message and
 * status code.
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
    public class AwardTypeController : BaseController
    {
        /// <summary>
        /// Actions other than Index read or write award types only through this service.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public AwardTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> AcademicAwardType_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicAwardType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the full list
            // in memory. AllowGet is needed because MVC otherwise refuses to return JSON to a GET
            // request.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicAwardTypeModel model;
            // A null id means a new record, so an empty model is used. Any value loads the
            // existing record, and a failed load returns the failure result instead of a form.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicAwardType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;

            }
            else
            {
                model = new AcademicAwardTypeModel();
            }
            // Ajax requests get only the form markup, while a normal page request gets the full
            // view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicAwardTypeModel model)
        {
            // Invalid input returns before any service call, so nothing reaches the API.
            if (!ModelState.IsValid)
                return Json(new
                {
                    success = false,
                    message = GetModelError()
                });

            try
            {
                // AwardTypeCode chooses the operation. A model posted with code 5 is sent to
                // EditAcademicAwardType for record 5; a model with no code is added as a new award
                // type.
                if (model.AwardTypeCode.HasValue)
                {
                    //Edit
                    var response = await _apiWorkFlowAcademicService.EditAcademicAwardType(model, model.AwardTypeCode);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    //Add
                    var response = await _apiWorkFlowAcademicService.AddAcademicAwardType(model);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Award Type Error");
            }
            // Reached only after an exception is caught and logged, because every path inside the
            // try returns.
            return Json(new { success = false, message = GeneralError });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowAcademicService.RemoveAcademicAwardType(id);
                return response.IsSucceded ? Json(new { success = true, message = DeleteSuccess }) :
                    ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Award Type Error");
            }
            return Json(new { success = false, message = GeneralError });
        }

        /// <summary>
        /// OutputCache keeps this response for 60 seconds, so changes made through Save or Delete
        /// can be missing from it until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicAwardType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicAwardType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
