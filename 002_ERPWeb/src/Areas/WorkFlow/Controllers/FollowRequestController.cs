/*
 * Serves the follow-request screens of the workflow area. It handles the main grid, add, edit,
 * delete and close, the request-type lookups, and the visa, air ticket and salary advance records
 * attached to a request. Data work is delegated to the injected workflow API service; the
 * controller only shapes the input (user code, paging, file bytes) and turns the API's IsSucceded
 * flag into a JSON status with a resource message. Write actions share one pattern: call the API,
 * map success or failure to a message, and on an exception log it and fall through to a
 * general-error response. Attachment actions read a file staged in a temp folder, send its bytes
 * inside the model, and delete that file only after the API accepts the record.
 */
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FollowRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// Workflow API client supplied through the constructor; every API-backed action in this
        /// controller goes through it.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;

        public FollowRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_Main })]
        public ActionResult Index()
        {
        

            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_Main })]
        public async Task<ActionResult> FollowRequest_Read([DataSourceRequest] DataSourceRequest request, FollowRequestSearch searchModel)
        {
            // The search is always scoped to the signed-in user, so any SrchUserId sent by the
            // client is overwritten before the API call.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // Kendo grid paging and sorting are translated into the API's paging shape, and
            // ConvertPagingResultToDataSourceResult reverses the mapping on the way out.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchFollowRequest(searchModel);
            // A null Response becomes an empty paging result, so the grid gets zero rows rather
            // than a null to convert.
            var resultData = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<FollowRequestOutPutGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(resultData), JsonRequestBehavior.AllowGet);
        }
        //GetRequestTypeGridView
        [HttpPost]
        public ActionResult GetRequestTypeGridView(int? srchRequestTypeCode)
        {
            string PartialViewName = null;
            // Only the resignation type has its own partial. Any other value, including null, gets
            // the combined vacation partial.
            switch (srchRequestTypeCode)
            {
                case (int)RequestType.ResignationRequest:
                    PartialViewName = "_ResignationRequest";
                    break;
                default:
                    PartialViewName = "_CombinedVacationRequest";
                    break;
            }
            return PartialView(PartialViewName);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_Add_Edit })]
        public async Task<ActionResult> Save(int? id)
        {
            FollowRequestModel followRequest;
            // With an id, the existing request is loaded for editing; without one, a blank model
            // is shown for adding. If the API returns no Response, the view receives a null model.
            if (id != null)
            {
                var response = await _apiWFService.GetFollowRequest(id.Value);
                followRequest = response.Response;
            }
            else
            {
                followRequest = new FollowRequestModel();
            }

            // Ajax calls get only the partial view, while direct navigation gets the full page
            // with the same model.
            if (Request.IsAjaxRequest())
                return PartialView(followRequest);
            else
                return View(followRequest);
        }
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_Add_Edit })]
        public async Task<ActionResult> Save(FollowRequestModel FollowRequest)
        {
            // Invalid input returns a failed status with the model errors, and the API is never
            // called.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }

            try
            {
                bool status;
                string message;
                // A present FollowRequestCode marks an update of that record; a null code means a
                // new request.
                if (FollowRequest.FollowRequestCode != null)
                {
                    //update
                    var response = await _apiWFService.EditFollowRequest(FollowRequest, (int)FollowRequest.FollowRequestCode);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    //Add
                    var response = await _apiWFService.AddFollowRequest(FollowRequest);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                // Whatever the API's message was, it is replaced here by the fixed success or
                // failure text.
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { status = status, message = message });
            }
            catch (Exception ex)
            {
                // The exception is logged, and control then falls to the general-error response
                // after the catch.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Follow Request Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_Delete })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Delete uses the same status-to-message mapping as Save, with delete texts
                // instead.
                var response = await _apiWFService.RemoveFollowRequest(id);
                var status = response.IsSucceded;
                string message;
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
                return Json(new { status = status, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Follow Request  Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The list is output-cached for 60 seconds, so changes to request types can take up to a
        /// minute to appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetRequestTypes()
        {

            var response = await _apiWFService.GetRequestTypeList();
            // Only the follow-vacation and resignation types are offered. GetRequestTypeGridView
            // gives resignation its own partial and sends follow-vacation to the default one.
            var result = response.Response.Where(x => x.RequestTypeId == (int)RequestType.FollowVacation || x.RequestTypeId == (int)RequestType.ResignationRequest).ToList();


            return Json(result, JsonRequestBehavior.AllowGet);
        }


        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeVisa })]
        public ActionResult AddEmployeeVisa(int id, int employeeCode, string visaAttachment, int? serial)
        {
            // The model is built only from query values, without an API call, so the visa form
            // opens filled with the request, employee, and any existing attachment and serial.
            var followRequest = new FollowRequestModel
            {
                FollowRequestCode = id,
                EmployeeCode = employeeCode,
                VisaAttachment = visaAttachment,
                VisaSerial = serial
            };

            if (Request.IsAjaxRequest())
                return PartialView(followRequest);
            else
                return View(followRequest);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeVisa })]
        public async Task<ActionResult> AddEmployeeVisa(FollowRequestVisaModel model)
        {
            try
            {
                // Holds the temp files to delete after a successful save; it stays empty when no
                // attachment name was posted.
                var stagedFiles = new List<string>();
                // Save Upload Attachement attach
                if (!string.IsNullOrEmpty(model.VisaAttachment))
                {
                    // The attachment name is resolved inside the temp folder built from the
                    // branch's TempArchiveFolder and CurrentUserFolderName. A name that escapes
                    // it, such as ..\x.pdf, throws and ends in the general-error response.
                    string sourceFile = ResolveTempAttachmentPath(Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), model.VisaAttachment);
                    var file = new FileInfo(sourceFile);
                    // The file bytes travel to the API inside the model. The temp file is kept
                    // until the API accepts the record, so a retry after a failed call finds it.
                    model.FileContent = System.IO.File.ReadAllBytes(sourceFile);
                    stagedFiles.Add(sourceFile);
                }



                var response = await _apiWFService.AddFollowRequestVisa(model);
                var status = response.IsSucceded;
                var message = response.Message;
                if (status)
                {
                    stagedFiles.ForEach(System.IO.File.Delete);
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    // As in Save, the API's message is dropped on failure in favor of the fixed
                    // failure text.
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { status = status, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Follow Request Visa Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeTicket })]
        public async Task<ActionResult> AddEmployeeAirTicket(FollowRequestAirTicketModel model)
        {
            try
            {
                // Same staging as the visa action: the list is filled only when an attachment name
                // was posted.
                var stagedFiles = new List<string>();
                // Save Upload Attachement attach
                if (!string.IsNullOrEmpty(model.AirTicketAttachment))
                {
                    // The same containment check as for visas applies to the air ticket attachment
                    // name.
                    string sourceFile = ResolveTempAttachmentPath(Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), model.AirTicketAttachment);
                    var file = new FileInfo(sourceFile);
                    // The bytes are read into the model and the temp copy is removed once the
                    // API call succeeds.
                    model.FileContent = System.IO.File.ReadAllBytes(sourceFile);
                    stagedFiles.Add(sourceFile);
                }


                var response = await _apiWFService.AddFollowRequestAirTicket(model);
                var status = response.IsSucceded;
                var message = response.Message;
                if (status)
                {
                    stagedFiles.ForEach(System.IO.File.Delete);
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    // The staged file is not deleted on this branch, so it is still available for
                    // another attempt.
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { status = status, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Follow Request AirTicket Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeSalaryAdvance })]
        public async Task<ActionResult> AddEmployeeSalaryAdvance(FollowRequestSalaryAdvanceModel model)
        {
            try
            {
                // Same staging pattern as the visa and air ticket actions.
                var stagedFiles = new List<string>();
                // Save Upload Attachement attach
                if (!string.IsNullOrEmpty(model.SalaryAdvanceAttachment))
                {
                    // The same containment check applies to the salary advance attachment name
                    // before any bytes are read.
                    string sourceFile = ResolveTempAttachmentPath(Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), model.SalaryAdvanceAttachment);
                    var file = new FileInfo(sourceFile);
                    model.FileContent = System.IO.File.ReadAllBytes(sourceFile);
                    stagedFiles.Add(sourceFile);
                }


                var response = await _apiWFService.AddFollowRequestSalaryAdvance(model);
                var status = response.IsSucceded;
                var message = response.Message;


                if (status)
                {
                    stagedFiles.ForEach(System.IO.File.Delete);
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    // Unlike the other save actions, a failed call keeps the API's own message.
                    // The generic failure text is used only when that message is null or empty.
                    status = false;
                    if (string.IsNullOrEmpty(message))
                        message = ValidationMessageRes.SaveFailed;
                }


                return Json(new { status = status, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Follow Request SalaryAdvance Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeTicket })]
        public ActionResult AddEmployeeAirTicket(int id, int employeeCode, string airTicketAttachment, int? serial)
        {
            // Opens the air ticket form filled from query values, without calling the API; the
            // serial is null when none exists yet.
            var followRequest = new FollowRequestModel
            {
                FollowRequestCode = id,
                EmployeeCode = employeeCode,
                AirTicketAttachment = airTicketAttachment,
                AirTicketSerial = serial
            };

            if (Request.IsAjaxRequest())
                return PartialView(followRequest);
            else
                return View(followRequest);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeSalaryAdvance })]
        public ActionResult AddEmployeeSalaryAdvance(int id, int employeeCode, string salaryAdvanceAttachment, int? departmentApproval)
        {
            // The salary advance form carries DepartmentApproval instead of a serial, again
            // without calling the API.
            var followRequest = new FollowRequestModel
            {
                FollowRequestCode = id,
                EmployeeCode = employeeCode,
                SalaryAdvanceAttachment = salaryAdvanceAttachment,
                DepartmentApproval = departmentApproval

            };

            if (Request.IsAjaxRequest())
                return PartialView(followRequest);
            else
                return View(followRequest);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeVisa })]
        public async Task<ActionResult> EmployeeVisa_Read([DataSourceRequest] DataSourceRequest request, EmployeeFollowRequestSearch searchModel)
        {



            // Unlike FollowRequest_Read, the search model goes to the API as posted. Paging,
            // sorting and filtering are then applied in memory by ToDataSourceResult over the
            // whole returned list.
            var response = await _apiWFService.GetSearchEmployeeVisa(searchModel);
            var result = response.Response;

            // A null Response is replaced by an empty list of the grid's row type, so the grid
            // still receives a valid result.
            if (result == null)
                return Json(new List<FollowRequestVisaOutPutGridModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeTicket })]
        public async Task<ActionResult> EmployeeAirTicket_Read([DataSourceRequest] DataSourceRequest request, EmployeeFollowRequestSearch searchModel)
        {

            // Same flow as EmployeeVisa_Read, for the air ticket rows.
            var response = await _apiWFService.GetSearchEmployeeAirTicket(searchModel);
            var result = response.Response;

            if (result == null)
                return Json(new List<FollowRequestAirTicketOutPutGridModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_AddEmployeeSalaryAdvance })]
        public async Task<ActionResult> EmployeeSalaryAdvance_Read([DataSourceRequest] DataSourceRequest request, EmployeeFollowRequestSearch searchModel)
        {

            // Same flow as EmployeeVisa_Read, for the salary advance rows.
            var response = await _apiWFService.GetSearchEmployeeSalaryAdvance(searchModel);
            var result = response.Response;

            if (result == null)
                return Json(new List<FollowRequestSalaryAdvanceOutPutGridModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityResourcePrivilegesKeys.FollowRequests_CloseFollowRequest })]
        public async Task<ActionResult> CloseFollowRequest(int followRequestCode, bool isClosed)
        {
            try
            {
                // isClosed is passed through as given, so this single action can both close and
                // reopen a request.
                CloseFollowRequestModel model = new CloseFollowRequestModel();
                model.IsClosed = isClosed;
                model.FollowRequestCode = followRequestCode;
                var response = await _apiWFService.CloseFollowRequest(model);
                var status = response.IsSucceded;
                string message;
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { status = status, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Close Follow Request  Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[]
         { (int)SecurityResourcePrivilegesKeys.FollowRequests_Main}
          )]
        public async Task<ActionResult> SalaryAdvanceRequestSignaturesStatus(int id)
        {

            // Loads the signature status for one salary advance request into the shared partial. A
            // null Response reaches the view as a null model.
            var response = await _apiWFService.GetSalaryAdvanceRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// Joins the folder and the file name, normalizes the result with GetFullPath, and accepts
        /// it only if it lies under the folder. For example, base C:\Temp with name ..\a.pdf
        /// resolves to C:\a.pdf, fails the check, and throws. A rooted fileName replaces the base
        /// in Path.Combine and is rejected the same way unless it points inside the folder.
        /// </summary>
        private static string ResolveTempAttachmentPath(string baseFolder, string fileName)
        {
            string basePath = Path.GetFullPath(baseFolder);
            // A trailing separator is added only when missing, so C:\Temp and C:\Temp\ give the
            // same prefix. Without it, a sibling such as C:\Temp2\x would pass a plain StartsWith
            // check against C:\Temp.
            string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // The comparison ignores case, so a path that differs from the folder only in letter
            // case still counts as inside it.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Attachment path is outside the temp folder.");
            return fullPath;
        }



    }
}
