/*
 * Provides the curricular activity category screen and JSON endpoints, forwarding all data work to
 * the injected IApiWFAcademicService. Each service result is checked through IsSucceded. A failure
 * goes to ResponseFailedMessage with the service's Message and StatusCode. A success is returned
 * as JSON or as a view model. Editing takes two steps: the GET Save builds the form model, and the
 * posted Save sends an edit when CurricularActivityCategoryCode is set or an add when it is null.
 * Exceptions in the write actions are logged and reported as a generic error.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    /// <summary>
    /// ResponseFailedMessage and GetModelError are called without qualification, so they are
    /// inherited from the BaseController chain.
    /// </summary>
    public class CurricularActivityCategoryController : BaseController
    {
        /// <summary>
        /// Set once in the constructor and shared by every action that talks to the academic
        /// service.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public CurricularActivityCategoryController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> AcademicCAC_Read([DataSourceRequest]DataSourceRequest request)
        {
            // On failure, the error result is returned without reading Response. On success,
            // ToDataSourceResult shapes the list to the grid's paging, sorting and filtering
            // request. AllowGet is needed for a GET-served JSON result.
            var response = await _apiWorkFlowAcademicService.GetAcademicCurricularActivityCategory();
            return !response.IsSucceded ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicCurricularActivityCategoryModel model;
            // A supplied id means an existing category is loaded, and a failed load stops with the
            // error result. Otherwise an empty model is used for creation.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicCurricularActivityCategory(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
                model = new AcademicCurricularActivityCategoryModel();
            // Requests marked as AJAX get the partial view only. Others get the complete page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicCurricularActivityCategoryModel model)
        {
            // Validation errors return straight away as success false, so nothing reaches the
            // service.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                // The code field doubles as the new-or-existing switch: code 12 updates category
                // 12, and null creates a new category.
                if (model.CurricularActivityCategoryCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicCurricularActivityCategory(model, model.CurricularActivityCategoryCode);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                      : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicCurricularActivityCategory(model);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                         : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

            }
            catch (Exception ex)
            {
                // Only thrown exceptions land here. They are logged, and execution continues to
                // the general error reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Curricular Activity Category Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Removes the category by id, replying with the delete success message or the
                // service's failure result.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicCurricularActivityCategory(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete  Curricular Activity Category Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// The response is cached for 60 seconds by OutputCache, so a category added or removed
        /// meanwhile may be missing from it. The list is returned whole.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetCurricularActivityCategory()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicCurricularActivityCategory();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // Plain list JSON, without the Kendo DataSourceResult wrapper that the grid read uses.
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
