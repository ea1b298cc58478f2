/*
 * Handles the reimbursement request screens of the workflow area: the grid read, details,
 * signatures, a create/edit form, save with file attachments, delete and cancel. Calls go through
 * IApiWorkFlowService, whose integration manager receives reimbursement header data in the
 * constructor. The POST Save reads attachments from the workflow staging location and embeds them
 * in the model as base64. It then sends the model to the add or edit endpoint and deletes the
 * staged files only after the save succeeds. Successful adds, deletes and cancels call
 * StartWorkFlowHub for notifications.
 */
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web.Mvc;
using static BLL.Base.LogInterface;
using Models.WorkFlow.ApiDto;
using System.Linq;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ReimbursementRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.ReimbursementRequest;
        /// <summary>
        /// Integer request type, used for the header data, the search filter, the track lookup and
        /// the saved model.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.ReimbursementRequest;

        private readonly IApiWorkFlowService _apiWFService;

        public ReimbursementRequestController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWFService = apiWorkFlowService;
            // Set once at construction, so every later service call from this controller carries
            // this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ReimbursementRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and type filters are set on the server, overwriting any posted values.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchReimbursementRequest(searchModel);
            // The payload is converted as returned, with no empty default substituted.
            var result = response.Response;

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        // GET: Reimbursement Requests Details
        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetReimbursementRequestDetails(id);
            var model = response.Response;
            return PartialView(model);

        }
        public async Task<ActionResult> ReimbursementRequestSignatures(int id)
        {
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> signatures = response.Response;
            return PartialView(signatures);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;

            if (id.HasValue)
            {
                // Edit path: the request details are loaded and the modification fields stamped. A
                // missing employee code becomes 0.
                var response = await _apiWFService.GetReimbursementRequestDetails(id.GetValueOrDefault());
                model = response.Response;

                model.EmployeeCode = model.EmployeeCode.HasValue ? model.EmployeeCode : 0;
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = Helper.DateUtilities.ConvertDateToHijri(clientDateTime);
                // The track name is chosen by UI language: Arabic uses TrackName, any other
                // language uses TrackNameEn.
                model.TrackName = (CurrentLanguage == Languages.Arabic ? model.TrackCodeNavigation.TrackName : model.TrackCodeNavigation.TrackNameEn);

                // the user can edit the draft request if the request has no action
                if (!(!model.HaveAnyApproval && model.MainType == (byte)MainRequestType.OriginalRequest &&
                    model.CreatedBy == CurrentUser.UserCode))
                {
                    // In every other case (already approved, not an original request, or created
                    // by someone else) the form gets CantEdit set.
                    model.CantEdit = true;
                }
            }
            else
            {
                // A new request starts as an original request with DepartmentApproval 0, with its
                // created and request dates set to now in both calendars.
                model = new ApiMasterRequestsModel
                {
                    MainType = (byte)MainRequestType.OriginalRequest,
                    DepartmentApproval = 0,
                    CreatedBy = CurrentUser.UserCode,
                    CreatedDate = clientDateTime,
                    CreatedDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    RequestDate = clientDateTime,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                };

                // Becomes 0 when the user has no employee code. In that case the form is returned
                // without a track.
                model.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

                if (!CurrentUser.EmployeeCode.HasValue) return PartialView(model);

                // Unlike the edit path, the track comes from the API here, and its name and id
                // prefill the form.
                var employeeTrackResponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                var employeetrack = employeeTrackResponse.Response;


                model.TrackName = employeetrack.TrackName;
                model.TrackCode = employeetrack.TrackId.GetValueOrDefault();
            }

            return PartialView(model);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // Both add and edit require authorization code 15199, the same code Cancel checks.
            if (!(CheckAuthorization(15199))) return View(UnAuthorized);

            string message = string.Empty;
            List<int> userIdz = new();
            bool isAdd = !model.MasterRequestCode.HasValue;
            var success = false;
            model.RequestTypeCode = RequestTypeInt;

            // attach master request code
            if (model.ReimbursementRequest.Documents != null)
                model.ReimbursementRequest.Documents
                    .ForEach(p => p.MasterRequestCode = model.MasterRequestCode);

            // Holds the staged paths whose contents were embedded, so they can be deleted once the
            // save succeeds.
            var stagedFiles = new List<string>();
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    var attachmentName = Path.GetFileName(p.FileName);
                    // Only bare file names are accepted. If Path.GetFileName changes the posted
                    // name (for example "a/b.pdf" gives "b.pdf"), the name held a path and that
                    // entry is skipped.
                    if (string.IsNullOrEmpty(attachmentName) || attachmentName != p.FileName) return;

                    var sourceFile = GetWorkFlowSourceFileAttachment(attachmentName);

                    // move attachments into the request as base64 content
                    if (System.IO.File.Exists(sourceFile))
                    {
                        var contentFile = _localStorageManagement.ReadFile(sourceFile);
                        p.Filebase64 = Convert.ToBase64String(contentFile, 0, contentFile.Length);
                        stagedFiles.Add(sourceFile);
                    }
                });
            }

            // A request with no MasterRequestCode is added; otherwise the edit endpoint receives
            // the model and its code.
            if (!model.MasterRequestCode.HasValue)
            {
                var saveResponse = await _apiWFService.AddReimbursementRequest(model);
                success = saveResponse.IsSucceded;
                message = saveResponse.Message;
            }
            else
            {
                var saveResponse = await _apiWFService.EditReimbursementRequest(model, model.MasterRequestCode.GetValueOrDefault());
                success = saveResponse.IsSucceded;
                message = saveResponse.Message;
            }

            // On a successful add, the API message is replaced by the mailing success message and
            // the hub is notified. Edits keep the API's message.
            if (success && isAdd)
            {
                message = ValidationMessageRes.SaveSuccessWithSendingEmail;

                //trigger hub to send new notification message
                StartWorkFlowHub((RequestType)RequestTypeInt);
            }

            // On failure the staged files stay in place, and an empty message falls back to
            // SaveFailed.
            if (!success) return Json(new { IsSuccessful = success, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            // Staged files are removed only after a successful save, because their content now
            // travels inside the saved request.
            stagedFiles.ForEach(System.IO.File.Delete);

            // An empty message, as from an edit whose API returned none, falls back to
            // SaveSuccessWithSendingEmail.
            return Json(new { IsSuccessful = success, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccessWithSendingEmail : message });
        }



        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // Deleting requires authorization code 15198.
            if (!(CheckAuthorization(15198))) return View(UnAuthorized);

            bool status; string message;
            try
            {
                var response = await _apiWFService.RemoveReimbursementRequest(id);
                var success = response.IsSucceded;

                // The API message is read here but always replaced below, by DeleteSuccess or
                // DeleteFailed.
                message = response.Message;
                if (success)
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
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Reimbursement Request Error");
            }

            // Only a successful delete notifies the hub.
            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }



        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            if (!(CheckAuthorization(15199))) return View(UnAuthorized);
            string message = string.Empty;

            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status;
            try
            {
                //get old request
                var getrequestByIdresponse = await _apiWFService.GetReimbursementRequest(id);
                ApiMasterRequestsModel model = getrequestByIdresponse.Response;
                // Only the creator may cancel. A missing request or a request created by someone
                // else returns the UnAuthorized view.
                if (model == null || model.CreatedBy != CurrentUser.UserCode) return View(UnAuthorized);

                ApiMasterRequestsModel ReimbursementRequest = new();

                // The cancel payload is a new model that the cancel factory fills with the id and
                // the cancelling user and time.
                ReimbursementRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                var response = await _apiWFService.CancelRequest(ReimbursementRequest);

                status = response.IsSucceded;

            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                WriteLog(ex.ToString(), LogCategory.Error, "Cancel Reimbursement Request Error");
            }

            // Without an exception the message is still empty here, so a failed cancel reports
            // SaveFailed and a successful one reports SaveSuccessWithSendingEmail.
            if (!status) return Json(new { status, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });

            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { status, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccessWithSendingEmail : message });
        }
    }
}
