/*
 * Manages general request type records through the workflow API service: an index page, a Kendo
 * grid read, an add/edit form with its post, delete, and two JSON lists for drop-downs. Every
 * action awaits the service and unwraps WebApiResponse.Response. Save and Delete reply with a
 * Tuple of a success flag and a generic resource message, dropping the API's own message. Any
 * exception is logged and turned into the general-error tuple.
 */
using BLL.Logging;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Logging;
using Models.WorkFlow;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using BLL.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class GeneralRequestTypeController : BaseController
    {
        private readonly IApiWorkFlowService _apiWfService;

        public GeneralRequestTypeController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> GeneralRequestType_Read(
            [DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            WebApiResponse<List<GeneralRequestTypeModel>> response =
                await _apiWfService.GetGeneralRequestType_Read(search);
            // Kendo's ToDataSourceResult applies grid paging, sorting and filtering in memory to
            // the whole list the API returns for the quick search.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(int? id)
        {
            GeneralRequestTypeModel generalRequestType;
            // Without an id, an empty model is shown for creating a new type.
            if (id != null)
            {
                WebApiResponse<GeneralRequestTypeModel> response =
                    await _apiWfService.GetGeneralRequestType(id.Value);
                generalRequestType = response.Response;
            }
            else
                generalRequestType = new GeneralRequestTypeModel();

            // Ajax callers get only the partial form; direct navigation gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(generalRequestType);
            return View(generalRequestType);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(GeneralRequestTypeModel generalRequestType)
        {
            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));

            try
            {
                bool status;
                string message;
                // A non-null GeneralRequestTypeCode selects the edit endpoint with that code;
                // otherwise the type is added.
                if (generalRequestType.GeneralRequestTypeCode != null)
                {
                    WebApiResponse<GeneralRequestTypeModel> response = await _apiWfService
                        .EditGeneralRequestType(generalRequestType,
                            generalRequestType.GeneralRequestTypeCode.GetValueOrDefault());
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    WebApiResponse<GeneralRequestTypeModel> response =
                        await _apiWfService.AddGeneralRequestType(generalRequestType);
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // The API message captured above is replaced here, so the client only ever sees
                // SaveSuccess or SaveFailed.
                if (status)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }

                return Json(new Tuple<bool, string>(status, message));
            }
            catch (Exception ex)
            {
                // Logged exceptions fall through to the GeneralError reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save GeneralRequest Type Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Delete(int id)
        {
            try
            {
                WebApiResponse<bool> response = await _apiWfService.RemoveGeneralRequestType(id);
                bool status = response.IsSucceded;
                string message;
                // As in Save, only the API's success flag is used; the reply carries DeleteSuccess
                // or DeleteFailed.
                if (status)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }

                return Json(new Tuple<bool, string>(status, message));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Delete GeneralRequest Type Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }

        public async System.Threading.Tasks.Task<JsonResult> GetGeneralRequestTypeTrack()
        {
            WebApiResponse<IList<GeneralRequestTypeModel>> response =
                await _apiWfService.GetRequestTypeTrack();
            IList<GeneralRequestTypeModel> result = response.Response;
            // Projects the types into LookUpModel entries for drop-downs; a missing code becomes
            // 0.
            List<LookUpModel> lstGeneralRequestType = result
                .Select(s => new LookUpModel
                {
                    LookupCode = s.GeneralRequestTypeCode.GetValueOrDefault(),
                    Name = s.Name,
                    Arabic_Name = s.Arabic_Name
                }).ToList();

            return Json(lstGeneralRequestType, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> GetGeneralRequestType()
        {
            WebApiResponse<IList<GeneralRequestTypeModel>> response = await _apiWfService.GetGeneralRequestType();
            IList<GeneralRequestTypeModel> result = response.Response;

            // Returns the API's list as JSON without changing it.
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
