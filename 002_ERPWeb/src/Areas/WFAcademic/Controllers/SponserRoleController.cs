/*
 * Manages academic sponsor roles: a grid, an add/edit form, save and delete, plus a cached lookup
 * list. Every operation goes through the academic workflow API service. A failed API response is
 * turned into an error result by ResponseFailedMessage, and unexpected exceptions are logged and
 * answered with a general error message.
 */
using ERPWeb.Controllers;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SSTWebClients;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;


namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class SponserRoleController : BaseController
    {

        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public SponserRoleController(IApiWFAcademicService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> AcademicSponserRole_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicSponserRole();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            // The API returns the full role list, and Kendo's ToDataSourceResult pages, sorts and
            // filters it in memory for the grid request.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// A null id gives an empty model for adding. Otherwise the role is loaded and any API
        /// failure is returned at once.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicSponserRoleModel model;
            if (id != null)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicSponserRole(id);

                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new AcademicSponserRoleModel();
            }

            // AJAX callers, such as a popup window, get the partial form; a normal navigation gets
            // the full view.
            if (Request.IsAjaxRequest() == true)
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicSponserRoleModel model)
        {
            if (!ModelState.IsValid) return Json(new { status = false, message = GetModelError() });

            try
            {

                // A role that already has a SponserRoleCode is edited; a role without one is
                // added. Both answer with the same success message or API failure result.
                if (model.SponserRoleCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicSponserRole(model, model.SponserRoleCode);

                    return response.IsSucceded
                        ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicSponserRole(model);
                    return response.IsSucceded
                        ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save  Sponser Role Error", false);
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowAcademicService.RemoveAcademicSponserRole(id);
                return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete  Sponser Role Error", false);
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });

        }


        /// <summary>
        /// The role list is cached for 60 seconds, so roles added or edited during that time may
        /// not appear in lookups until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicSponserRole()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicSponserRole();

            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

    }
}
