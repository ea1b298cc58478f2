/*
 * Serves the maintenance screens for agency type lookup records. Each action is forwarded to the
 * injected academic workflow API service, and its response wrapper is converted into a view or a
 * JSON result. The service's IsSucceded flag decides the path: failures go to
 * ResponseFailedMessage typed with AcademicCommonRes, and successes go to grid data, a form model
 * or a status/message object. The GET Save prepares the form, the POST Save edits when
 * AgencyTypeCode is present and adds otherwise, and Delete removes by id. Exceptions in Save and
 * Delete are logged and answered with a general error message.
 */
using BLL.Base;
using ERPWeb.Controllers;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.WorkFlow.AcademicDto;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Models.Common;
using Models.Personal;
using Models.Base.Resources;
using System.Web.Mvc.Filters;
using Models.WorkFlow.AcademicResources;
using BLL.Personal;
using SST.Integration.Dto;
using Models.WorkFlow.ApiDto;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    /// <summary>
    /// AgencyTypeController Controller
    /// </summary>
    public class AgencyTypeController : BaseController
    {
        #region Constructors/Injection

        /// <summary>
        /// Set once through constructor injection and shared by all actions; the controller keeps
        /// no other state.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public AgencyTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        #endregion

        #region Public Actions

        /// <summary>
        /// GET: /AgencyType/
        /// </summary>
        /// <returns></returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        #endregion

        #region Agency Type 

        /// <summary>
        /// GET:/AgencyType/AcademicAgencyType_Read
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> AcademicAgencyType_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Every read loads the complete list. The Kendo request is applied afterwards in
            // memory by ToDataSourceResult for paging, sorting and filtering.
            var response = await _apiWorkFlowAcademicService.GetAcademicAgencyType();

            // A failed call forwards the service's message and status code.
            // JsonRequestBehavior.AllowGet is required because MVC rejects JSON responses to GET
            // without it.
            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET:/AgencyType/Save
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicAgencyTypeModel model;

            // With no id, an empty model is used for a new record. With an id, the record is
            // loaded, and a failed load returns the failure response rather than a blank form.
            if (id != null)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicAgencyType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicAgencyTypeModel();
            }

            // Ajax requests receive just the partial form to embed in the calling page; other
            // requests receive the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// POST:/AgencyType/Save
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicAgencyTypeModel model)
        {
            // Invalid input is answered with status false and GetModelError's text, without any
            // call to the service.
            if (!ModelState.IsValid)
                return Json(new { status = false, message = GetModelError() });

            try
            {
                // A non-null AgencyTypeCode means the record exists and is edited under that code;
                // a null code adds a new record. For example, code 3 leads to
                // EditAcademicAgencyType(model, 3).
                if (model.AgencyTypeCode!=null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicAgencyType(model, model.AgencyTypeCode);

                    return response.IsSucceded 
                        ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicAgencyType(model);

                    return response.IsSucceded
                        ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (System.Exception ex)
            {
                // Each branch returns on its own, so the general error JSON below is reached only
                // after an exception has been logged here.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Debug, "Save Agency Type Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// POST:/AgencyType/Delete
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {

                // The outcome rests wholly on the service response; no existence or ownership
                // check is made here.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicAgencyType(id);

                return response.IsSucceded
                    ? Json(new { status = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (System.Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Debug, "Delete Agency Type Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// GET:/AgencyType/GetAcademicAgencyType
        /// </summary>
        /// <returns></returns>

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicAgencyType()
        {
            // Gives the raw list without DataSourceResult wrapping. OutputCache may serve repeat
            // calls within 60 seconds from the cache instead of calling the service.
            var response = await _apiWorkFlowAcademicService.GetAcademicAgencyType();

            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
