/*
 * Serves the signing screen for medical inquiry requests: a landing page, a grid feed of the
 * signer's signatures, a form for one signature and a batch save. The constructor stamps the
 * injected workflow service's integration header with this request type, so every later service
 * call carries it. Request-type and track settings and employee data come from repositories
 * created inside each action. The batch save rejects unanswered rows, may require email recipients
 * on a track's last step, saves rows one by one, then reports full, partial or no success.
 */
using AutoMapper;
using BLL.Base;
using BLL.Personal;
using BLL.Recruitment;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.Recruitment;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MedicalInquiryRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Fixes the request type every action works with; the int form is what the service and
        /// repositories take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.MedicalInquiryRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Peek reads the flag without marking it for removal, so it survives later requests; a
        /// missing entry reads as false.
        /// </summary>
        private bool MedicalInquiryRequestTrackIsOrdered
        {
            get { return (bool)(TempData.Peek("MedicalInquiryRequestTrackIsOrdered") ?? false); }
            set { TempData["MedicalInquiryRequestTrackIsOrdered"] = value; }
        }

        public MedicalInquiryRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            // Only a null response object is treated as failure here; its Response is then used
            // without a check.
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null)
            {
                return View(ApiResponseFailure);
            }

            var requestType = requestTypeResponse.Response;
            MedicalInquiryRequestTrackIsOrdered = false;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Only a supplied id reaches the view.
            if (requestId.HasValue)
            {
                ViewBag.RequestId = requestId;
            }

            // The ViewBag values are filled first, but the screen-code check decides whether the
            // normal view or the unauthorized view is returned.
            return CheckAuthorization((int)ScreenCode.MedicalInquiryRequestSignature) ? View() : View(UnAuthorized);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MedicalInquiryRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are set on the server, replacing whatever the grid posted for
            // these fields.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var MedicalInquirySignaturesList = response.Response;
            // A missing list becomes an empty paging result, so the grid gets zero rows instead of
            // failing on null.
            if (MedicalInquirySignaturesList == null)
                MedicalInquirySignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(MedicalInquirySignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids come in URL-encrypted and are decrypted before being turned into integers
            // for the model factory.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getMedicalInquiryresponse = await _apiWorkFlowService.GetMedicalInquiryRequest(model.MasterRequestCode);
            var request = getMedicalInquiryresponse.Response;
            // If no signature in the request matches the id, the step number falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, this.CurrentLanguage);
            // A request with no employee code looks up employee 0.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;


            // This action reads the comment-mandatory settings from the repository, while Index
            // reads them from the workflow service.
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, this.CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);


            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            
            // Approved 0 means no decision was chosen; one such row rejects the whole batch before
            // anything is saved.
            var anyApprovedNoneOption = lstRequestSignatureModel.Any(p => p.Approved == 0);

            if (anyApprovedNoneOption)
                return Json(new { result = false, message = ValidationMessageRes.SelectAnotherOption });

            // Each row has its own try block, so a failure on one row is logged and the loop moves
            // on to the next.
            foreach (var model in lstRequestSignatureModel)
            {
                
                try
                {
                    // The recipient check runs only when the request type has email notification
                    // switched on.
                    if (requestTypes.SendEmailNotification)
                    {
                        var getMedicalInquiryresponse = await _apiWorkFlowService.GetMedicalInquiryRequest(model.MasterRequestCode);
                        var request = getMedicalInquiryresponse.Response;

                        // The check applies only to the last signer: with steps 1, 2 and 3, a row
                        // at step 3 is checked and rows at steps 1 and 2 are not.
                        var maxStepNumber = request.WfMasterRequestsSignatures.Select(x => x.StepNumber).Max();
                        int stepNumber = request.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;

                        TrackModel track = trackRepo.GetById(request.TrackCode);
                        
                        if (maxStepNumber == stepNumber && !string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                        {
                            // The track holds user types as comma-separated integers, for example
                            // "2,5" becomes [2, 5].
                            var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                            foreach (var userType in SendEmailToUserTypes)
                            {
                                var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType);      
                                // A missing recipient returns from the action at once unless the
                                // track allows skipping; rows saved earlier in the loop stay saved
                                // and later rows are not processed.
                                if (targetEmployee == null && !track.SkippSendEmailAfterTrack)
                                {
                                    return Json(new { result = false, message = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist });
                                }
                                
                            }
                        }
                    }

                    int userId = 0;
                    bool status = false;
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    // Stamps the row with the client's local time, its Hijri form, the signing
                    // user and the request type before it is sent.
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime),CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // Once any row succeeds, anySaved stays true for the rest of the loop.
                    anySaved |= status;
                    if (status)
                    {
                        EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, CurrentUser.UserCode);

                        var getRequestResponse = await _apiWorkFlowService.GetMedicalInquiryRequest(model.MasterRequestCode);
                        var request = getRequestResponse.Response;
                    }
                    else
                    {
                        anyException = true;
                    }

                }
                catch (Exception ex)
                {
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Medical Inquiry Request Signature Error", false);
                }
            }

            // With three rows, all failing gives SaveFailed; one failing and two saved gives the
            // partial-success message; none failing gives full success. An empty list raises no
            // error and reports full success.
            if (anyException && !anySaved)
            {
                return Json(new { result = false, message = ValidationMessageRes.SaveFailed });
            }
            else
            {
                // The workflow hub is notified on both success paths, including partial success.
                StartWorkFlowHub(RequestTypeEnum);
                if (anyException)
                    return Json(new { result = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                else
                    return Json(new { result = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
            }
        }

    }
}
