/*
 * Serves the maintenance screens for agency nature lookup records by passing each action to the
 * injected academic workflow API service and turning its reply into a view or JSON. Every service
 * call returns a wrapper with IsSucceded, Message, StatusCode and Response. A failure goes to
 * ResponseFailedMessage with AcademicCommonRes, while a success becomes grid data, a form model or
 * a status/message JSON object. The GET Save builds the form, the POST Save chooses edit or add,
 * and Delete removes by id. Exceptions thrown in the POST actions are logged and reported as a
 * general error instead of escaping.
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
    public class AgencyNatureController : BaseController
    {
        #region Constructors/Injection

        /// <summary>
        /// The only state the controller keeps; it is set once by constructor injection and used by
        /// every action.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public AgencyNatureController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        #endregion

        #region Public Actions

        /// <summary>
        /// GET: /AgencyNature/
        /// </summary>
        /// <returns></returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        #endregion

        #region Agency Nature

        /// <summary>
        /// GET:/AgencyNature/AcademicAgencyNature_Read
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> AcademicAgencyNature_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The full list is fetched on each call. ToDataSourceResult then applies the grid
            // request's paging, sorting and filtering in memory.
            var response = await _apiWorkFlowAcademicService.GetAcademicAgencyNature();

            // On failure the service's own message and status code are passed through. AllowGet is
            // needed because MVC refuses JSON results on GET requests without it.
            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET:/AgencyNature/Save
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicAgencyNatureModel model;

            // A null id opens an empty model for a new record. Otherwise the stored record is
            // loaded, and a failed lookup ends the action with the failure response instead of
            // showing an empty form.
            if (id != null)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicAgencyNature(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicAgencyNatureModel();
            }

            // An Ajax caller gets only the partial form for insertion into its page; a normal
            // request gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// POST:/AgencyNature/Save
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicAgencyNatureModel model)
        {
            // When validation fails, the messages from GetModelError are returned with status
            // false and the service is never called.
            if (!ModelState.IsValid)
                return Json(new { status = false, message = GetModelError() });

            try
            {
                // A set AgencyNatureCode marks an existing record, which is edited under that
                // code. For example, code 5 calls EditAcademicAgencyNature(model, 5). A null code
                // inserts a new record instead.
                if (model.AgencyNatureCode!=null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicAgencyNature(model, model.AgencyNatureCode);

                    return response.IsSucceded
                        ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicAgencyNature(model);

                    return response.IsSucceded
                        ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (System.Exception ex)
            {
                // Both branches return, so control only reaches the general error JSON after an
                // exception has been logged here.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Debug, "Save Agency Nature Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// POST:/AgencyNature/Delete
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Whether the delete succeeds depends entirely on the service; nothing is checked
                // locally first.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicAgencyNature(id);

                return response.IsSucceded
                    ? Json(new { status = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (System.Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Debug, "Delete Agency Nature Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// GET:/AgencyNature/GetAcademicAgencyNature
        /// </summary>
        /// <returns></returns>

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicAgencyNature()
        {
            // Returns the plain list, not a DataSourceResult. OutputCache lets repeat calls within
            // 60 seconds be answered from the cache without calling the service.
            var response = await _apiWorkFlowAcademicService.GetAcademicAgencyNature();

            return !response.IsSucceded
                ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
