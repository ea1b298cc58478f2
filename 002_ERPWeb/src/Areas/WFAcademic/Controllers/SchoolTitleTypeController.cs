/*
 * MVC controller that lists, creates, edits and deletes academic school title types by passing
 * each request to the injected academic workflow API service. Each service result is checked
 * through IsSucceded; on failure the action returns ResponseFailedMessage with the API's message
 * and status code, otherwise JSON or a view. The GET Save loads an existing record or a blank
 * model for the edit form, and the POST Save decides between edit and add. Grid reads go through
 * Kendo's ToDataSourceResult, while GetAcademicSchoolTitleType returns the raw list with a short
 * output cache.
 */
using BLL.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class SchoolTitleTypeController : BaseController
    {
        /// <summary>
        /// Injected service that every action except Index calls for reads and writes.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public SchoolTitleTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> GetAcademicSchoolTitleType_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The API returns the whole list; paging, sorting and filtering from the Kendo request
            // are applied afterwards in memory.
            WebApiResponse<System.Collections.Generic.IList<AcademicSchoolTitleTypeModel>>  response = await _apiWorkFlowAcademicService.GetAcademicSchoolTitleType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message,response.StatusCode);
            // AllowGet is required because MVC refuses to return JSON from a GET request without
            // it.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicSchoolTitleTypeModel model;
            // A null id means a new record, so no API call is made and an empty model is used.
            if (id != null)
            {
                WebApiResponse<AcademicSchoolTitleTypeModel> response = await _apiWorkFlowAcademicService.GetAcademicSchoolTitleType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message,response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicSchoolTitleTypeModel();
            }
            // AJAX callers get the form as a partial view without the layout; normal requests get
            // the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicSchoolTitleTypeModel model)
        {
            // Invalid input is rejected before any API call, with the model errors as the message.
            if (!ModelState.IsValid)
                return Json(new { IsSucceded = false, Message = GetModelError() });
            try
            {
                // A filled SchoolTitleTypeCode marks an existing record. For example, code 5 sends
                // EditAcademicSchoolTitleType(model, 5), while a null code sends
                // AddAcademicSchoolTitleType(model).
                if (model.SchoolTitleTypeCode.HasValue)
                {
                    WebApiResponse<AcademicSchoolTitleTypeModel> response = await _apiWorkFlowAcademicService.EditAcademicSchoolTitleType(model, model.SchoolTitleTypeCode);
                    return response.IsSucceded
                    ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message,response.StatusCode);
                }
                else
                {
                    WebApiResponse<AcademicSchoolTitleTypeModel> response = await _apiWorkFlowAcademicService.AddAcademicSchoolTitleType(model);
                    return response.IsSucceded
                   ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess })
                   : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                }
            }
            catch (Exception exp)
            {
                // Exceptions from the service call are logged, and control falls through to the
                // general error response below.
                LogInterface.WriteLog(exp.ToString(), LogInterface.LogCategory.Error, "Save  Logistic Error", false);
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError, });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // On success the response carries only DeleteSuccess; the returned bool is not
                // inspected.
                WebApiResponse<bool> response = await _apiWorkFlowAcademicService.RemoveAcademicSchoolTitleType(id);
                return response.IsSucceded
                   ? Json(new { IsSucceded = true, Message = ValidationMessageRes.DeleteSuccess })
                   : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            }
            catch (Exception exp)
            {
                LogInterface.WriteLog(exp.ToString(), LogInterface.LogCategory.Error, "Delete Logistic Error", false);
            }

            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// The output is cached for 60 seconds, so changes made through Save or Delete may not show
        /// here until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicSchoolTitleType()
        {
            WebApiResponse<System.Collections.Generic.IList<AcademicSchoolTitleTypeModel>> response = await _apiWorkFlowAcademicService.GetAcademicSchoolTitleType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message,response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
