/*
 * Lets the current user review and sign pending print-business-card requests. Index loads the
 * request type's comment rules and checks the tab privilege. The grid pages the user's signature
 * rows through PrintBusinessCardRequestSignature_Read. The GET Save builds the partial signing
 * form from encrypted ids, and the POST Save validates and saves a batch of signatures. Every API
 * call goes through the injected workflow service, whose integration header the constructor binds
 * to this request type.
 */
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Security;
using System.Runtime.CompilerServices;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class PrintBusinessCardRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// The single request type this controller serves; the int form below is what the API and
        /// repositories take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PrintBusinessCardRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private bool PrintBusinessCardRequestTrackIsOrdered
        {
            get
            {
                // Peek reads without marking the entry for removal, so the flag survives into
                // later requests; an absent entry casts to null and reads as false.
                return (bool?)TempData.Peek("PrintBusinessCardRequestTrackIsOrdered") == true;
            }
            set
            {
                TempData["PrintBusinessCardRequestTrackIsOrdered"] = value;
            }
        }

        private readonly IApiWorkFlowService _apiWorkFlowService;
        public PrintBusinessCardRequestSignatureController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            // Set once per controller instance so every later service call carries this request
            // type in its header.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Views
        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // Only a null wrapper is handled here; the comment-mandatory flags below are read from
            // its Response.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Each visit to the list page resets the shared TempData flag to false.
            PrintBusinessCardRequestTrackIsOrdered = false;

            if (requestId != null)
                ViewBag.RequestId = requestId;


            // The request type is fetched before this check, so an unauthorized user still
            // triggers that API call.
            if (CheckAuthorization(SecurityPrivilege.ViewRequests_PrintBusinessCardRequest_TabCurrentRequests))
                return View();
            return View(UnAuthorized);
        }

        public async Task<ActionResult> PrintBusinessCardRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and type come from the session and the constant, overwriting whatever the
            // client posted, so the grid lists only this user's rows of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            // A null Response becomes an empty paging result, so the grid shows zero rows instead
            // of failing.
            var PrintBusinessCardRequestSignaturesList = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(PrintBusinessCardRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; a decrypted value that is not numeric makes
            // Convert.ToInt32 throw.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getPrintBusinessCardRequestresponse = await _apiWorkFlowService.GetPrintBusinessCardRequest(model.MasterRequestCode);
            var request = getPrintBusinessCardRequestresponse.Response;
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // If no signature row matches the id, the step number falls back to 0.
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            // get employee model
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A request with no employee code looks up employee 0.
            var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());

            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // One row left undecided (Approved 0) rejects the whole batch before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { result = false, message = ValidationMessageRes.SelectAnotherOption });

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    if (model.Approved != 0)
                    {
                        /* Check if SendEmailToUserTypes Found */
                        if (requestTypes.SendEmailNotification)
                        {

                            var getResponse = await _apiWorkFlowService.GetPrintBusinessCardRequest(model.MasterRequestCode);

                            var request = getResponse.Response;

                            // Max over an empty signature list throws; the catch below records it
                            // as a failed row.
                            var maxStepNumber = request.WfMasterRequestsSignatures.Select(x => x.StepNumber).Max();
                            var stepNumber = request.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;
                            var track = trackRepo.GetById(request.TrackCode);
                            // Recipient checks run only when this signature is the last step of an
                            // ordered track. For example, with steps 1 to 3, only the step-3
                            // signer is checked.
                            if (track.IsOrdered && maxStepNumber == stepNumber)
                            {

                                // to make sure that all final users has found 
                                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                                {
                                    //  Get current employee
                                    var currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, CurrentUser.UserCode);
                                    // The setting is a comma-separated list of user-type ids, such
                                    // as "3,5" giving [3, 5]. A non-numeric entry throws and is
                                    // caught below.
                                    var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                    foreach (var userType in SendEmailToUserTypes)
                                    {
                                        var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType);
                                        // A missing recipient, with skipping not allowed, ends the
                                        // whole action at once. Rows earlier in the batch that
                                        // were already saved stay saved.
                                        if (targetEmployee == null && !track.SkippSendEmailAfterTrack)
                                        {
                                            return Json(new { result = false, message = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist });
                                        }
                                    }
                                }
                            }
                        }

                        var userId = 0;
                        var status = false;

                        /**** set model factor before save signature ****/
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        // Stamps the signature with the client-local time, its Hijri date, the
                        // signer's user code and the request type before the API call.
                        model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                        var response = await _apiWorkFlowService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // OR-accumulates, so one successful row is enough to mark the batch as
                        // partly saved.
                        anySaved |= status;

                        if (!status)
                        {
                            anyException = true;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The exception is logged and the loop moves on to the next row instead of
                    // aborting the batch.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception,
                           "Save  intBusinessCard Request Signature Error", false);

                }

            }
            // Fails only when at least one row failed and none saved. With three rows and one
            // failure, both flags are true, so execution falls through to the partial-success
            // reply.
            if (anyException && !anySaved)
            {
                return Json(new { result = false, message = ValidationMessageRes.SaveFailed });
            }
            // Runs whenever at least one row saved or no row failed, including for an empty list,
            // which also returns the full-success message.
            StartWorkFlowHub(RequestTypeEnum);
            if (anyException)
            {
                return Json(new { result = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            return Json(new { result = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }
        #endregion
    }
}
