/*
 * Serves the fingerprint-request signature workflow screens. The index page reads the request-type
 * comment rules. A Kendo grid read pages the signed-in user's signatures. A GET Save builds the
 * signing view for one signature passed as encrypted ids, and a POST Save stores a batch of
 * signature decisions. Every call goes through the injected IApiWorkFlowService, whose integration
 * header the constructor sets to the fingerprint request type before any action runs. When the
 * request type sends email notifications, a final-step check against the track's configured user
 * types can stop a row from being saved.
 */
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;

using Models.Base.Resources;
using Models.WorkFlow;
using BLL.WorkFlow;
using Kendo.Mvc.UI;
using Models.Personal;
using BLL.Personal;
using Models.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class FingerPrintRequestSignatureApiController : WorkFlowBaseController
    {
        /// <summary>
        /// The same request type is held as an enum for the header and hub, and as an int for
        /// GetRequestType.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.FingerPrintRequest;
        private const int RequestTypeInt = (int)RequestType.FingerPrintRequest;
        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// Peek reads TempData without marking it for removal, so the stored grid page survives
        /// later requests. With nothing stored it yields an empty PagingResult.
        /// </summary>
        private PagingResult<FingerPrintRequestSignatureGridModel> FingerPrintRequestSignaturesModel
        {
            get
            {
                return (PagingResult<FingerPrintRequestSignatureGridModel>)(TempData.Peek("FingerPrintRequestSignatureGridModel") ??
                        new PagingResult<FingerPrintRequestSignatureGridModel>());
            }
            set { TempData["FingerPrintRequestSignatureGridModel"] = value; }
        }


        #region FingerPrintRequestSignature Javascript
        public FingerPrintRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is set once per controller instance, so every later service call carries
            // the fingerprint request type.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData((int)RequestTypeEnum);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            // Only a null response is treated as failure, and ApiResponseFailure is rendered as
            // the view model.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            // RequestId reaches the view only when the query supplied one.
            if (requestId.HasValue) ViewBag.RequestId = requestId;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FingerPrintRequest_Read([DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // Kendo paging and sorting become the service's paging request. The user filter is
            // then overwritten with the signed-in user's code, whatever the client sent.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.SrchUserId = CurrentUser.UserCode;
            // The search form's date fields are copied into the names the service query reads.
            searchModel.FromRequestDate = searchModel.SrchRequestFromDate;
            searchModel.ToRequestDate = searchModel.SrchRequestToDate;
            searchModel.FromCreationDate = searchModel.SrchFromDate;
            searchModel.ToCreationDate = searchModel.SrchToDate;
            var response = await _apiWFService.GetFingerPrintRequestSignaturesByUser(searchModel);
            // The page is stored in TempData through the property and read back from it for the
            // JSON reply.
            FingerPrintRequestSignaturesModel = response.Response;
            var fingerPrintRequestSignatures = FingerPrintRequestSignaturesModel;
            return Json(ConvertPagingResultToDataSourceResult(fingerPrintRequestSignatures), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL. The decrypted text must be numeric, or Convert
            // throws.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
            var requestResponse = await _apiWFService.GetFingerPrintRequestTotalDetailsWithNav(requestId);
            var result = requestResponse.Response;
            var fingerPrintRequest = result.FingerPrintNavigation;
            var fingerPrintType = result.FingerPrintTypeNavigation;
            // The fingerprint type name follows the current UI language.
            fingerPrintRequest.FingerPrintTypeName = CurrentLanguage == Languages.Arabic
                                                  ? fingerPrintType.Arabic_Name
                                                  : fingerPrintType.Name;

            // The signature matching the decrypted id supplies the step number the view shows.
            var sig = fingerPrintRequest.FingerPrintRequestSignature.FirstOrDefault(x => x.FingerPrintRequestSignatureId == id);
            ViewBag.StepNumber = sig.StepNumber;
            ViewBag.TrackIsOrdered = result.IsOrderTrack;

            var employeeInfo = result.EmployeeInfo;
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.FingerPrintRequest = fingerPrintRequest;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;

            // The model carries only the two ids; everything else the view needs travels in
            // ViewBag.
            return View(new ApiFingerPrintRequestSignatureModel { FingerPrintRequestSignatureId = id, FingerPrintRequestId = requestId });
        }

        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiFingerPrintRequestSignatureModel>))]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(List<ApiFingerPrintRequestSignatureModel> lstRequestSignatureModel)
        {
            var status = false;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            var anyException = false;
            var anySaved = false;
            var message = string.Empty;
            // A single row with Approved equal to 0 rejects the whole batch before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { IsSuccess = false, Message = ValidationMessageRes.SelectAnotherOption });

            // The request type is fetched once and applies to every row in the batch.
            var responseRequestType = await _apiWFService.GetRequestType(RequestTypeInt);
            var requestType = responseRequestType.Response;

            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    if (requestType.SendEmailNotification)
                    {
                        var getFingerPrintresponse = await _apiWFService.GetFingerPrintRequest(requestSignatureModel.FingerPrintRequestId);
                        var fingerPrintRequest = getFingerPrintresponse.Response;
                        // status is reset to true because the helper can only set it to false.
                        status = true;
                        CheckSendEmailAfterTrackToUserType(fingerPrintRequest, requestSignatureModel, ref status, ref message);
                        // A row failing the email-recipient check is counted as an error and never
                        // saved.
                        if (!status) { anyException = true; continue; }
                    }

                    var response = await _apiWFService.SaveFingerPrintRequestSignature(requestSignatureModel);
                    var result = response.Response;
                    // status and message are overwritten per row, so the message reported later
                    // comes from the last row that set it.
                    status = response.IsSucceded;
                    message = response.Message;
                    if (!status) anyException = true; else anySaved = true;
                }
                catch (Exception ex) { anyException = true; LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Fingerprint Request Signature Error"); }
            }

            // A one-row batch returns its own failure message. For example, a single row rejected
            // by the helper returns the missing-user-type message.
            if (anyException && lstRequestSignatureModel.Count == 1)
                return Json(new { IsSuccess = false, Message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });

            // anySaved records whether at least one row was saved, so the hub start and the
            // reply below depend on all rows.
            if (anySaved) StartWorkFlowHub(RequestTypeEnum);

            // When no row saved, failure is returned with the last message, or the generic
            // save-failed text.
            if (!anySaved)
                return Json(new { IsSuccess = false, Message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });

            // Some rows succeeded but others failed, so success is reported with a
            // partial-error message.
            if (anyException)
            {
                return Json(new
                {
                    IsSuccess = true,
                    Message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows
                });
            }

            // Reached only when every row saved with no error.
            return Json(new
            {
                IsSuccess = true,
                Message = ValidationMessageRes.SaveSuccessWithSendingEmail
            });

        }


        #endregion


        #region Helper Methods

        /// <summary>
        /// A row is marked failed only when the row being signed is at the request's highest step,
        /// the track lists user types to email, and one of those types has no employee for the
        /// requester while skipping is off.
        /// </summary>
        private void CheckSendEmailAfterTrackToUserType(ApiFingerPrintRequestModel request, ApiFingerPrintRequestSignatureModel requestSignatureModel, ref bool status, ref string message)
        {
            // Example: for steps 1, 2 and 3, signing step 3 runs the check, while signing step 2
            // leaves status untouched.
            var lastStepNumber = request.FingerPrintRequestSignature.Select(x => x.StepNumber).Max();
            var stepNumber = request.FingerPrintRequestSignature.FirstOrDefault(x => x.FingerPrintRequestSignatureId == requestSignatureModel.FingerPrintRequestSignatureId).StepNumber;
            if (lastStepNumber == stepNumber)
            {
                // The repositories are built directly from the connection string and language, not
                // through the API service.
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                var fingerPrintTrack = trackRepository.GetById(request.TrackCode);
                if (!string.IsNullOrEmpty(fingerPrintTrack.SendEmailAfterTrackToUserTypes))
                {
                    // The list is comma-separated ids. A non-integer entry makes int.Parse throw,
                    // which the caller's catch counts as a failed row.
                    var sendEmailTypesIds = fingerPrintTrack.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                    foreach (var userTypeId in sendEmailTypesIds)
                    {
                        var employee = employeeRepository.GetEmployeeByUserType(request.EmployeeId, userTypeId, null);
                        // Every user type is checked, and any missing one sets the failure, so a
                        // single gap is enough to block the save.
                        if (employee == null && !fingerPrintTrack.SkippSendEmailAfterTrack)
                        {
                            status = false;
                            message = Models.WorkFlow.Resources.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        }
                    }
                }
            }
        }

        #endregion

    }
}
