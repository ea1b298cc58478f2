/*
 * Serves the signing screens for hire candidate requests of request type 53 to the current user.
 * Index reads the request type's comment rules into ViewBag and resets a TempData flag.
 * HireCandidateRequest_Read fills a Kendo grid with the user's signatures, one page at a time. The
 * GET Save builds a partial view for one signature, showing the request's creator and the
 * candidate's details. The POST Save stamps each submitted signature with the client's time and
 * the current user, then saves it. When the type sends email notifications, a check on the final
 * step can hold a signature back, and after any save the workflow hub is started.
 */
using ERPWeb.Areas.Recruitment.IServices;
using Kendo.Mvc.UI;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using WorkFlowBLL = BLL.WorkFlow;
using Models.Personal;
using System;
using BLL.Base;
using Models.Base;
using Models.WorkFlow.Resources;
using Models.Recruitment;
using BLL.Recruitment.Services;
using BLL.WorkFlow;
using BLL.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class HireCandidateRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Both constants hold the same number: the enum form goes to StartWorkFlowHub, and the int
        /// form goes to the API calls and the integration header, so change them together.
        /// </summary>
        const RequestType RequestTypeEnum = (RequestType)53;
        const int RequestTypeInt = 53;
        readonly IApiWorkFlowService _apiWFService;
        private readonly IApiRecruitmentService _apiRECService;

        /// <summary>
        /// Peek reads the value without marking it for removal, so it lasts across requests; when
        /// no value is present it reads as false.
        /// </summary>
        private bool HireCandidateRequestTrackIsOrdered
        {
            get { return (bool)(TempData.Peek("HireCandidateRequestTrackIsOrdered") ?? false); }
            set { TempData["HireCandidateRequestTrackIsOrdered"] = value; }
        }

        public HireCandidateRequestSignatureController(IRecruitJobCandidatesService jobCandidatesService,
            IApiWorkFlowService apiWFService, IApiRecruitmentService apiRECService)
        {
            _apiWFService = apiWFService;
            _apiRECService = apiRECService;
            // Header data built from the request type is set on the workflow service's integration
            // manager before any action runs.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null) return View(ApiResponseFailure);
            var result = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            HireCandidateRequestTrackIsOrdered = false;
            if (requestId.HasValue) ViewBag.RequestId = requestId;
            // The request type is fetched and the flag reset before authorization is checked, so
            // both happen even when the unauthorized view is returned.
            return CheckAuthorization(15210) ? View() : View(UnAuthorized);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HireCandidateRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are overwritten on the server, so values the grid sends
            // for these fields have no effect.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetRequestSignaturesByUser(searchModel);
            // A missing page becomes an empty PagingResult, so the grid gets an empty result
            // instead of null.
            PagingResult<ApiMasterRequestsSignatureModel> HireCandidateRequestSignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(HireCandidateRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = new ApiMasterRequestsSignatureModel
            {
                MasterRequestSignatureCode = id,
                MasterRequestCode = requestId
            };
            var requestResponse = await _apiWFService.GetHireCandidateRequestDetails(requestId);
            var request = requestResponse.Response;
            // When no signature of the request matches id, StepNumber falls back to 0 and the
            // inverse comment to null.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            model.SignatureCommentInverse = signature?.SignatureCommentInverse;
            // The creator's display name is the Arabic one only when the current language is
            // Arabic, otherwise the default name.
            request.CreatedByUser = CurrentLanguage == Languages.Arabic
                ? request.CreatedByNavigation.Arabic_Name
                : request.CreatedByNavigation.Name;
            // The candidate is looked up through the recruitment service by the foreigner user
            // code stored on the hire candidate request.
            var response = await _apiRECService.GetForeignerUserAndDetailsById(request.WF_HireCandidateRequest.ForeignerUserCode);
            ForeignerUserModel foreignerUser = response.Response.ForeignerUserNavigation;
            request.WF_HireCandidateRequest.ForeignerUserName = CurrentLanguage == Languages.Arabic ? foreignerUser.Arabic_Name : foreignerUser.Name;
            ViewBag.CandidateDetials = response.Response.RecruitEmployeeNavigation;
            ViewBag.RequestModel = request;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.SignatureApprovedCommentMandatory = request.RequestTypeCodeNavigation.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = request.RequestTypeCodeNavigation.SignatureRefusedComentMandatory;
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // These two flags decide the reply at the end: anyException marks any row that was
            // skipped, failed or threw, and anySaved marks any row the API accepted.
            var anyException = false;
            var anySaved = false;
            var requestTyperesponse = await _apiWFService.GetRequestType(RequestTypeInt);
            var requestType = requestTyperesponse.Response;
            // The whole batch is rejected before anything is saved if any row still has Approved
            // equal to 0.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { success = false, responseText = ValidationMessageRes.SelectAnotherOption });

            var message = string.Empty;
            var status = false;
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // The client time is taken again for each row, so every signature gets its own
                    // timestamp and Hijri date.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;
                    var userId = 0;
                    // When notifications are on, the request is loaded again and status is set to
                    // true first, so only the recipient check can clear it; a cleared status skips
                    // this row but the loop goes on.
                    if (requestType.SendEmailNotification)
                    {
                        var getHireCandidateRequestresponse = await _apiWFService.GetHireCandidateRequestDetails(model.MasterRequestCode);
                        status = true;
                        CheckSendEmailAfterTrackToUserType(getHireCandidateRequestresponse.Response, model, ref status, ref message);
                        if (!status)
                        {
                            anyException = true;
                            continue;
                        }
                    }
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWFService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // The OR keeps anySaved true once any row has saved, even if later rows fail.
                    anySaved |= status;
                    if (!status) anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Hire Candidate Request Signature Error");
                }
            }


            // With 3 rows where 1 fails and 2 save, the reply is success with the partial message;
            // only when rows fail and none save is failure returned, using the recipient message
            // if one was set. An empty list sets neither flag and gets the full success reply.
            if (anyException && !anySaved)
            {
                return Json(new { success = false, responseText = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }
            // The hub is started whenever the method gets past the failure reply, so it also runs
            // for an empty list.
            StartWorkFlowHub(RequestTypeEnum);
            if (anyException)
            {
                return Json(new { success = true, responseText = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            return Json(new { success = true, responseText = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }
        /// <summary>
        /// The recipient check runs only when this signature's step equals the highest step among
        /// the request's signatures. In that case the track's SendEmailAfterTrackToUserTypes, such
        /// as "3,7", is split into [3, 7], and the code looks for an employee of each type starting
        /// from the request creator's employee code. This method can only set status to false,
        /// never back to true, so one missing type keeps the row blocked. A value holding a
        /// non-numeric entry makes int.Parse throw, and Save's catch block then counts that row as
        /// failed.
        /// </summary>
        private void CheckSendEmailAfterTrackToUserType(
            ApiMasterRequestsModel request,
            ApiMasterRequestsSignatureModel model,
            ref bool status,
            ref string message)
        {

            var maximumStepNumber = request.WfMasterRequestsSignatures.Select(x => x.StepNumber).Max();
            var stepNumber = request.WfMasterRequestsSignatures
                .FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode)
                .StepNumber;
            if (maximumStepNumber == stepNumber)
            {
                var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                var track = trackRepo.GetById(request.TrackCode);
                var employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var currentemployeeModel = employeeRepo.GetEmployeeByUserType(0, 15, CurrentUser.UserCode);
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {
                    var sendEmailAfterTrackToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                    foreach (var sendEmailAfterTrackToUserType in sendEmailAfterTrackToUserTypes)
                    {
                        var employeeCodeCreatedRequest = employeeRepo.GetEmployeeCodeByUserId(request.CreatedBy);
                        var employeeModel = employeeRepo.GetEmployeeByUserType(employeeCodeCreatedRequest, sendEmailAfterTrackToUserType);
                        // A missing recipient only blocks the save when the track does not allow
                        // skipping; the status and message set here are read by Save, which then
                        // skips this signature instead of sending it to SaveSignature.
                        if (employeeModel == null && !track.SkippSendEmailAfterTrack)
                        {
                            status = false;
                            message = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        }
                    }
                }
            }

        }
    }
}
