/*
 * Handles the course level maintenance screen and its JSON endpoints. Every read, add, edit and
 * delete goes through the injected IApiWFAcademicService, and the reply depends on the IsSucceded
 * flag of the returned object. A failure hands the service's Message and StatusCode to
 * ResponseFailedMessage. A success becomes JSON or a view model. The GET Save prepares the form,
 * and the posted Save chooses edit or add by whether LevelCode holds a value. The write actions
 * turn any exception into a log entry plus a generic error reply.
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
    /// ResponseFailedMessage and GetModelError are called unqualified, so they are inherited
    /// through BaseController.
    /// </summary>
    public class CourseLevelController : BaseController
    {
        /// <summary>
        /// Readonly, so the injected service stays the same for the controller's lifetime and all
        /// actions share it.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public CourseLevelController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> AcademicCourseLevel_Read([DataSourceRequest]DataSourceRequest request)
        {
            // A failed fetch returns the error result before the list is touched. Otherwise
            // ToDataSourceResult applies the grid's paging, sorting and filtering, and AllowGet
            // lets the JSON answer a GET.
            var response = await _apiWorkFlowAcademicService.GetAcademicCourseLevel();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicCourseLevelModel model;
            // An id loads the existing level for editing, and a failed lookup returns the error
            // result. With no id, a fresh model backs a new entry.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicCourseLevel(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
                model = new AcademicCourseLevelModel();
            // An AJAX call receives only the partial view. A direct navigation receives the full
            // page with the same model.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicCourseLevelModel model)
        {
            // Model validation runs first, so the service is never called with invalid input, and
            // the errors are returned as the message.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                // LevelCode picks the operation: a value such as 3 edits level 3, and null adds a
                // new level.
                if (model.LevelCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicCourseLevel(model, model.LevelCode);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                      : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicCourseLevel(model);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                         : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

            }
            catch (Exception ex)
            {
                // Reached only when something throws, since unsuccessful responses return inside
                // the try. The exception is logged, then the general error JSON below is sent.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Course Level Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Deletes by id and answers with the delete success message, or the failure result
                // when the service reports an error.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicCourseLevel(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Course Level Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Cached by OutputCache for 60 seconds, so a change saved in that window may not appear
        /// until the cache expires. The raw list is returned with no grid processing.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicCourseLevel()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicCourseLevel();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

    }
}
