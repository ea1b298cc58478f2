/*
 * Provides the academic committee role maintenance screens: index, grid data, a create/edit form,
 * delete, and a cached list endpoint. All data comes from and goes to the injected academic
 * workflow service. Each WebApiResponse is checked with IsSucceded before its payload is used;
 * otherwise the base controller's failure result is returned. The form model is produced by the
 * GET Save and posted back to the POST Save, where a present role code means update and an absent
 * one means add. Save and Delete reply with a Tuple of success flag and message, serialized as
 * Item1 and Item2.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SST.Integration.Dto;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class CommitteeRoleController : BaseController
    {
        /// <summary>
        /// Holds the injected service. This is the controller's only state, so no roles are kept
        /// between requests.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public CommitteeRoleController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicCommitteeRole_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Fetches every role. The grid's page, sort and filter options are applied to this
            // full list afterwards.
            WebApiResponse<IList<AcademicCommitteeRoleModel>> response = await _apiWorkFlowAcademicService.GetAcademicCommitteeRole();

            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            // The grid request is applied in memory. For example, 8 roles with page size 5 and
            // page 2 yield rows 6 to 8 and a total of 8.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicCommitteeRoleModel model = null;

            // With an id, the stored role is loaded for editing, and a failed load returns the
            // failure result. Without an id, an empty model is used for a new role.
            if (id != null)
            {
                WebApiResponse<AcademicCommitteeRoleModel> response = await _apiWorkFlowAcademicService.GetAcademicCommitteeRole(id);

                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                model = response.Response;

            }
            else
            {
                model = new AcademicCommitteeRoleModel();
            }

            // Partial markup for Ajax requests so it can be shown inside the calling page; full
            // view otherwise.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicCommitteeRoleModel model)
        {
            // Model binding errors end the request here as (false, error text), and the service is
            // not called.
            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));

            try
            {
                // An existing role code routes to edit with that code as the key. A null code
                // routes to add.
                if (model.CommitteeRoleCode != null)
                {
                    WebApiResponse<AcademicCommitteeRoleModel> response = await _apiWorkFlowAcademicService.EditAcademicCommitteeRole(model, model.CommitteeRoleCode);
                    if (response.IsSucceded)
                        return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    WebApiResponse<AcademicCommitteeRoleModel> response = await _apiWorkFlowAcademicService.AddAcademicCommitteeRole(model);
                    if (response.IsSucceded)
                        return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so execution continues to the general error reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Committee Role Error", false);
            }

            // Only hit after an exception, as both branches in the try return directly.
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The outcome is read from IsSucceded only, not from the bool payload.
                WebApiResponse<bool> response = await _apiWorkFlowAcademicService.RemoveAcademicCommitteeRole(id);

                if (response.IsSucceded)
                    return Json(new Tuple<bool, string>(true, ValidationMessageRes.DeleteSuccess));
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Failures that throw are logged, and the general error Tuple is returned instead.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Committee Role Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }
        /// <summary>
        /// Raw role list as JSON with no grid wrapping. Output caching lets a result up to 60
        /// seconds old be served, so very recent changes may be absent.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicCommitteeRole()
        {
            WebApiResponse<IList<AcademicCommitteeRoleModel>> response = await _apiWorkFlowAcademicService.GetAcademicCommitteeRole();

            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
