/*
 * Serves the maintenance screen for academic research profile types by relaying each action to the
 * injected IApiWFAcademicService and turning its response wrapper into views or JSON. Reads feed a
 * Kendo grid through ToDataSourceResult. GET Save loads an existing record or an empty model for
 * the form, and POST Save adds or edits depending on whether ResearchProfileTypeCode is set.
 * Failed service results go through ResponseFailedMessage, while exceptions in Save and Delete are
 * logged and answered with a generic error.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class ResearchProfileTypeController : BaseController
    {
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public ResearchProfileTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        /// <summary>
        /// Only Index carries Audit; it returns the view shell, and the data arrives through the
        /// read action below.
        /// </summary>
        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicResearchProfileType_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The full list is fetched, and ToDataSourceResult then applies the grid's paging,
            // sorting and filtering to it in memory.
            var response = await _apiWorkFlowAcademicService.GetAcademicResearchProfileType();
            if (!response.IsSucceded) return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // AllowGet is required because MVC refuses to return JSON to GET requests by default,
            // and grid reads may use GET.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicResearchProfileTypeModel model;
            // A null id means a new record; a value loads the existing record, and a failed load
            // returns the failure message instead of a form.
            if (id != null)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicResearchProfileType(id);
                if (!response.IsSucceded) return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicResearchProfileTypeModel();
            }

            // Ajax callers get the form without the layout, so it can be embedded in an existing
            // page.
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicResearchProfileTypeModel model)
        {
            // Invalid input returns Success false with the model errors and never calls the
            // service.
            if (!ModelState.IsValid) return Json(new { Success = false, ErrorMessage = GetModelError() });
            try
            {
                // A code value selects edit with that code as the key, e.g. code 5 calls Edit with
                // key 5; a null code selects add.
                if (model.ResearchProfileTypeCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicResearchProfileType(model, model.ResearchProfileTypeCode);
                    return response.IsSucceded ? Json(new { Success = true, SuccessMessage = ValidationMessageRes.SaveSuccess })
                                : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicResearchProfileType(model);
                    return response.IsSucceded ? Json(new { Success = true, SuccessMessage = ValidationMessageRes.SaveSuccess })
                                : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception e)
            { LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Research Profile Type Error", false); }
            // Reached only when an exception was caught; failures reported by the service have
            // already returned above.
            return Json(new { Success = false, ErrorMessage = ValidationMessageRes.GeneralError });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Service failures return their own message, and only a thrown exception falls
                // through to the general error below.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicResearchProfileType(id);
                return response.IsSucceded ? Json(new { Success = true, SuccessMessage = ValidationMessageRes.DeleteSuccess })
                                : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            { LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Research Profile Type Error", false); }
            return Json(new { Success = false, ErrorMessage = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Responses are cached for 60 seconds, so additions or deletions may not appear here for
        /// up to a minute.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicResearchProfileType()
        {
            // The list is returned as-is, without grid paging, for callers that need every type at
            // once.
            var response = await _apiWorkFlowAcademicService.GetAcademicResearchProfileType();
            if (!response.IsSucceded) return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
