/*
 * Exposes time permission types from the workflow API service: two JSON lists, a partial view or
 * JSON of a single type, and an edit action. The list endpoints return an empty list instead of
 * null when the API supplies no data. The edit replies with a success tuple and keeps the API's
 * failure text when there is one.
 */
using ERPWeb.Controllers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using BLL.Logging;
using SST.Integration.Dto;
using BLL.WorkFlow;
using Models.Personal;
using Models.WorkFlow;
using Models.Logging;
using static Models.Base.Resources.ValidationMessageRes;
using Kendo.Mvc.Extensions;
using Models.Base.Resources;
using static Models.WorkFlow.Resources.WFCommonRes;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class PermissionsTypeConfigController : BaseController
    {
        private readonly IApiWorkFlowService _apiWfService;

        public PermissionsTypeConfigController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        public async Task<JsonResult> GetTimePermissionsTypeList()
        {
            WebApiResponse<IList<TimePermissionsTypeModel>> response =
                await _apiWfService.GetTimePermissionsTypesList();
            IList<TimePermissionsTypeModel> result = response.Response;
            // Null becomes an empty list, so the client always receives a JSON array.
            if (result == null)
                result = new List<TimePermissionsTypeModel>();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetPermissionsTypesIsShowInVacations()
        {
            WebApiResponse<IList<TimePermissionsTypeModel>> response =
                await _apiWfService.GetPermissionsTypesIsShowInVacations();
            IList<TimePermissionsTypeModel> result = response.Response;
            if (result == null)
                result = new List<TimePermissionsTypeModel>();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetTimePermissionType(int timePermissionCode)
        {
            WebApiResponse<TimePermissionsTypeModel> response =
                await _apiWfService.GetTimePermissionsType(timePermissionCode);
            TimePermissionsTypeModel result = response.Response;

            // The single type is rendered into the _PermissionsType partial.
            return PartialView("_PermissionsType", result);
        }

        public async Task<ActionResult> GetTimePermissionTypeData(int timePermissionCode)
        {
            WebApiResponse<TimePermissionsTypeModel> response =
                await _apiWfService.GetTimePermissionsType(timePermissionCode);

            // A failed call returns JSON null instead of whatever Response held.
            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> EditTimePermissionsType(TimePermissionsTypeModel permissionType)
        {
            bool status;
            string message;
            try
            {
                WebApiResponse<TimePermissionsTypeModel> response =
                    await _apiWfService.EditTimePermissionsType(permissionType, permissionType.TimePermissionCode);
                status = response.IsSucceded;
                message = response.Message;
                // Success always shows SaveSuccess; a failure shows the API message, or SaveFailed
                // when that message is null or empty.
                if (status)
                    message = ValidationMessageRes.SaveSuccess;
                else
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Edit Time Permissions Type Error", false);
            }

            return Json(new Tuple<bool, string>(status, message));
        }
    }
}
