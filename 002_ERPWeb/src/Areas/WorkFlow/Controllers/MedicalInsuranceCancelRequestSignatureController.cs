/*
 * Serves the screen where the current user signs medical insurance cancel requests by approving or
 * refusing them. Index loads the request type's comment rules and checks screen access. The grid
 * read returns this user's pending signatures page by page. The GET Save decrypts the ids and
 * fills a partial view with the request, the employee and the type settings. The POST Save stores
 * a batch of signatures, checks after-track email recipients on a final step, then notifies the
 * workflow hub. The API service's header data is set once in the constructor and then used by
 * every action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using BLL.Logging;
using BLL.Base;
using BLL.Common;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Models.Base;
using Models.Base.Resources;
using BLL.Personal;
using Models.Personal;
using Models.Personal.Resources;
using BLL.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.ERP;
using System.Data;
using System.Drawing.Imaging;
using SSTArchitectureBase.Paging;
using SST.Integration;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MedicalInsuranceCancelRequestSignatureController : WorkFlowBaseController
    {
        #region Private Members
        /// <summary>
        /// RequestTypeInt is passed to the API calls, the repositories and the header data, so all
        /// of them refer to the same request type.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.MedicalInsuranceCancelRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private bool MedicalInsuranceCancelRequestTrackIsOrdered
        {
            // Peek reads the TempData entry without marking it for removal, so the value survives
            // later requests; a missing entry reads as false.
            get { return (bool)(TempData.Peek("MedicalInsuranceCancelRequestTrackIsOrdered") ?? false); }
            set { TempData["MedicalInsuranceCancelRequestTrackIsOrdered"] = value; }
        }

        private readonly IApiWorkFlowService _apiWorkFlowService;
        #endregion
        #region Ctor
        public MedicalInsuranceCancelRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Header data built from the request type is put on the service's integration manager
            // before any action calls the API.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        #region Index
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // The request type is fetched only for its comment-mandatory flags, which the view
            // uses when a signature is approved or refused.
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            // Only the response wrapper is tested here; a null wrapper shows the
            // ApiResponseFailure view.
            if (requestTypeResponse == null)
            {
                return View(ApiResponseFailure);
            }

            ApiRequestTypeModel requestType = requestTypeResponse.Response;
            // ViewBag keys are matched as strings at runtime, so the view must read this key
            // exactly as written, and it differs from the key set in Save.
            ViewBag.SignatureReSfusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // The flag is reset before the authorization check, so it is cleared even when the
            // user is then refused.
            MedicalInsuranceCancelRequestTrackIsOrdered = false;

            if (!CheckAuthorization((int)ScreenCode.MedicalInsuranceCancelRequestSignature))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        #endregion

        #region Services

        #region Read Data For Grid
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MedicalInsuranceCancelRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are overwritten on the server whatever the client sent, so
            // the grid only lists the current user's signatures of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>> response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            PagingResult<ApiMasterRequestsSignatureModel> MedicalInsuranceCancelSignaturesList = response.Response;

            // A null page becomes an empty PagingResult, so the grid gets an empty data set rather
            // than null.
            if (MedicalInsuranceCancelSignaturesList == null)
                MedicalInsuranceCancelSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();

            // AllowGet lets the Kendo data source read the grid with a GET request.
            return Json(ConvertPagingResultToDataSourceResult(MedicalInsuranceCancelSignaturesList), JsonRequestBehavior.AllowGet);
        }
        #endregion

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {

            // Both ids arrive encrypted in the URL and are decrypted, then parsed with
            // Convert.ToInt32; the factory builds the model whose MasterRequestCode selects the
            // request.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getMedicalInsuranceCancelresponse = await _apiWorkFlowService.GetMedicalInsuranceRequest(model.MasterRequestCode);
            ApiMasterRequestsModel request = getMedicalInsuranceCancelresponse.Response;

            // When MainType is above 0 and a parent request is loaded, the insurance details are
            // taken from the parent, and the parent link is then cleared from the model sent to
            // the view.
            if (request != null && request.MainType > 0 && request.ParentRequestNavigation != null)
            {
                request.MedicalInsuranceRequest = request.ParentRequestNavigation.MedicalInsuranceRequest;
                request.ParentRequestNavigation = null;
            }

            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            // If no signature matches the decrypted id, the step number falls back to 0.
            int stepNumber = signature?.StepNumber ?? 0;
            model.StepNumber = stepNumber;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            ViewBag.RequestModel = request;

            var repository = new RelativeTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RelativeTypes = repository.GetAll();

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // A null EmployeeCode becomes 0 through GetValueOrDefault.
            var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());

            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // These flags come from the local repository, not from the API as in Index, and are
            // stored under the keys this partial view reads.
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return PartialView(model);
        }

        /// <summary>
        /// JsonFilter deserializes the posted JSON into the signature list parameter.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // Both flags are gathered over the batch: the save counts as failed only when some row
            // failed and no row was saved.
            bool anyException = false;
            bool anySaved = false;

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The request type settings are loaded once and used for every row.
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // A single row with Approved equal to 0 rejects the whole batch before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { StatusResult = false, ErrMsg = ValidationMessageRes.SelectAnotherOption });

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    if (requestTypes.SendEmailNotification)
                    {
                        var getMedicalInsuranceresponse = await _apiWorkFlowService.GetMedicalInsuranceRequest(model.MasterRequestCode);
                        ApiMasterRequestsModel request = getMedicalInsuranceresponse.Response;

                        // A signature counts as the last one when its step equals the highest
                        // step; with steps 1, 2 and 3, signing step 3 triggers the recipient
                        // check.
                        int maxStepNumber = request.WfMasterRequestsSignatures.Select(x => x.StepNumber).Max();
                        // If no signature matches, reading StepNumber throws a
                        // NullReferenceException, and the catch below counts that row as failed.
                        int stepNumber = request.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;

                        var track = trackRepo.GetById(request.TrackCode);
                        if (maxStepNumber == stepNumber && !string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                        {
                            // The list holds comma-separated user type ids, so "3,5" becomes [3,
                            // 5]; a non-numeric entry makes int.Parse throw, and that row is
                            // logged as failed.
                            var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                            foreach (var userType in SendEmailToUserTypes)
                            {
                                var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType, null, string.Empty, string.Empty);
                                // This return leaves the whole batch at once: rows saved in
                                // earlier passes stay saved, and StartWorkFlowHub is not called.
                                if (targetEmployee == null && !track.SkippSendEmailAfterTrack)
                                {
                                    return Json(new { StatusResult = false, ErrMsg = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist });
                                }
                            }
                        }

                    }


                    int userId = 0;
                    bool status = false;

                    // The client's local time is worked out from UTC, and its Hijri form is passed
                    // with it when the model is filled.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                                                 CurrentUser.UserCode, RequestTypeInt);

                    WebApiResponse<int> response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // The |= operator keeps anySaved true once any row has been saved.
                    anySaved |= status;

                    if (!status)
                    {
                        anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    // The exception is logged and the loop moves on to the next row, so one bad
                    // row does not stop the others.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Medical Insurance Cancel Request Signature Error", false);
                }
            }


            // If every row failed, a failure is returned. If some rows failed, a success comes
            // back with a partial-error message. An empty list raises neither flag, so it reaches
            // the hub call and the plain success message.
            if (anyException && !anySaved)
            {
                return Json(new { StatusResult = false, ErrMsg = ValidationMessageRes.SaveFailed });
            }
            // The hub is notified when at least one row was saved or no row failed.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            if (anyException)
            {
                return Json(new { StatusResult = true, ErrMsg = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            return Json(new { StatusResult = true, ErrMsg = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, ApiMasterRequestsModel model)
        {
            List<EmployeeModel> emps = new List<EmployeeModel>() { employee };
            // The single recipient is wrapped in a list for the shared sender, and a null
            // MasterRequestCode is passed as 0.
            SendMailWithEmbeddedImagesAsync(RequestTypeEnum, model.TrackCode, emps, null, null, emailTemplate.Subject, emailTemplate.Body, model.MasterRequestCode.GetValueOrDefault());
        }

        /// <param name="emptype"> 0 : تم طلب إلغاء التأمين - 1 : تم الموافقة على طلب إلغاء التأمين - 2 : تم رفض طلب إلغاء التأمين</param>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, int? afterTrackEmailTemplateCode = null)
        {
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The template is picked for the current user's level, and the same employee supplies
            // any name appended to the subject.
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(CurrentUser.EmployeeCode.GetValueOrDefault());

            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = new EmailTemplateModel();
            // A value of 0, 1 or 2 picks the requested, approved or rejected template; any other
            // value keeps the blank model created above.
            switch (emptype)
            {
                case 0:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.MedicalInsuranceCancelRequest, employee.LevelCode.GetValueOrDefault());
                    break;
                case 1:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.MedicalInsuranceCancelRequestApprove, employee.LevelCode.GetValueOrDefault());
                    break;
                case 2:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.MedicalInsuranceCancelRequestReject, employee.LevelCode.GetValueOrDefault());
                    break;
            }

            // An after-track template code, when given, replaces whatever template the switch
            // picked.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.Value);
            }

            var templateFields = new MedicalInsuranceRegisterRequestFields();

            // Without a status record, both status fields are empty strings.
            if (model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCodeNavigation != null)
            {
                templateFields.MedicalInsuranceRequestStatusAr = model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCodeNavigation.Arabic_Name;
                templateFields.MedicalInsuranceRequestStatusEn = model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCodeNavigation.Name;
            }
            else
            {
                templateFields.MedicalInsuranceRequestStatusAr = string.Empty;
                templateFields.MedicalInsuranceRequestStatusEn = string.Empty;
            }

            // A null RequestDate becomes DateTime.MinValue and is formatted as "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            // A null signatory or receiver leaves its name fields as empty strings.
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;

            // The body is rendered with RazorParse, filling the template's placeholders from these
            // fields.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedText = string.Empty;
                // Only the two name codes append text; any other code appends an empty string,
                // which leaves the subject ending in a single space.
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }
            return emailTemplate;
        }

        #endregion

    }
}
