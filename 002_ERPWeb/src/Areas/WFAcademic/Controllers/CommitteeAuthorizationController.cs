/*
 * Lets users list, create, edit and delete academic committee authorization records, sending every
 * read and write through the injected academic workflow service. The page's grid loads the full
 * list and lets Kendo page, sort and filter it. The editing form is filled from a record looked up
 * by id, or starts blank, and its post becomes an edit or an add depending on whether the model
 * carries a code. Each service response's IsSucceded flag chooses between the action's normal
 * result and ResponseFailedMessage, built from the service's message and status code.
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
    public class CommitteeAuthorizationController : BaseController
    {
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public CommitteeAuthorizationController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        #region Methods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicCommitteeAuthorization_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The service returns the list unfiltered; ToDataSourceResult applies the grid's
            // paging, sorting and filtering from the request, and AllowGet is needed because MVC
            // otherwise refuses to return JSON to a GET.
            var response = await _apiWorkFlowAcademicService.GetAcademicCommitteeAuthorization();

            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicCommitteeAuthorizationModel model;
            if (id.HasValue)
            {
                // A failed lookup ends the action with the service's message and status code, so
                // no form is shown for an id that cannot be loaded.
                var response = await _apiWorkFlowAcademicService.GetAcademicCommitteeAuthorization(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
                model = new AcademicCommitteeAuthorizationModel { };

            // An AJAX request gets just the form markup to insert into the page; a normal
            // navigation gets the full view with the same model.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicCommitteeAuthorizationModel model)
        {
            // Invalid input returns before the try block, so it is answered with GetModelError's
            // text and is never logged.
            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });

            try
            {
                // A model that carries a code goes to EditAcademicCommitteeAuthorization with that
                // code as the key; a null code means a new record and goes to
                // AddAcademicCommitteeAuthorization.
                if (model.CommitteeAuthorizationCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicCommitteeAuthorization(model, model.CommitteeAuthorizationCode);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicCommitteeAuthorization(model);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Only thrown exceptions are logged here; a response that merely reports failure
                // was already returned through ResponseFailedMessage.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Committee Authorization Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // As in Save, a failure the service reports comes back with its message and status
                // code, while a thrown exception is logged and answered with the general error.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicCommitteeAuthorization(id);
                return response.IsSucceded
                       ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet)
                       : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Committee Authorization Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        /// <summary>
        /// OutputCache serves one stored response for 60 seconds, so changes made through Save or
        /// Delete may not appear here until it expires; the list is returned whole, without the
        /// grid's paging.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicCommitteeAuthorization()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicCommitteeAuthorization();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
