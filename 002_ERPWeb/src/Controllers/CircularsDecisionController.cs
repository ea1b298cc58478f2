/*
 * Manages circulars and decisions by handing all storage to the injected workflow API service and
 * shaping its replies for Kendo grids and JSON form posts. Reads turn a null response into an
 * empty list. Saves first pull each attached file's bytes out of the user's temp upload folder
 * into the model, deleting the temp copy, and then call the add or edit endpoint. Failed API
 * replies go through ResponseFailedMessage, and any exception is logged and answered with a
 * general error.
 */
using System;
using System.Threading.Tasks;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;

using ERPWeb.Helper;
using Models.Base.Resources;
using Models.Common;
using System.IO;
using BLL.Base;
using ERPWeb.Areas.WorkFlow;
using System.Web.Mvc;
using System.Collections.Generic;
using Models.Common.Resources;

namespace ERPWeb.Controllers
{
    public class CircularsDecisionController : BaseController
    {
        /// <summary>
        /// Supplied through the constructor and used by every action; the controller keeps no other
        /// state between calls.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public CircularsDecisionController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }

        [Audit]


        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)CommonPrivileges.SearchCircularsDecision })]
        public ActionResult Index()
        {
            return View();
        }




        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)CommonPrivileges.SearchCircularsDecision })]
        public async Task<ActionResult> CircularsDecision_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            var response = await _apiWorkFlowService.CircularsDecision_Read(search);
            // A null Response becomes an empty list, so the grid receives an empty result instead
            // of a failure in ToDataSourceResult.
            var result = response.Response ?? new List<CircularsDecisionModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }




        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)CommonPrivileges.AddEditCircularsDecision })]
        public async Task<ActionResult> Save(int? id)
        {
            var now = GetClientDateTime(DateTime.UtcNow);
            CircularsDecisionModel model;
            if (id.HasValue)
            {
                var response =  await _apiWorkFlowService.GetCircularsDecision(id);
                model =  response.Response;
            }
            else
            {
                // A new circular defaults to the client's current time and starts as a draft.
                model = new CircularsDecisionModel()
                {
                    EventDate = now,
                    IsDraft = true
                };
            }
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// Guarded by the draft privilege, which covers both adding and editing.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)CommonPrivileges.DraftCircularsDecision })]
        public async Task<ActionResult> Save(CircularsDecisionModel model)
        {
            try
            {
                if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });

                // Each attachment's FilePath is resolved inside the user's temp folder. Only files
                // that pass IsInsideFolder and exist are read into FileContent and then deleted;
                // other items are sent on without being read. A null attachment list throws here
                // and ends in the general error reply.
                foreach (var item in model.CircularsDecisionFilesNavigations)
                {
                    var tempFolder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                    var sourceFile = Path.Combine(tempFolder, item.FilePath);
                    if (IsInsideFolder(tempFolder, sourceFile) && System.IO.File.Exists(sourceFile))
                    {
                        var file = new FileInfo(sourceFile);
                        item.FileContent = System.IO.File.ReadAllBytes(sourceFile);
                        System.IO.File.Delete(sourceFile);
                    }
                }
                               
                // A CircularsDecisionCode value selects the edit endpoint with that code; without
                // one, the record is added.
                var response = model.CircularsDecisionCode.HasValue ? await _apiWorkFlowService.EditCircularsDecision(model, model.CircularsDecisionCode) : await _apiWorkFlowService.AddCircularsDecision(model);                
                if (response.IsSucceded) return Json(new { success = true, message = ValidationMessageRes.SaveSuccess});
                // Non-success replies are turned into a message by ResponseFailedMessage, using
                // the API's message and status code resolved against CommonRes.
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Circulars Decision  Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.DeleteCircularsDecision })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowService.RemoveCircularsDecision(id);
                if (response.IsSucceded) return Json(new { success = true, message = ValidationMessageRes.DeleteSuccess });
                // Failures here are resolved against ValidationMessageRes, not CommonRes as in
                // Save.
                return ResponseFailedMessage<ValidationMessageRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Circulars Decision   Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.SearchCircularsDecision })]
        public async Task<ActionResult> ResendEMail(int id)
        {
            try
            {
                // Asks the API to send the circular's email again; only the search privilege is
                // required.
                var response = await _apiWorkFlowService.ResendEmailCircularsDecision(id);
                if (response.IsSucceded) return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
                return ResponseFailedMessage<ValidationMessageRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, " Resend EMail Circulars Decision   Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        public async Task<ActionResult> CircularsDecisionEmployees_Read([DataSourceRequest] DataSourceRequest request, int? circularsDecisionCode, List<byte?> locationCodeList, List<string> divisionCodeList, List<string> departmentCodeList, List<string> sectionCodeList, List<string> positionCodeList, List<byte?> levelCodeList)
        {
            // With no decision code and no filter list at all, an empty grid result is returned
            // without calling the API.
            if (circularsDecisionCode==null && locationCodeList == null && divisionCodeList == null && departmentCodeList == null && sectionCodeList == null && positionCodeList == null && levelCodeList == null)
                return Json(new List<CircularsDecisionEmployeeModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // LocationCode always comes from the signed-in user, never from the request.
            var search = new CircularsDecisionEmployeeSearch
            {
                CircularsDecisionCode = circularsDecisionCode,
                LocationCodeList = locationCodeList,
                DivisionCodeList = divisionCodeList,
                DepartmentCodeList = departmentCodeList,
                SectionCodeList = sectionCodeList,
                PositionCodeList = positionCodeList,
                LevelCodeList = levelCodeList,
                LocationCode = CurrentUser.LocationCode
            };

            var result = await _apiWorkFlowService.GetCircularsDecisionEmployeesSearch(search);
            return Json(result.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens one circular as a partial for Ajax calls or as a full page otherwise; unlike the
        /// employee-side action, it does not mark anything as read.
        /// </summary>
        public async Task<ActionResult> CircularsDecisionDetails(int id) 
        {
            var response = await _apiWorkFlowService.GetCircularsDecision(id);
            var model = response.Response;
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// Same prefix check as in BackgroundEventController: full paths, exactly one trailing
        /// separator, case ignored.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

    }
    
}
