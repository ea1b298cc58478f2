/*
 * Serves the medical insurance registration workflow screens. It feeds the Kendo grid with the
 * current user's requests, prepares the add or edit form, and validates and saves requests. Saving
 * attaches staged files as base64 and removes those files only after the service accepts the
 * request. It also deletes and cancels requests and returns signature, detail and status data.
 * Every request read and write goes through the injected IApiWorkFlowService, while employee
 * tracks and relative types come from repositories built on ConnectionString. After a successful
 * add, delete or cancel, StartWorkFlowHub is called with this controller's request type.
 */
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using Models.WorkFlow.Resources;
using Models.Base.Resources;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Inherits CurrentUser, CurrentLanguage, ConnectionString, paging conversions, file paths and
    /// hub notification from WorkFlowBaseController.
    /// </summary>
    public class MedicalInsuranceRegisterRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.MedicalInsuranceRegisterRequest;
        /// <summary>
        /// Used as the request type code for grid searches, employee track lookup and saved
        /// requests, and cast back to RequestType whenever the hub is notified.
        /// </summary>
        private const int RequestTypeInt = 45;
        /// <summary>
        /// Single gateway for every workflow API call made by this controller; supplied through the
        /// constructor.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;
        public MedicalInsuranceRegisterRequestController(IApiWorkFlowService apiWFService)

        {
            _apiWFService = apiWFService;
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MedicalInsuranceRegisterRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These values overwrite whatever the client sent, so the search always uses the
            // current user's code, this request type and the grid's own paging.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchMedicalInsuranceRequest(searchModel);
            var result = response.Response;
            // A null API payload becomes an empty paging result, so the grid receives an empty
            // data set instead of a null.
            if (result == null)
                result = new SSTArchitectureBase.Paging.PagingResult<MedicalInsuranceRequestOutPutGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Computed once so the Gregorian and Hijri dates passed to the factories describe the
            // same moment.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;
            // With an id the form edits an existing request. Without one it builds a new request
            // owned by the current user.
            if (id != null)
            {
                var response = await _apiWFService.GetMedicalInsuranceRequest(id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                model.MedicalInsuranceRequest = new MedicalInsuranceRegisterRequestModel();
                // Starts the family member list empty so the view can add rows to it.
                model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers = new List<MedicalInsuranceRequestFamilyMemberModel>();
                // A user with no employee code returns early, so the form has no track and
                // ViewBag.RelativeTypes is never set.
                if (CurrentUser.EmployeeCode == null)
                    return PartialView(model);
                // Looks up the employee's track for this request type. If none exists, TrackName
                // and TrackCode keep their factory defaults.
                var employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);
                if (employeeTrack != null)
                {
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                }
            }
            // Both the edit and add paths reach here, so the view gets the relative type list
            // either way.
            RelativeTypeRepository repository = new RelativeTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RelativeTypes = repository.GetAll();
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // An existing request is locked if it already has an approval, has a non-zero MainType
            // or was created by another user. For example, a request created by a different user
            // code is rejected even when it has no approvals yet.
            if (model.MasterRequestCode != null && (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != CurrentUser.UserCode))
                return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            // Family members are checked in a fixed order: Name, then Arabic_Name, then IdNumber.
            // Only the first failing rule's message is returned.
            if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers != null)
            {
                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Any(p => p.Name == null))
                {
                    return Json(new { status = false, message = WFCommonRes.NameRequired });
                }

                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Any(p => p.Arabic_Name == null))
                {
                    return Json(new { status = false, message = WFCommonRes.Arabic_NameRequired });
                }
                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Any(p => p.IdNumber == null))
                {
                    return Json(new { status = false, message = MedicalInsuranceRegisterRequestRes.IdNumberRequired });
                }
            }

            // Model validation runs after the family member checks, so those specific messages
            // take priority over the generic model error.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            // For status codes 2 and 3 only, IdNumbers must be unique. For example, members with
            // IdNumbers A, A and B give 2 distinct values against a count of 3, so the save is
            // refused.
            if (model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode == 3 || model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode == 2)
                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers != null && model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Select(p => p.IdNumber).Distinct().Count() != model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Count())
                {
                    return Json(new { status = false, message = MedicalInsuranceRegisterRequestRes.MsgCantAddMoreThanFamilyMembersBysameIdNumber });
                }

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            // Recorded before the API response overwrites MasterRequestCode. This decides whether
            // the hub is notified at the end.
            bool isAdd = model.MasterRequestCode == null;

            model.RequestTypeCode = RequestTypeInt;
            // Holds the paths of files read into the request. They are deleted only once the add
            // or edit succeeds.
            var stagedFiles = new List<string>();

            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Entries with empty names or names that include a directory part are skipped,
                    // so only bare file names are resolved through
                    // GetWorkFlowSourceFileAttachment.
                    if (string.IsNullOrEmpty(p.FileName) || System.IO.Path.GetFileName(p.FileName) != p.FileName)
                        return;
                    var filePath = GetWorkFlowSourceFileAttachment(p.FileName);
                    // A missing file is skipped without error, and that entry's Filebase64 keeps
                    // whatever value it arrived with.
                    if (System.IO.File.Exists(filePath))
                    {
                        byte[] byteImage = _localStorageManagement.ReadFile(filePath);
                        p.Filebase64 = Convert.ToBase64String(byteImage, 0, byteImage.Length);
                        stagedFiles.Add(filePath);
                    }
                });
            }
            if (model.MasterRequestCode != null)
            {
                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode == 3 || model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode == 2)
                {
                    // When editing with status 2 or 3, every family member is stamped with the
                    // request's MasterRequestCode before sending.
                    model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers?.ForEach(p => p.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault());
                }
                var response = await _apiWFService.EditMedicalInsuranceRequest(model, model.MasterRequestCode);

                // A failed edit returns here, before any staged files are deleted, so the files
                // stay on disk.
                if (!response.IsSucceded)
                    return Json(new { status = false, message = response.Message });
                toMailingList = response.Response.lstMailAddresses;
                // The code returned by the service replaces the model's code.
                model.MasterRequestCode = response.Response.MasterRequestCode;
            }
            else
            {
                var response = await _apiWFService.AddMedicalInsuranceRequest(model);


                if (!response.IsSucceded)
                    return Json(new { status = false, message = response.Message });
                toMailingList = response.Response.lstMailAddresses;
                model.MasterRequestCode = response.Response.MasterRequestCode;
            }
            // Runs only after the add or edit succeeded, removing the local copies that were
            // already sent as base64.
            stagedFiles.ForEach(System.IO.File.Delete);

            // Only new requests notify the hub; edits do not.
            if (isAdd)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status = true, message = ValidationMessageRes.SaveSuccess });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            // Exceptions from the service are logged and turned into the general error message, so
            // the client always gets a status and message pair.
            try
            {
                var response = await _apiWFService.RemoveMedicalInsuranceRequest(id);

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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Medical Insurance Register Request Error", false);
            }

            // The hub is notified only when the service reported a successful removal.
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status = status, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();

                var getrequestByIdresponse = await _apiWFService.GetMedicalInsuranceWithOutSigById(id);
                var model = getrequestByIdresponse.Response;

                var MedicalInsuranceRegisterRequest = new ApiMasterRequestsModel();
                // The cancel model carries just the request id, the acting user and the client
                // date in both calendars.
                MedicalInsuranceRegisterRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                var cancelResponse = await _apiWFService.CancelRequest(MedicalInsuranceRegisterRequest);
                status = cancelResponse.IsSucceded;
                // On success a fixed message is shown; on failure the service's own message is
                // passed through.
                message = status ? WFCommonRes.RequestCancelSaveSuccessWithSendingEmail : cancelResponse.Message;

            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Medical Insurance Register Request Error", false);
            }

            // As with delete, the hub is notified only after a successful cancel.
            if (status)

                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status = status, message = message });
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // Returns the request's signatures rendered through the _RequestSignaturesStatus
            // partial view.
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetMedicalInsuranceRequestDetails(id);
            var model = response.Response;
            // Details loads the same relative type list as the form so the view can show family
            // members' relationships.
            RelativeTypeRepository repository = new RelativeTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RelativeTypes = repository.GetAll();
            return PartialView(model);
        }

        /// <summary>
        /// The response is cached for 60 seconds, so repeated calls within that window reuse one
        /// result, including a failure result.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetMedicalInsuranceRequestStatus()
        {
            var response = await _apiWFService.GetMedicalInsuranceRequestStatus();

            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message });
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
