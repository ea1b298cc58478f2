/*
 * Handles a user's "change employee data" workflow requests, passing everything through the
 * injected workflow API service. The grid read, the forms, save, delete, cancel and lookup actions
 * all call that service for the current user, who is fixed to this request type. The constructor
 * stamps the service's integration header with the request type before any action runs. Save can
 * read a staged attachment, send it as Base64, and delete it once the API accepts the request.
 * After a successful add, delete or cancel, StartWorkFlowHub is called for the request type.
 */
#region Using Directives

using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web.Mvc;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using Models.Archive;
using Models.SSTWebClients;

#endregion
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ChangeEmployeeDataRequestController : WorkFlowBaseController
    {
        const Models.Base.RequestType RequestTypeEnum = Models.Base.RequestType.ChangeEmployeeDataRequest;
        /// <summary>
        /// The enum value as an int; it is used for the API header, search filters, track lookup
        /// and the saved request type.
        /// </summary>
        const int RequestTypeInt = (int)RequestTypeEnum;
        private IApiWorkFlowService _apiWFService;
        public ChangeEmployeeDataRequestController(IApiWorkFlowService _appWfService)
        {
            _apiWFService = _appWfService;
            // Sets the header on the service's shared integration manager on every construction,
            // so all later API calls from this controller carry this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ChangeEmployeeDataRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Overwrites any user and type sent by the client, so the grid only lists this user's
            // requests of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchChangeEmployeeDataRequest(searchModel);
            var result = response.Response;
            // A missing response becomes an empty paging result, so the grid gets an empty data
            // set rather than a null.
            if (result == null)
            {
                result = new PagingResult<ChangeEmployeeDataRequestOutPutGridModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time and its Hijri form stamp the model as it is edited or
            // created.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            var employeeDataTypeResponse = await _apiWFService.GetEmployeeDataType();
            ViewBag.EmployeeDataType = employeeDataTypeResponse.Response;

            ApiMasterRequestsModel model;

            // With an id, the stored request is loaded and prepared for editing; without one, a
            // new request is built for the current user.
            if (id.HasValue)
            {
                var response = await _apiWFService.GetChangeEmployeeDataRequest(id ?? 0);
                model = response.Response;

                model.SetFactoryBeforeEdit(
                    CurrentUser.UserCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(
                    CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime));

                // A user with no employee code gets the new model without a track lookup.
                if (!CurrentUser.EmployeeCode.HasValue)
                    return PartialView(model);

                var employeeTrackResponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode ?? -1, RequestTypeInt, false);
                var employeeTrack = employeeTrackResponse.Response;


                if (employeeTrack != null)
                {
                    model.TrackName = employeeTrack.TrackName;
                    // A track with no TrackId is stored as 0.
                    model.TrackCode = employeeTrack.TrackId ?? 0;
                }
            }

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // An existing request cannot be edited if it has any approval, has a non-zero
            // MainType, or was created by another user. The check runs before model validation.
            if (model.MasterRequestCode.HasValue &&
                   ((model.HaveAnyApproval || model.MainType != 0) ||
                    model.CreatedBy != CurrentUser.UserCode))
                return Json(new Tuple<bool, string>(false, WFCommonRes.MsgCantEditRequestHaveAction), JsonRequestBehavior.AllowGet);
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()), JsonRequestBehavior.AllowGet);
            }
            // Records whether the user may run the workflow at any time; the API receives this
            // with the request.
            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)WorkFlowOperations.ChangeRequestWFAnyTime);
            var message = string.Empty;
            var toMailingList = new List<EmployeeModel>();
            var userIdz = new List<int>();

            bool isAdd = !model.MasterRequestCode.HasValue;


            model.RequestTypeCode = RequestTypeInt;
            var stagedFiles = new List<string>();
                        // The attachment is only read when its resolved path lies inside the
                        // attachment folder and the file exists; otherwise the request is saved
                        // without Filebase64.
                        if (!string.IsNullOrEmpty(model.FileName))
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                string sourceFile = GetWorkFlowSourceFileAttachment(model.FileName);

                if (IsInAttachmentFolder(model.FileName, sourceFile) && System.IO.File.Exists(sourceFile))
                {
                    var bytes = _localStorageManagement.ReadFile(sourceFile);
                    model.Filebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                    stagedFiles.Add(sourceFile);
                }

            }


            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode.HasValue)
            {
                 response = await _apiWFService.EditChangeEmployeeDataRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddChangeEmployeeDataRequest(model);
            }

            if (!response.IsSucceded)
                return Json(new Tuple<bool, string>(false, response.Message), JsonRequestBehavior.AllowGet);
            // Staged files are deleted only after the API accepts the save. On failure they stay
            // on disk, so the user can submit again.
            stagedFiles.ForEach(System.IO.File.Delete);

            // Only a new request starts the workflow hub; an edit returns the same success message
            // without it.
            if (response.IsSucceded & isAdd) StartWorkFlowHub(RequestTypeEnum);
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
            
            return Json(new Tuple<bool, string>(response.IsSucceded, message), JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            try
            {
                var response = await _apiWFService.RemoveChangeEmployeeDataRequest(id);
                
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete  Change Employee Data Request Error");
            }

           // The hub is called only when the API reports success; API failures and exceptions
           // return resource messages without it.
           if (status)  StartWorkFlowHub(RequestTypeEnum);
            return Json(new Tuple<bool, string>(status, message), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                var ChangeEmployeeDataRequest = new ApiMasterRequestsModel();
                ChangeEmployeeDataRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));


                // The cancel model carries only the id, user and client times set by
                // CreateFactoryForCancelRequest.
                var response = await _apiWFService.CancelRequest(ChangeEmployeeDataRequest);

                // If the API reports failure without throwing, status stays false and the message
                // is an empty string.
                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Change Employee Data Request Error");
            }
            if (status) StartWorkFlowHub(RequestTypeEnum);
            return Json(new Tuple<bool, string>(status, message), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            // The employee data types are loaded into ViewBag for the details view, as in the GET
            // Save.
            var response = await _apiWFService.GetEmployeeDataType();
            ViewBag.EmployeeDataType = response.Response;

            var requestResponse = await _apiWFService.GetChangeEmployeeDataRequest(id);
            var model = requestResponse.Response;


            return PartialView(model);
        }

        
        /// <summary>
        /// Resolves the directory that GetWorkFlowSourceFileAttachment gives for the bare file
        /// name, then checks that the full path of sourceFile starts with that directory plus a
        /// separator, ignoring case. If the supplied name carries directory parts that resolve
        /// elsewhere, the prefix does not match and the method returns false. The added separator
        /// stops a sibling folder that shares the name as a prefix from matching.
        /// </summary>
        private bool IsInAttachmentFolder(string fileName, string sourceFile)
        {
            var baseDir = Path.GetDirectoryName(Path.GetFullPath(GetWorkFlowSourceFileAttachment(Path.GetFileName(fileName))));
            if (string.IsNullOrEmpty(baseDir))
                return false;
            var basePrefix = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(sourceFile).StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase);
        }

        public async Task<JsonResult> GetEmployeeInfo(int employeeCode)
        {
            var response = await _apiWFService.GetEmployeeOldData( employeeCode);
            var employee = response.Response;
            // A missing birth date falls back to DateTime.MinValue and is sent as "01/01/0001".
            // The "/" in the format is the current culture's date separator.
            employee.BirthDateStr = employee.BirthDate.GetValueOrDefault().ToString("dd/MM/yyyy");
            return Json(employee, JsonRequestBehavior.AllowGet);
        }
    }
}
