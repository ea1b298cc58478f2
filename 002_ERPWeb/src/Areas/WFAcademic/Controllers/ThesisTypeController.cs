/*
 * Handles the maintenance screens for academic thesis types, calling the injected academic
 * workflow API service for every read and write and turning its responses into views or JSON.
 * Index renders the page, AcademicThesisType_Read feeds its Kendo grid and the GET Save prepares
 * the add or edit form. The POST Save and Delete write changes and reply with a success flag and a
 * message. A service result that did not succeed is passed to ResponseFailedMessage with its
 * message and status code.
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
    public class ThesisTypeController : BaseController
    {
        /// <summary>
        /// Set by the constructor and used for every thesis type operation here.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public ThesisTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> AcademicThesisType_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicThesisType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // The grid's paging, sorting and filtering are applied in memory to the full list.
            // AllowGet lets the JSON be returned to a GET request, which MVC otherwise refuses.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicThesisTypeModel model;
            // No id means an empty form for a new thesis type. An id loads that record, and a
            // failed load returns the failure result instead of the form.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicThesisType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;

            }
            else
            {
                model = new AcademicThesisTypeModel();
            }
            // An Ajax call gets the form alone as a partial view, and a normal request gets the
            // whole page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicThesisTypeModel model)
        {
            // Invalid input is answered at once with the validation errors, without calling the
            // service.
            if (!ModelState.IsValid)
                return Json(new
                {
                    success = false,
                    message = GetModelError()
                });

            try
            {
                // ThesisTypeCode picks the call: code 4 sends an edit for record 4, and no code
                // adds a new thesis type.
                if (model.ThesisTypeCode.HasValue)
                {
                    //Edit
                    var response = await _apiWorkFlowAcademicService.EditAcademicThesisType(model, model.ThesisTypeCode);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    //Add
                    var response = await _apiWorkFlowAcademicService.AddAcademicThesisType(model);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Thesis Type Error");
            }
            // Reached only after a caught exception has been logged, because each branch in the
            // try returns.
            return Json(new { success = false, message = GeneralError });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The thesis type with this id is removed. A failure returns the service's message
                // and status, and an exception falls through to the general error.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicThesisType(id);
                return response.IsSucceded ? Json(new { success = true, message = DeleteSuccess }) :
                    ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Thesis Type Error");
            }
            return Json(new { success = false, message = GeneralError });
        }

        /// <summary>
        /// The list is cached for 60 seconds, so changes saved or deleted above may not show in it
        /// until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicThesisType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicThesisType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
