/*
 * Runs the curricular activity type screen and its JSON endpoints on top of the injected
 * IApiWFAcademicService. Index also fetches the category list into ViewBag before rendering. Each
 * other action checks IsSucceded on the service result. A failure is answered through
 * ResponseFailedMessage with the service's Message and StatusCode, and a success is returned as
 * JSON or as a view model. The GET Save builds the form model. The posted Save edits when
 * CurricularActivityTypeCode is set and adds when it is null. Exceptions in the write actions are
 * logged and answered with a generic error.
 */
using AutoMapper;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
namespace ERPWeb.Areas.WFAcademic.Controllers
{
    /// <summary>
    /// ResponseFailedMessage and GetModelError are called unqualified, so they are supplied by the
    /// BaseController chain.
    /// </summary>
    public class CurricularActivityTypeController : BaseController
    {
        /// <summary>
        /// Assigned only in the constructor, so every action works against the same service
        /// instance.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public CurricularActivityTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // IsSucceded is not checked here. If Response is null, an empty list is stored, so the
            // view always receives a non-null CurricularActivityCategoryList even when the fetch
            // fails.
            var response = await _apiWorkFlowAcademicService.GetAcademicCurricularActivityCategory();
            ViewBag.CurricularActivityCategoryList = response.Response ?? new List<AcademicCurricularActivityCategoryModel>();
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicCurricularActivityType_Read([DataSourceRequest]DataSourceRequest request)
        {
            // Failure returns the error result. Success passes the list through ToDataSourceResult
            // for the grid's paging, sorting and filtering, with AllowGet so a GET can read it.
            var response = await _apiWorkFlowAcademicService.GetAcademicCurricularActivityType();
            return !response.IsSucceded ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json((response.Response).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicCurricularActivityTypeModel model;
            // An id loads the existing type, returning the error result if the lookup fails. A
            // missing id gives an empty model for a new type.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicCurricularActivityType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
                model = new AcademicCurricularActivityTypeModel();
            // AJAX requests get just the partial view. Ordinary requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicCurricularActivityTypeModel model)
        {

            // Invalid posted data is answered with success false and the model errors before any
            // service call is made.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                // A code value selects an update: code 4 edits type 4. A null code adds a new type
                // instead.
                if (model.CurricularActivityTypeCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicCurricularActivityType(model, model.CurricularActivityTypeCode);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                          : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicCurricularActivityType(model);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                         : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

            }
            catch (Exception ex)
            {
                // Only exceptions arrive here, since failed responses already returned. The error
                // is logged, and the generic error JSON below follows.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Curricular Activity Type Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Deletes the type by id and replies with the delete success message, or the
                // failure result from the service.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicCurricularActivityType(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Curricular Activity Type Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// OutputCache holds this response for 60 seconds, so a type changed in that time may not
        /// be reflected until the cached copy expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicCurricularActivityType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicCurricularActivityType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            // Sends the list as plain JSON rather than a Kendo DataSourceResult.
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

    }
}
