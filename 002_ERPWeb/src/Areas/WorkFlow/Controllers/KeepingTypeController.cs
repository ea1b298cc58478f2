/*
 * Maintains keeping types through the workflow API service, with an index page, a grid read, an
 * add/edit form, delete, and a cached drop-down list. Write actions reply with a success tuple.
 * Failures are turned into resource-based messages through ResourceMessage or
 * ResponseFailedMessage, using the API message and status code. Exceptions are logged and answered
 * with the general-error tuple.
 */
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Logging;
using Models.WorkFlow;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using BLL.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class KeepingTypeController : BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;

        public KeepingTypeController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> KeepingType_Read(
            [DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            WebApiResponse<List<KeepingTypesModel>> response =
                await _apiWorkFlowService.KeepingType_Read(search);
            var result = response.Response;
            // A null list is replaced by an empty one, so ToDataSourceResult always has a source.
            if (result == null)
            {
                result = new List<KeepingTypesModel>();
            }

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(int? id)
        {
            KeepingTypesModel model;
            if (id != null)
            {
                WebApiResponse<KeepingTypesModel> response =
                    await _apiWorkFlowService.GetKeepingType(id.GetValueOrDefault());
                model = response.Response;
            }
            else
            {
                model = new KeepingTypesModel();
            }

            // Ajax requests receive the partial form; other requests receive the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(KeepingTypesModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }

            try
            {
                WebApiResponse<KeepingTypesModel> response;
                // KeepingTypeCode decides between editing that code and adding a new type.
                if (model.KeepingTypeCode != null)
                {
                    response = await _apiWorkFlowService.EditKeepingType(model, model.KeepingTypeCode.GetValueOrDefault());
                }
                else
                {
                    response = await _apiWorkFlowService.AddKeepingType(model);
                }
                // A failed save whose message is exactly priorityExist uses that message as a key
                // into CommonRes, so the user sees localized text instead of the raw key.
                if (!response.IsSucceded && response.Message== "priorityExist")
                {
                    return Json(new Tuple<bool, string>(false, this.ResourceMessage<Models.Base.Resources.CommonRes>(response.Message))
                        , JsonRequestBehavior.AllowGet);
                }
                // Other failures are passed to ResponseFailedMessage with CommonRes, the API
                // message and its status code.
                return response.IsSucceded
                    ? Json(new Tuple<bool, string>(true, Models.Base.Resources.ValidationMessageRes.SaveSuccess))
                    : ResponseFailedMessage<Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save Keeping Types  Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Delete(int id)
        {
            try
            {
                WebApiResponse<bool> response = await _apiWorkFlowService.RemoveKeepingType(id);
                // Delete failures look up their text in OrganizationCategoryRes rather than
                // CommonRes.
                return response.IsSucceded
                    ? Json(new Tuple<bool, string>(true, Models.Base.Resources.ValidationMessageRes.DeleteSuccess))
                    : ResponseFailedMessage<Models.BasicData.Resources.OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Remove Keeping Type  Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }
        
        /// <summary>
        /// Responses are cached for 60 seconds, so a type added or edited through Save may not
        /// appear in this list until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async System.Threading.Tasks.Task<JsonResult> GetKeepingTypes()
        {
            WebApiResponse<IList<KeepingTypesModel>> response =
                await _apiWorkFlowService.GetKeepingTypeList();
            IList<KeepingTypesModel> result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }

}
