/*
 * Provides maintenance of academic outcome type records through a Kendo grid page and a save form,
 * with the injected academic workflow service holding the data. The grid read and the cached list
 * action both fetch the whole list from the service. Save loads a record by id, or starts from a
 * new model, and its post chooses edit or add from OutcomeTypeCode. Failed service responses come
 * back through ResponseFailedMessage with the service's message and status code, and exceptions in
 * Save and Delete are logged and answered with a general error.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.WorkFlow.AcademicDto;
using BLL.Base;
using Models.WorkFlow.AcademicResources;
using Models.Base.Resources;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class OutcomeTypeController : BaseController
    {
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public OutcomeTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        #region Methods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicOutcomeType_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The request's paging, sorting and filtering are applied by ToDataSourceResult to the
            // list the service returns, not passed to the service.
            var response = await _apiWorkFlowAcademicService.GetAcademicOutcomeType();

            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicOutcomeTypeModel model;
            if (id.HasValue)
            {
                // If the service reports failure for this id, its message and status code are
                // returned in place of the form.
                var response = await _apiWorkFlowAcademicService.GetAcademicOutcomeType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
                model = new AcademicOutcomeTypeModel { };

            // An AJAX call receives only the form fragment; a direct visit receives the whole page
            // built around the same model.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicOutcomeTypeModel model)
        {
            // A model that fails validation gets success false with GetModelError's text and is
            // not logged, because this check sits outside the try.
            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });

            try
            {
                // For example, a model posted with an OutcomeTypeCode is edited under that code,
                // while one posted with a null code goes to AddAcademicOutcomeType as a new
                // record.
                if (model.OutcomeTypeCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicOutcomeType(model, model.OutcomeTypeCode);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicOutcomeType(model);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from the service calls only; responses with IsSucceded false
                // have already been returned.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Outcome Type Error");
            }

            // Reached only after a logged exception, so it always answers success false with the
            // general error text.
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // On success the client gets the delete message; a reported failure keeps the
                // service's message and status code.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicOutcomeType(id);
                return response.IsSucceded
                       ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet)
                       : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Outcome Type Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        /// <summary>
        /// The 60-second output cache means an outcome type added or removed just before can be
        /// absent from this list until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicOutcomeType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicOutcomeType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
