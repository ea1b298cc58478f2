/*
 * Handles the screens and JSON calls for NU role records, with the injected academic workflow
 * service doing every read, add, edit and delete. The grid read and the cached list both take the
 * service's full list; the grid version lets Kendo apply the request's paging and filtering. The
 * editing form is built from a looked-up record or a blank model, and its post edits when
 * NURoleCode is set and adds when it is null. Any response with IsSucceded false is answered
 * through ResponseFailedMessage.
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
    public class NURoleController : BaseController
    {
        /// <summary>
        /// Holds the injected service that all actions in this controller call; it is assigned only
        /// in the constructor.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public NURoleController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        #region Methods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicNURole_Read([DataSourceRequest] DataSourceRequest request)
        {
            // AllowGet lets the grid fetch this JSON with a GET; without it MVC would reject the
            // response.
            var response = await _apiWorkFlowAcademicService.GetAcademicNURole();

            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicNURoleModel model;
            if (id.HasValue)
            {
                // A failed lookup returns the service's message and status code, so the form is
                // only rendered for a record that was loaded.
                var response = await _apiWorkFlowAcademicService.GetAcademicNURole(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
                model = new AcademicNURoleModel { };

            // Script-driven requests get the partial form, for example for a popup, and browser
            // navigation gets the complete view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicNURoleModel model)
        {
            // Model validation runs before any service call, so an invalid form never reaches the
            // add or edit methods.
            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });

            try
            {
                // NURoleCode being set is what makes this an edit, with the code passed as the
                // key; a null code sends the model to AddAcademicNURole instead.
                if (model.NURoleCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicNURole(model, model.NURoleCode);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicNURole(model);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet)
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // The log entry holds the full exception text; the client receives only the
                // general error message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save NU Role Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A service-reported failure returns through ResponseFailedMessage, and only an
                // exception falls through to the general error.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicNURole(id);
                return response.IsSucceded
                       ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet)
                       : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete NU Role Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        /// <summary>
        /// Cached for 60 seconds, so this list can lag behind saves and deletes made through this
        /// controller.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicNURole()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicNURole();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
