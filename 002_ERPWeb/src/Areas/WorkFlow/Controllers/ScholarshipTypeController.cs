/*
 * ASP.NET MVC controller for maintaining the list of scholarship types through the workflow API.
 * Index serves the page, and the grid read fetches the full list and lets Kendo page, sort and
 * filter it in memory. The GET Save fills the create or edit form, and the POST Save and Delete
 * send changes back. Failed API responses are turned into client messages by ResponseFailedMessage
 * with WFCommonRes, while thrown exceptions are logged and answered with a general error.
 */
using BLL.Base;
using Models.WorkFlow.Resources;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ScholarshipTypeController : BaseController
    {
        #region Constructor
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public ScholarshipTypeController(IApiWorkFlowService apiWorkFlowAcademicService)
        {
            _apiWorkFlowService = apiWorkFlowAcademicService;
        }
        #endregion

        #region عرض

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ScholarshipType_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiWorkFlowService.GetScholarshipType();

            if (!response.IsSucceded)
                return ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);

            // ToDataSourceResult applies the grid's paging, sorting and filtering on the server to
            // the complete list the API returned.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        #endregion

        #region Save



        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            ScholarshipTypeModel model;

            // With no id the form opens on a new, empty model for creating a type; with an id the
            // existing type is loaded, and a failed load returns the API's message.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowService.GetScholarshipType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new ScholarshipTypeModel();
            }

            // AJAX calls get only the partial form, while direct navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ScholarshipTypeModel model)
        {
            // Model validation errors go back with IsRedirect false, and no API call is made.
            if (!ModelState.IsValid) return Json(new { IsRedirect = false, ex = GetModelError() });
            try
            {
                // A non-null ScholarshipTypeCode marks an existing type, so the model is edited
                // under that code; a null code adds a new type.
                if (model.ScholarshipTypeCode != null)
                {
                    var response = await _apiWorkFlowService.EditScholarshipType(model, model.ScholarshipTypeCode);
                    return response.IsSucceded
                        ? Json(new { IsRedirect = true, ex = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowService.AddScholarshipType(model);
                    return response.IsSucceded
                        ? Json(new { IsRedirect = true, ex = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and execution falls through to the GeneralError reply
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception,
                    "Save Scholarship Type Error");
            }

            return Json(new { IsRedirect = false, ex = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Success and API failure are both returned from inside the try, so the code after
                // the catch runs only when an exception was thrown.
                var response = await _apiWorkFlowService.RemoveScholarshipType(id);
                return response.IsSucceded
                    ? Json(new { IsRedirect = true, ex = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception,
                    "Delete Scholarship Type Error");
            }

            return Json(new { IsRedirect = false, ex = ValidationMessageRes.GeneralError });
        }
        #endregion

        /// <summary>
        /// The action's output is cached for 60 seconds, so types added, edited or deleted here may
        /// not show in this list until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetScholarshipType()
        {
            var response = await _apiWorkFlowService.GetScholarshipType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
