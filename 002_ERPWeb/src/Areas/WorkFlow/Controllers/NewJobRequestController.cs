/*
 * Serves the workflow screens for one request type: an index view, a Kendo grid read, create and
 * edit forms, condition and signature lists, details, and post actions that save, delete or
 * cancel. Every action goes through the injected workflow API service, and the constructor sets
 * that service's integration header from the request type code before any action runs. When the
 * API returns no data, the read actions substitute an empty result so the grid still renders.
 * Save, Delete and Cancel answer with a JSON status and message pair and call StartWorkFlowHub for
 * this request type only on success.
 */
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using BLL.Base;
    using ERPWeb.Helper;
    using Kendo.Mvc.Extensions;
    using Kendo.Mvc.UI;
    using global::Models.Base;
    using global::Models.Base.Resources;
    using global::Models.Personal;
    using global::Models.WorkFlow;
    using global::Models.WorkFlow.ApiDto;
    using global::Models.WorkFlow.Resources;
    using SST.Integration.Dto;
    using SSTArchitectureBase.Paging;
    using BLLBaseLogInterface = BLL.Base.LogInterface;

    /// <summary>
    ///New Job Request controller
    /// </summary>
    public class NewJobRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.NewJobRequest;
        /// <summary>
        /// Integer request type code used for every search, for every saved request and in the API
        /// header; the POST Save overwrites whatever the client posts with this value.
        /// </summary>
        private const int RequestTypeInt = 26;

        /// <summary>
        /// Injected workflow API client used by every action; the constructor writes to its
        /// integration manager's header.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// A constructor of New Job Request controller
        /// </summary>
        public NewJobRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Writes the header to the integration manager reached through the service, so later
            // calls made through that manager carry this request type code.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        /// <summary>
        /// Index of New Job Request controller
        /// </summary>
        /// <returns>Index</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return this.View();
        }

        /// <summary>
        /// Read all New Job Request data from grid
        /// </summary>
        /// <param name="request">Search parameters</param>
        /// <param name="searchModel">object of RequestSearch</param>
        /// <returns>Partial Action Result</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> NewJob_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
            // create filter factory object in order to bring all records of the user, plus the records of the roles of the user to which he related, culture of both
            searchModel.SrchUserId = this.CurrentUser.UserCode;
            // The request type always comes from the constant, not the client's search model, and
            // the next line translates the Kendo paging and sort request into the API's
            // PagingRequest form.
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = this.ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchNewJobRequest(searchModel);
            var result = response.Response;
            // A null response becomes an empty paging result, so the grid receives zero rows
            // instead of failing.
            if (result == null)
            {
                result = new PagingResult<WfNewJobRequestOutPutGridModel>();
            }
            return this.Json(this.ConvertPagingResultToDataSourceResult<WfNewJobRequestOutPutGridModel>(result), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Save action of New Job Request info
        /// </summary>
        /// <param name="id">the id of the New Job Request</param>
        /// <returns>Partial Action Result</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Client-local time is computed once and used both directly and after Hijri
            // conversion, so the Gregorian and Hijri stamps describe the same moment.
            DateTime clientDateTime = this.GetClientDateTime(DateTime.UtcNow);
            // A non-null id opens an existing request for editing; a null id builds a blank
            // request for the current user.
            if (id != null)
            {
                WebApiResponse<ApiMasterRequestsModel> Result = await _apiWFService.NewJobRequestGetDetails(id.GetValueOrDefault());
                var model = Result.Response;
                // Stamps the loaded model with the current user, both client dates and the UI
                // language before the form is shown.
                model.SetFactoryBeforeEdit(this.CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), this.CurrentLanguage);

                // Editing is locked when any approval exists, MainType is non-zero, or another
                // user created the request. The POST Save repeats the same three checks, so this
                // flag only shapes the form and the server still refuses the edit.
                if (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != this.CurrentUser.UserCode)
                {
                    model.CantEdit = true;
                }

                return this.PartialView(model);
            }
            else
            {
                // Builds the blank model for the current user; on the next line EmployeeCode
                // becomes 0 when the user has no employee code.
                var model = ApiMasterRequestsModel.CreateFactory(this.CurrentUser.UserCode, this.CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                model.EmployeeCode = this.CurrentUser.EmployeeCode.GetValueOrDefault();
                // An empty detail object is attached so the form's nested NewJobRequestNavigations
                // fields have an object to bind to.
                model.NewJobRequestNavigations = new NewJobRequestModel();

                // get the track of the employee
                if (this.CurrentUser.EmployeeCode != null)
                {
                    // The track lookup passes RequestType.RequestParemeters rather than this
                    // screen's type; a null result leaves TrackName and TrackCode at their
                    // defaults.
                    var employeeTrackResponse = await _apiWFService.GetEmployeeTrack(this.CurrentUser.EmployeeCode.GetValueOrDefault(), (int)RequestType.RequestParemeters, false);
                    var employeeTrack = employeeTrackResponse.Response;
                    if (employeeTrack != null)
                    {
                        // An Arabic UI shows TrackName and any other language shows TrackNameEn; a
                        // null TrackId becomes 0.
                        model.TrackName = this.CurrentLanguage == Languages.Arabic ? employeeTrack.TrackName : employeeTrack.TrackNameEn;
                        model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                    }

                    // RequestTypeCode is set here only when the user has an employee code; the
                    // POST Save sets it again in every case.
                    model.RequestTypeCode = RequestTypeInt;
                }

                return this.PartialView(model);
            }
        }

        /// <summary>
        /// Read all New Job Request and conditions data
        /// </summary>
        /// <param name="request">Search parameters</param>
        /// <param name="masterRequestCode">of master request code of current New Job Request </param>
        /// <returns>List of conditions</returns>
        public async Task<ActionResult> GridCondition_Read([DataSourceRequest]DataSourceRequest request, int? masterRequestCode)
        {
            // masterRequestCode is passed through unchanged, including null; a null result becomes
            // an empty list, which ToDataSourceResult then pages, sorts and filters in memory
            // according to the grid request.
            var response = await _apiWFService.GetNewJobCondition(masterRequestCode);
            var result = response.Response;
            if (result == null)
            {
                result = new List<NewJobRequestConditionModel>();
            }
            return this.Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Save New Job Request data
        /// </summary>
        /// <param name="model">of view Model</param>
        /// <returns>True or False</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            string message = string.Empty;
            // The request type is forced before any check runs, so the request is always saved
            // under this screen's type.
            model.RequestTypeCode = RequestTypeInt;
            // Only edits, meaning a non-null MasterRequestCode, are checked, using the same lock
            // conditions as the GET Save; new requests never reach this refusal.
            if (model.MasterRequestCode != null && (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != this.CurrentUser.UserCode))
            {
                return this.Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            // Validation runs after the lock check, so a locked request reports the lock message
            // even when the form is also invalid.
            if (!this.ModelState.IsValid)
            {
                return this.Json(new { status = false, message = this.GetModelError() });
            }

            // Collects the local attachment paths that are deleted once the API accepts the
            // request.
            var stagedFiles = new List<string>();
            if (!string.IsNullOrEmpty(model.FileName))
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                // model.FileName is resolved to a path in the workflow attachment folder; if no
                // file exists there, the request is saved without Filebase64.
                var sourceFile = this.GetWorkFlowSourceFileAttachment(model.FileName);

                if (System.IO.File.Exists(sourceFile))
                {
                    var bytes = _localStorageManagement.ReadFile(sourceFile);
                    // The whole file is encoded inline; for example, a 3-byte file becomes a
                    // 4-character base64 string.
                    model.Filebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                    stagedFiles.Add(sourceFile);
                }
            }

            WebApiResponse<MasterRequestPostResponseModel> response;

            // A present MasterRequestCode means edit and an absent one means add; both return the
            // saved request code in the response.
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditNewJobRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddNewJobRequest(model);
            }
            // On failure the staged file is kept on disk and the API's own message is returned to
            // the client.
            if (!response.IsSucceded)
                return this.Json(new { status = false, message = response.Message });
            // Local copies are deleted only after the API reports success.
            stagedFiles.ForEach(System.IO.File.Delete);

            // The code returned by the API is copied back onto the model, although the JSON reply
            // carries only status and message.
            model.MasterRequestCode = response.Response.MasterRequestCode;
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            // Notifies the workflow hub for this request type; this line is reached only after a
            // successful save.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return this.Json(new { status = response.IsSucceded, message });
        }

        /// <summary>
        /// Delete action of New Job Request
        /// </summary>
        /// <param name="id">the id of the New Job Request</param>
        /// <returns>Successfully or not have been deleted</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            string message = string.Empty;
            bool status;
            // An exception from the API call is logged and reported as a general error with status
            // false; a response that is not successful gives DeleteFailed instead.
            try
            {
                WebApiResponse<bool> response = await _apiWFService.RemoveNewJobRequest(id);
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
                BLLBaseLogInterface.WriteLog(ex.ToString(), BLLBaseLogInterface.LogCategory.General, "Delete New Job Request Error");
            }
            // The hub is notified only when the delete succeeded.
            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
            return this.Json(new { status, message });
        }

        /// <summary>
        /// Retrun new job request signatures
        /// </summary>
        /// <param name="id">request id of new job request</param>
        /// <returns>List of request signatures partial view</returns>
        public async Task<ActionResult> NewJobRequestSignatures(int id)
        {
            // The signature list goes unchanged into the shared _RequestSignaturesStatus partial,
            // even when it is null.
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;

            return this.PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// Show details
        /// </summary>
        /// <param name="id">of detail</param>
        /// <returns>new job request details</returns>
        public async Task<ActionResult> Details(int id)
        {
            // Uses the same API call as the edit form but sets no edit-lock flag and does no edit
            // stamping.
            WebApiResponse<ApiMasterRequestsModel> result = await _apiWFService.NewJobRequestGetDetails(id);

            var model = result.Response;
            return this.PartialView(model);
        }

        /// <summary>
        /// Cancel New Job Request
        /// </summary>
        /// <param name="id">A id of New Job Request object</param>
        /// <returns>Successfully or not have been deleted</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // If the API reports failure without throwing, status stays false and message stays
            // empty, so the client receives no message text.
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = this.GetClientDateTime(DateTime.UtcNow);
            try
            {
                ApiMasterRequestsModel newJobRequest = new ApiMasterRequestsModel();
                // Fills the cancel payload with the request id, the cancelling user and both
                // client dates.
                newJobRequest.CreateFactoryForCancelRequest(id, this.CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                // Only IsSucceded is read from this response.
                WebApiResponse<List<EmployeeModel>> response = await _apiWFService.CancelRequest(newJobRequest);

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
                BLLBaseLogInterface.WriteLog(ex.ToString(), BLLBaseLogInterface.LogCategory.General, "Cancel New Job Request Error");
            }
            // The hub is notified only when the cancel succeeded.
            if (status) this.StartWorkFlowHub((RequestType)RequestTypeInt);

            return this.Json(new { status, message });
        }
    }
}
