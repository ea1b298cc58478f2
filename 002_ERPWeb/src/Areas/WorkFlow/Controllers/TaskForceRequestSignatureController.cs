/*
 * Serves the screen where the signed-in user reviews and signs task-force workflow requests. Index
 * prepares view settings from the request type fetched through the workflow API. The grid read
 * action pages the user's signatures from the same service. The GET Save builds the signing
 * partial view for one encrypted signature and request id pair, and the POST Save submits a batch
 * of signatures one by one, answering with a combined JSON status. The constructor sets the
 * request-type header on the injected API service before any action runs.
 */
using BLL.Base;
using BLL.ConsolidatedDashboard;
using BLL.Personal;
using BLL.Recruitment;
using BLL.WorkFlow;
using ERPWeb.Models;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.Recruitment;
using Models.Recruitment.Resources;
using Models.SSTWebClients;
using Models.Training;
using Models.Training.Enums;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class TaskForceRequestSignatureController : WorkFlowBaseController
    {

        /// <summary>
        /// The enum and integer forms of the same request type, so calls taking either form stay on
        /// task-force requests.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.TaskForceRequest;
        private const int RequestTypeInt = (int)RequestType.TaskForceRequest;
        private readonly IApiWorkFlowService _apiWorkFlowService;


        /// <summary>
        /// Peek reads the TempData entry without marking it for removal, so the flag survives later
        /// requests; a missing entry reads as false.
        /// </summary>
        bool TaskForceRequestTrackIsOrdered
        {
            get { return (bool)(TempData.Peek("TaskForceRequestTrackIsOrdered") ?? false); }
            set { TempData["TaskForceRequestTrackIsOrdered"] = value; }
        }

        public TaskForceRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            this._apiWorkFlowService = apiWFService;
            // Later calls through this service's integration manager can carry the task-force
            // request type in their header data.
            this._apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);

        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            // A null API response shows the failure view before any ViewBag value is set.
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            var result = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;

            // Opening the page resets the ordered-track flag, so a value kept from an earlier
            // visit does not carry over.
            TaskForceRequestTrackIsOrdered = false;
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            ViewBag.Branchs = new BranchRepository(this.AppConnectionString, this.ClientCode, this.CurrentLanguage).GetAll();
            // Data is loaded first, then the screen code decides between the normal view and the
            // unauthorized view.
            return CheckAuthorization((int)ScreenCode.ManageTaskForceRequestsSignature) ? View() : View(UnAuthorized);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> TaskForceRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so any values the client sends
            // for these filters are ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var TaskForceRequestSignaturesList = response.Response;

            // A null result becomes an empty paging result, so the grid receives an empty data set
            // rather than null.
            if (TaskForceRequestSignaturesList == null)
                TaskForceRequestSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();


            // DenyGet means this JSON is only returned to POST requests, which is how the grid
            // reads it.
            return Json(ConvertPagingResultToDataSourceResult(TaskForceRequestSignaturesList), JsonRequestBehavior.DenyGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; Convert.ToInt32 throws if the decrypted text
            // is not a number.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            
            
            var getTaskForceresponse = await _apiWorkFlowService.GetTaskForceRequest(model.MasterRequestCode);
            var request = getTaskForceresponse.Response;
            // Finds the signature row matching the decrypted id among the request's own
            // signatures.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            // When no row matches, the step number falls back to 0; a matched row with step 3
            // gives StepNumber 3.
            model.StepNumber = signature?.StepNumber ?? 0;


            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            EmployeeRepository empRepository = new EmployeeRepository(this.ConnectionString, this.CurrentLanguage);
            // A request with no employee code looks up employee 0.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode ?? 0);
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            // Here the comment-mandatory flags come from the local repository, while Index reads
            // them from the API response.
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            return PartialView(model);

        }

        /// <summary>
        /// Checks run in order: first a comment is required, depending on the reply type and
        /// request-type settings; then a pending reply is refused; last the stored signature's turn
        /// and owner are checked. The first failing check sets errorMessage and returns false.
        /// </summary>
        private bool validateSaveSignature(MasterRequestsSignatureModel dto, ref string errorMessage)
        {
            // Rejecting with an empty comment fails only when the request type marks refusal
            // comments as mandatory.
            if (dto.Approved == (byte)RequestSignatureReply.Rejected && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                var isMandatory = requestTypeRepository.CheckSignatureRefusedComentMandatory(RequestTypeInt);
                if (isMandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }

            else if (dto.Approved == (byte)RequestSignatureReply.Approved && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                var isMandatory = requestTypeRepository.CheckSignatureApprovedComentMandatory(RequestTypeInt);
                if (isMandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }

            }

            else if (dto.Approved == (byte)RequestSignatureReply.Return && string.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == (byte)RequestSignatureReply.None)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.ApprovedActionCantBePending;
                return false;
            }


            // Reloads the stored signature so its turn and assigned user are checked against the
            // database, not the posted values.
            MasterRequestsSignatureRepository repo = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
            var signature = repo.GetSignaturesById(dto.MasterRequestSignatureCode);

            // A null turn is compared as 0 by GetValueOrDefault.
            if (signature.Turn.GetValueOrDefault() == (byte)Turn.Pass)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureActionTaken;
                return false;
            }
            else if (signature.Turn.GetValueOrDefault() == (byte)Turn.Pending)
            {

                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }

            else if (signature.UserCode != CurrentUser.UserCode)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // status holds only the last row's result; anySaved and anyException summarize the
            // whole batch.
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;
            EmployeeRepository empRepository = new EmployeeRepository(this.ConnectionString, this.CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(this.ConnectionString, this.CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
            
            var requestTypes = requestTypeRepository.GetById((int)RequestType.PromotionRequest);
            // A single row with no reply rejects the whole batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == (byte)RequestSignatureReply.None))
                return Json(new { status = false, msg = ValidationMessageRes.SelectAnotherOption });




            // One client timestamp is taken for the batch, so every row is stamped with the same
            // Gregorian and Hijri date.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {

                    int userId = 0;
                    // Stamps the date, Hijri date, acting user and request type on the model
                    // before it is sent.
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // Once any row succeeds anySaved stays true, even if later rows fail.
                    anySaved |= status;
                    if (!status)
                    {

                        anyException = true;
                    }

                }

                catch (Exception ex)
                {
                    // The error is logged and the loop goes on with the next row, so one failure
                    // does not stop the batch.
                    anyException = true;

                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save TaskForce Request Signature Error");
                }
            }


            // With three rows where one fails and two save, anyException and anySaved are both
            // true, so this branch is skipped and the partial-success message below is returned.
            // Only when nothing saved and some row failed does the call report failure.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, msg = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }
            else
            {
                // The workflow hub is started whenever the failure branch is not taken, including
                // for an empty list, where neither flag is set.
                StartWorkFlowHub((RequestType)RequestTypeInt);
            }
            if (anyException)
            {
                // At least one row saved but some failed, so status is true with a message noting
                // errors in some rows.
                return Json(new { status = true, msg = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            else
                return Json(new { status = true, msg = ValidationMessageRes.SaveSuccessWithSendingEmail });

        }

    }

}
