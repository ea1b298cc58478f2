/*
 * Lists, creates, edits, deletes, cancels and shows medical insurance cancel requests, sending
 * every data operation through the injected workflow API service. The constructor stamps that
 * service's integration header with this request type, so each later call carries it. Save reads
 * staged attachments from local disk into base64 before posting. After a successful post it writes
 * them into a per-request folder and removes files no longer listed, while Delete removes that
 * folder once the API delete succeeds. Successful adds, deletes and cancels then notify the
 * workflow hub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Helper;
using BLL.Base;
using BLL.WorkFlow;
using BLL.Common;
using BLL.Personal;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using Models.Common;
using Resources = Models.WorkFlow.Resources;
using Models.WorkFlow.ApiDto;
using Models.Base;
using Models.Base.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System.Net.Http;
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Controller for one request type; the constants below pin searches, saves and attachment
    /// folders to that type.
    /// </summary>
    public class MedicalInsuranceCancelRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.MedicalInsuranceCancelRequest;
        /// <summary>
        /// Integer form of the request type, used in the API header, search filters, the saved
        /// model and the three-digit folder segment.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;
        public MedicalInsuranceCancelRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs before any action, so every service call made through this controller sends
            // header data built for this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// Grid data source for the list view, answering the widget's paging and sorting request
        /// with one page of results.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MedicalInsuranceCancelRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Overrides client-supplied filters so the grid only ever shows the current user's
            // requests of this type; a missing main type becomes 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchMedicalInsuranceRequest(searchModel);
            // A null payload becomes an empty paging result, so the grid gets an empty set instead
            // of failing on conversion.
            var result = response.Response ?? new PagingResult<MedicalInsuranceRequestOutPutGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Builds the entry form: with an id it loads an existing request for editing, and without
        /// one it creates a blank request for the current user.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Client-local time and its Hijri form both come from this one value, so the two
            // stamps agree.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            if (id != null)
            {
                var response = await _apiWFService.GetMedicalInsuranceRequest(id.Value);
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime,
                    ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode,
                    clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime));
                model.MedicalInsuranceRequest = new MedicalInsuranceRegisterRequestModel();
                model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers = new List<MedicalInsuranceRequestFamilyMemberModel>();
                // Users with no employee code get the form straight away, without a track and
                // without the relative types placed in ViewBag below.
                if (CurrentUser.EmployeeCode == null)
                    return PartialView(model);
                // Prefills the employee's approval track for this request type when one exists; a
                // null track ID becomes 0.
                var employeeTrack =
                      new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(
                          CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                if (employeeTrack != null)
                {
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                }
            }
            var repository = new RelativeTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RelativeTypes = repository.GetAll();
            return PartialView(model);
        }
        /// <summary>
        /// Validates and posts a new or edited request, then syncs its attachment folder with the
        /// submitted file list.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // An existing request can be edited only by its creator, only while it has no
            // approvals, and only if it is an original request rather than a derived one.
            if (model.MasterRequestCode.HasValue &&
                (model.HaveAnyApproval || model.MainType != (byte)MainRequestType.OriginalRequest ||
                 model.CreatedBy != CurrentUser.UserCode))
                return Json(new { status = false, message = Resources.WFCommonRes.MsgCantEditRequestHaveAction });
            // Each family member must have a name, an Arabic name and an ID number; the first
            // missing field found is the one reported.
            if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers != null)
            {
                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Any(p => p.Name == null))
                {
                    return Json(new { status = false, message = Resources.WFCommonRes.NameRequired });
                }

                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Any(p => p.Arabic_Name == null))
                {
                    return Json(new { status = false, message = Resources.WFCommonRes.Arabic_NameRequired });
                }

                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Any(p => p.IdNumber == null))
                {
                    return Json(new { status = false, message = Resources.MedicalInsuranceRegisterRequestRes.IdNumberRequired });
                }
            }

            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }

            // For status codes 2 or 3, ID numbers must be unique among family members: members
            // with IDs A, B, A give 2 distinct against 3 total, so the save is rejected.
            if ((model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode == 3 ||
                model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode == 2) &&
                model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers != null)
            {
                var idNumerbers = model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Select(p => p.IdNumber).Distinct().Count();
                var familyMembersCount = model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Count();
                if (idNumerbers != familyMembersCount)
                {
                    return Json(new { status = false, message = Resources.MedicalInsuranceRegisterRequestRes.MsgCantAddMoreThanFamilyMembersBysameIdNumber });
                }
            }
            // Rejects the whole save if any attachment name carries path characters or is "." or
            // "..", before any file is read from disk.
            if (model.WfMasterRequestsFiles?.Any(p => !IsPlainFileName(p.FileName)) == true)
            {
                return Json(new { status = false, message = ValidationMessageRes.GeneralError });
            }
            var stagedFiles = new List<string>();
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                // Staged uploads are embedded as base64 in the payload; names whose source file is
                // missing are posted without content and are not staged for deletion.
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    var sourceFile = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(sourceFile))
                    {
                        byte[] attachmentFile = _localStorageManagement.ReadFile(sourceFile);
                        p.Filebase64 = Convert.ToBase64String(attachmentFile, 0, attachmentFile.Length);
                        stagedFiles.Add(sourceFile);
                    }
                });
            }

            string message = string.Empty;
            // Captured before the response overwrites MasterRequestCode, so the hub is notified
            // only for new requests.
            var isAdd = !model.MasterRequestCode.HasValue;
            model.RequestTypeCode = RequestTypeInt;
            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                if (model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode == 3 ||
                model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode == 2)
                {
                    // On edit with status 2 or 3, each family member is tied to the existing
                    // master request code before posting.
                    model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers?.ForEach(p => p.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault());
                }
                response = await _apiWFService.EditMedicalInsuranceRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddMedicalInsuranceRequest(model);

            }


            // On failure the API message is returned and the staged source files stay on disk.
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message });
            // Staged source files are deleted only after the API has accepted the request.
            stagedFiles.ForEach(System.IO.File.Delete);

            // Adopts the code from the response, which gives a new request the code it needs for
            // its attachment folder.
            model.MasterRequestCode = response.Response.MasterRequestCode;

            if (model.WfMasterRequestsFiles?.Any() == true)
            {

                foreach (ApiMasterRequestsFileModel File in model.WfMasterRequestsFiles)
                {
                    var destinationPath =
                        GetWorkFlowPathAttachment(File.FileName, model.MasterRequestCode.GetValueOrDefault(),
                            (RequestType)RequestTypeInt, out var sourceFile);
                    ERPWeb.Helper.AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, File.FileName, false);
                }
                // Folder layout is workflow folder, request type padded to three digits, then
                // request code padded to seven digits; code 42 gives "0000042".
                string destinationFolderPath = Server.MapPath($"{CommonHelper.SelectedBranch.WorkFlowFolder}/{RequestTypeInt:000}/" + model.MasterRequestCode.GetValueOrDefault().ToString("0000000"));
                var directory = new System.IO.DirectoryInfo(destinationFolderPath);
                System.IO.FileInfo[] uplodedFiles = directory.GetFiles();
                // Files already in the folder whose names are not in the submitted list are
                // deleted, so the folder matches the request's current attachments.
                foreach (var file in uplodedFiles)
                {

                    var isNewFile = model.WfMasterRequestsFiles.Where(p => p.FileName == file.Name).Any();

                    if (!isNewFile)
                    {
                        file.Delete();
                    }

                }
            }

            if (isAdd)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status = response.IsSucceded, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }


        /// <summary>
        /// Deletes a request through the API and, on success, its attachment folder, returning a
        /// status and message as JSON.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            try
            {
                WebApiResponse<bool> response = await _apiWFService.RemoveMedicalInsuranceRequest(id);

                if (response.IsSucceded)
                {
                    // The folder is removed only after the API confirms the delete, so a failed
                    // delete keeps the attachments.
                    DeleteRequestFile(id);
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
                LogInterface.WriteLog(ex.ToString(),
                    LogInterface.LogCategory.Exception, "Delete Medical Insurance Cancel Request Error");
            }

            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }
        /// <summary>
        /// Accepts only a bare file name: empty names, the "." and ".." entries, and names with
        /// characters invalid in file names, such as path separators, are refused.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
                && fileName != "." && fileName != "..";
        }

        /// <summary>
        /// Recursively removes the request's attachment folder, using the same path layout as Save;
        /// a null code is treated as 0.
        /// </summary>
        private void DeleteRequestFile(int? requestCode)
        {

            var destinationFolderPath = System.IO.Path.Combine(Server.MapPath($"{CommonHelper.SelectedBranch.WorkFlowFolder}/{RequestTypeInt:000}/"), requestCode.GetValueOrDefault().ToString("0000000"));
            if (System.IO.Directory.Exists(destinationFolderPath))
            {
                System.IO.Directory.Delete(destinationFolderPath, true);
            }

        }

        /// <summary>
        /// Files a cancellation for an existing request by posting a new cancel request that refers
        /// to the original's id.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                var getrequestByIdresponse = await _apiWFService.GetMedicalInsuranceWithOutSigById(id);
                ApiMasterRequestsModel model = getrequestByIdresponse.Response;
                // The cancellation is a separate request, set up by its factory with the original
                // id, the current user and both date stamps.
                ApiMasterRequestsModel MedicalInsuranceRegisterRequest = new ApiMasterRequestsModel();
                MedicalInsuranceRegisterRequest.CreateFactoryForCancelRequest(id,CurrentUser.UserCode, clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime));

                var cancelResponse = await _apiWFService.CancelRequest(MedicalInsuranceRegisterRequest);
                status = cancelResponse.IsSucceded;
                // On success the reply uses the cancel-specific success text; otherwise it passes
                // on the API's own message.
                message = status ? Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail : cancelResponse.Message;
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(),
                    LogInterface.LogCategory.Exception, "Cancel Medical Insurance Cancel Request Error");
            }
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }

        /// <summary>
        /// Returns the approval signatures of a request as a partial view.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetMedicalInsuranceRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;
            // Derived requests such as cancellations take their insurance data from the parent
            // request, and the parent link is then cleared.
            if (model != null && model.MainType > (byte)MainRequestType.OriginalRequest)
            {
                model.MedicalInsuranceRequest = model.ParentRequestNavigation.MedicalInsuranceRequest;
                model.ParentRequestNavigation = null;
            }
            // The details view needs the same relative type list as the form to show family member
            // relations.
            var repository = new RelativeTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RelativeTypes = repository.GetAll();
            return PartialView(model);
        }
    }
}
