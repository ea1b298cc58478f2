/*
 * Manages on-campus locations for the academic workflow: a grid, an add/edit form, save, delete,
 * and a cached JSON list for other screens. Every action calls the injected academic API service.
 * A failed API result goes to ResponseFailedMessage with AcademicCommonRes texts, and exceptions
 * are logged and answered with a general error.
 */
using BLL.Personal;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Common;
using Models.ERP;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using Models.WorkFlow.Resources;
using SSTWebClients;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class OnCampusLocationController : BaseController
    {
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public OnCampusLocationController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        [SSTAuthorizationActionFilterBefore, Audit]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> AcademicOnCampusLocation_Read([Kendo.Mvc.UI.DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request)
        {
            // The API returns the whole list; Kendo paging, sorting and filtering are then applied
            // in memory by ToDataSourceResult.
            var response = await _apiWorkFlowAcademicService.GetAcademicOnCampusLocation();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(int? id)
        {
            AcademicOnCampusLocationModel model;
            // An id loads the existing location for edit; no id gives an empty model for add.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicOnCampusLocation(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicOnCampusLocationModel();
            }

            // Ajax calls get the partial for a popup; direct requests get the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(AcademicOnCampusLocationModel model)
        {
            // Any invalid model state is rejected here, even when GetModelError returns no text.
            if (!ModelState.IsValid)
                return Json(new { status = false, message = GetModelError() });

            try
            {
                // The presence of OnCampusLocationCode decides between edit and add.
                if (model.OnCampusLocationCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicOnCampusLocation(model, model.OnCampusLocationCode);
                    return response.IsSucceded
                        ? Json(new { status = response.IsSucceded, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicOnCampusLocation(model);
                    return response.IsSucceded
                        ? Json(new { status = response.IsSucceded, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and control falls through to the general-error reply
                // below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save On Campus Location Error", false);
            }
            return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Delete(int id)
        {
            try
            {
                // There is no ownership or usage check here; the API result alone decides success.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicOnCampusLocation(id);
                return response.IsSucceded
                    ? Json(new { status = response.IsSucceded, message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete On Campus Location Error", false);
            }
            return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The response is output-cached for 60 seconds, so a saved or deleted location may not
        /// show in this list for up to a minute.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async System.Threading.Tasks.Task<ActionResult> GetAcademicOnCampusLocation()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicOnCampusLocation();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
