/*
 * Lists and bulk-edits resignation reasons through the workflow API, and serves them as JSON
 * lookups for other screens. The grid read and both lookups all call GetResignationReasonList.
 * Both lookups are output-cached for 60 seconds, so a change saved through Edit can take up to a
 * minute to show there. Edit sends the whole posted list to the API in one call and reduces the
 * outcome to a status and a fixed message.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ResignationReasonController : BaseController
    {
        /// <summary>
        /// Workflow API client supplied through the constructor and used by every data action here.
        /// </summary>
        private readonly IApiWorkFlowService _apiWfService;

        public ResignationReasonController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.ResignationReasons })]
        public ActionResult Index()
        {
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.ResignationReasons })]
        public async Task<ActionResult> ResignationReason_Read([DataSourceRequest] DataSourceRequest request)
        {

            var response = await _apiWfService.GetResignationReasonList();
            var result = response.Response;
            // A null Response becomes an empty list, so the grid gets zero rows rather than
            // failing on a null.
            if (result == null)
            {
                result = new List<ResignationReasonModel>();
            }
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// JsonFilter is configured to bind resignationReasonList from the posted JSON as a list of
        /// ResignationReasonModel, so many rows travel in one request.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.ResignationReasons_Edit })]
        [HttpPost]
        [JsonFilter(Param = "resignationReasonList", JsonDataType = typeof(List<ResignationReasonModel>))]
        public async Task<ActionResult> Edit(List<ResignationReasonModel> resignationReasonList)
        {
            bool status;
            string message;
            try
            {
                var response = await _apiWfService.EditResignationReason(resignationReasonList);
                var result = response.Response;

                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }
            }
            catch (Exception ex)
            {
                // Status and message are set on every path, so the single return below always has
                // values.
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception,
                    "Save Resignation Reason Error");
            }

            return Json(new { status = status, message = message });
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetResignationReasons()
        {
            var response = await _apiWfService.GetResignationReasonList();
            var result = response.Response;


            // Unlike the grid read, a null Response is serialized as it is.
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetResignationReasonsDifrrentTrack()
        {
            // Rows whose HaveDifferentTrack is not true are left out, including null if the field
            // allows it. The filter runs before the mapping, so only kept rows are converted.
            var response = await _apiWfService.GetResignationReasonList();
            // Only reasons flagged as having a different track are kept, mapped to lookup items.
            // Response is not checked for null.
            var result = response.Response.Where(x => x.HaveDifferentTrack == true).ToList().Select(x => new LookUpModel()
            {
                LookupCode = (int)x.ResignationReasonCode,
                Name = x.Name,
                Arabic_Name = x.Arabic_Name
            }).ToList();


            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
