/*
 * Serves the screens where the current user signs assignment requests, talking to the workflow API
 * service and to local repositories. The constructor stamps the service's integration header with
 * this request type, so every later call carries it. Index loads the comment-mandatory flags and
 * resets a TempData flag. The read action feeds a paged grid of the user's pending signatures. The
 * GET Save builds one signature form from encrypted ids, and the POST Save stores a batch of
 * signatures and reports the combined outcome.
 */
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using SST.Integration.Dto;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.Personal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using static BLL.Base.LogInterface;
using EncryptionManager = BLL.Base.EncryptionManager;
using BLL.WorkFlow;
using BLL.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class AssignmentRequestSignatureController : WorkFlowBaseController
    {
        const Models.Base.RequestType RequestTypeEnum = Models.Base.RequestType.AssignmentRequest;
        /// <summary>
        /// The integer form is what goes to the API calls, the integration header, the repository
        /// lookups and the hub notification.
        /// </summary>
        const int RequestTypeInt = 59;
        readonly IApiWorkFlowService _apiWorkFlowService;


        bool AssignmentRequestTrackIsOrdered
        {
            // Peek reads without marking the entry for removal, so the value survives later
            // requests; a missing entry reads as false.
            get { return (bool?)TempData.Peek(nameof(AssignmentRequestTrackIsOrdered)) ?? false; }
            set { TempData[nameof(AssignmentRequestTrackIsOrdered)] = value; }
        }

        public AssignmentRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // The header is set on the injected service's integration manager, so it applies to
            // every call this controller makes through that service.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {

            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            // A null response renders the failure view instead of reading Response from null.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var result = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;

            // Reset on every visit to Index.
            AssignmentRequestTrackIsOrdered = false;

            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AssignmentRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {

            // The user, type and paging fields are overwritten whatever the client sent, so the
            // grid only lists this user's signatures of this request type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var AssignmentSignaturesList = response.Response;

            if (AssignmentSignaturesList == null)
                AssignmentSignaturesList = new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(AssignmentSignaturesList), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {

            // Both ids arrive encrypted for the URL and must decrypt to numeric text for
            // Convert.ToInt32 to succeed.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getAssignmentresponse = await _apiWorkFlowService.GetAssignmentRequest(model.MasterRequestCode);
            var request = getAssignmentresponse.Response;

            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // Step 0 is used when no signature on the request matches the decrypted id.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            EmployeeRepository empRepository = new(ConnectionString, CurrentLanguage);
            // A null employee code on the request becomes 0 through GetValueOrDefault.
            var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());

            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Here the mandatory-comment flags come from the local repository, while Index gets
            // them from the API.
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;


            return View(model);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = nameof(lstRequestSignatureModel), JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;

            EmployeeRepository empRepository = new(ConnectionString, CurrentLanguage);

            TrackRepository trackRepo = new(ConnectionString, CurrentLanguage);

            RequestTypeRepository requestTypeRepository = new(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // One row with Approved equal to 0 rejects the whole batch before any row is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { status = false, errorMessage = Models.Base.Resources.ValidationMessageRes.SelectAnotherOption });

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    var userId = 0;
                    // The client time is taken per row, so each signature gets its own timestamp.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    // Stamps the Gregorian and Hijri dates, the signing user and the request type
                    // onto the model before sending it.
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // A refused save keeps the service message and moves to the next row; a later
                    // failure overwrites an earlier message.
                    if (!status)
                    {
                        anyException = true;
                        message = response.Message;
                        continue;
                    }
                    anySaved = true;


                }
                catch (Exception ex)
                {
                    // An exception is logged and leaves the message unchanged, so when it decides
                    // the result the generic save-failed text is shown.
                    anyException = true;
                    WriteLog(ex.ToString(), LogCategory.Exception, "Save  Assignment Request Signature Error");
                    continue;
                }
            }


            // With a single row, or when no row was saved, any failure is reported as a failure; the
            // service message is used when present, otherwise the generic save-failed text.
            if (anyException && (lstRequestSignatureModel.Count == 1 || !anySaved))
            {
                return Json(new { status = false, errorMessage = string.IsNullOrEmpty(message) ? Models.Base.Resources.ValidationMessageRes.SaveFailed : message });
            }

            // Other users are notified whenever at least one row was saved.
            StartWorkFlowHub((RequestType)RequestTypeInt);

            // For example, with three rows where one fails and two save, the reply is a success
            // that carries the some-rows-failed message.
            if (anyException)
            {
                return Json(new { status = true, successMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            return Json(new { status = true, successMessage = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
        }


    }
}
