/*
 * Serves the maintenance screens for program title types: a grid read, an add-or-edit form,
 * delete, and a cached plain list, each backed by the injected academic service. Every service
 * reply is checked through IsSucceded. A failed reply becomes ResponseFailedMessage carrying the
 * service's message and status code. Save has a GET half that prepares the model for the form and
 * a POST half that edits or adds depending on whether the posted model carries a code.
 */
using ERPWeb;
using System;
using System.Web;
using System.Web.Mvc;


using ERPWeb.Controllers;
using BLL.Base;
using Models.Base;
using BLL.WorkFlow;
using Models.WorkFlow;
using Models.Common;
using BLL.Common;
using SST.Integration.Dto;
using System.Threading.Tasks;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using Models.Base.Resources;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class ProgramTitleTypeController : BaseController
    {
        /// <summary>
        /// Supplied through the constructor and only read afterwards. Every action other than Index
        /// calls through it.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public ProgramTitleTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> AcademicProgramTitleType_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The full list comes back from the service, and ToDataSourceResult applies the grid's
            // paging, sorting and filtering to it here. AllowGet lets a GET request receive the
            // JSON.
            var response = await _apiWorkFlowAcademicService.GetAcademicProgramTitleType();
            return !response.IsSucceded ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode) :
                Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicProgramTitleTypeModel model;
            // Without an id the form opens on an empty model for adding. With an id the stored
            // entry is fetched first, and a failed fetch returns the failure message instead of a
            // view.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicProgramTitleType(id);
                if (!response.IsSucceded) return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicProgramTitleTypeModel();
            }

            // An Ajax request receives only the partial form, while a plain request receives the
            // full page.
            if (Request.IsAjaxRequest()) return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicProgramTitleTypeModel model)
        {
            // Invalid input returns JSON with the model errors and skips the service entirely.
            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });
            try
            {
                // A present ProgramTitleTypeCode makes this an edit of that entry; for example,
                // code 5 leads to EditAcademicProgramTitleType(model, 5). A null code adds a new
                // entry.
                if (model.ProgramTitleTypeCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicProgramTitleType(model, model.ProgramTitleTypeCode);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicProgramTitleType(model);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and then falls through to the generic error reply, so
                // the caller always gets JSON with success set to false.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Logistic Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // On success the action returns JSON with the delete message. A failed reply or an
                // exception is handled as in Save.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicProgramTitleType(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Logistic Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }



        /// <summary>
        /// The list is cached for 60 seconds, so saves and deletes made in that window may not be
        /// reflected until the cached response expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicProgramTitleType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicProgramTitleType();
            if (!response.IsSucceded) return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
