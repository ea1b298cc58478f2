/*
 * Serves the pages and JSON endpoints for keeping co-extra-curricular location records, passing
 * each read, create, update and delete to the injected IApiWFAcademicService. Every service call
 * returns an object whose IsSucceded flag decides the reply. On failure, its Message and
 * StatusCode go to ResponseFailedMessage. On success, the payload is sent as JSON or bound to a
 * view. The GET Save fills the edit form, and the posted Save then chooses edit or add by whether
 * the record code is set. The write actions log any exception and answer with a generic error.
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
    /// ResponseFailedMessage and GetModelError are called unqualified, so they come from the
    /// BaseController chain.
    /// </summary>
    public class CoExtraCurricularLocationController : BaseController
    {
        /// <summary>
        /// All actions share this one service instance, which the constructor sets and nothing
        /// reassigns.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public CoExtraCurricularLocationController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> AcademicCoExtraCL_Read([DataSourceRequest]DataSourceRequest request)
        {
            // Fetches the whole list and lets Kendo's ToDataSourceResult apply the grid request's
            // paging, sorting and filtering. AllowGet is needed because MVC's Json refuses GET
            // requests by default.
            var response = await _apiWorkFlowAcademicService.GetAcademicCoExtraCL();
            return !response.IsSucceded ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicCoExtraCurricularLocationModel model;
            // With an id, the record is loaded first, and a failed load returns the error result
            // instead of an empty form. Without an id, a blank model is shown for a new record.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicCoExtraCL(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
                model = new AcademicCoExtraCurricularLocationModel();
            // AJAX requests, detected by their X-Requested-With header, get only the partial
            // markup. A normal browser request gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicCoExtraCurricularLocationModel model)
        {
            // Invalid input is rejected before any service call, with success false and the model
            // errors as the message.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                // A set code means the record already exists: code 7 sends an edit for record 7,
                // while a null code sends an add.
                if (model.CoExtraCurricularLocationCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicCoExtraCL(model, model.CoExtraCurricularLocationCode);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                         : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicCoExtraCL(model);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

            }
            catch (Exception ex)
            {
                // Only exceptions reach here, because failed service responses have already
                // returned above. After logging, control falls through to the generic error reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Co-Extra Curricular Location Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Removes by id. The success reply uses the delete message rather than the save
                // one, and the same catch-and-log fallback follows.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicCoExtraCL(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Co-Extra Curricular Location Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// OutputCache keeps this response for 60 seconds, so records saved or deleted in that time
        /// may not show until the cached copy expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicCoExtraCL()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicCoExtraCL();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // Returns the raw list without Kendo paging or wrapping, unlike the grid read above.
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

    }
}
