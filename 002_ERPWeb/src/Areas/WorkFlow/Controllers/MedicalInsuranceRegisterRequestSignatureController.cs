/*
 * Serves the approval (signature) screens for workflow request type 45 and sends e-mail after each
 * saved signature. Index loads the request-type comment rules and checks permission. The grid read
 * action pages the current user's pending signatures and caches the last fetched page in TempData.
 * The GET Save builds a partial view for one signature, and the POST Save stores a batch of
 * replies through the workflow API. For each saved row, MailBody fills an e-mail template and
 * SendMail sends it to track recipients, the requester, the creator and a returned user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using BLL.Logging;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MedicalInsuranceRegisterRequestSignatureController : WorkFlowBaseController
    {
        #region Properties

        /// <summary>
        /// Request type code used for the API header, search filters, repository lookups and mail
        /// sending throughout the controller.
        /// </summary>
        private const int RequestTypeInt = 45;
        private const RequestType RequestTypeEnum = (RequestType)RequestTypeInt;

        /// <summary>
        /// Peek reads TempData without marking the entry for removal, so the flag survives later
        /// requests; if it is absent, false is returned.
        /// </summary>
        bool MedicalInsuranceRegisterRequestTrackIsOrdered
        {
            get => (bool)(TempData.Peek("MedicalInsuranceRegisterRequestTrackIsOrdered") ?? false);
            set => TempData["MedicalInsuranceRegisterRequestTrackIsOrdered"] = value;
        }

        /// <summary>
        /// Holds the last page fetched from the API so the grid read action can return it again; if
        /// the entry is absent, an empty paging result is returned.
        /// </summary>
        PagingResult<ApiMasterRequestsSignatureModel> MedicalInsuranceRegisterSignaturesList
        {
            get => (PagingResult<ApiMasterRequestsSignatureModel>)TempData.Peek("MedicalInsuranceRegisterSignaturesList") ??
                   new PagingResult<ApiMasterRequestsSignatureModel>();
            set => TempData["MedicalInsuranceRegisterSignaturesList"] = value;
        }

        #endregion Properties

        private readonly IApiWorkFlowService _apiWorkFlowService;

        public MedicalInsuranceRegisterRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Sets the header data on the service's integration manager from the request type code
            // before any action calls the service.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Main Actions
        // GET: WorkFlow/MedicalInsuranceRegisterRequestSignature
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A null API response shows the failure view before the permission check runs.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            var requestType = requestTypeResponse.Response;
            // Whether an approval or refusal needs a comment is passed to the view through the
            // ViewBag.
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedCommentMandatory = requestType.SignatureRefusedComentMandatory;
            // Each opening of the page resets the tracking flag to false.
            MedicalInsuranceRegisterRequestTrackIsOrdered = false;
            if (!CheckAuthorization(15097)) return View(UnAuthorized);
            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MedicalInsuranceRegisterRequestSignature_Read([DataSourceRequest] DataSourceRequest request,
            RequestSearch searchModel, bool? isSearch)
        {
            // Any page other than the first that is not a search is answered from the TempData
            // cache, with no API call. For example, after page 1 is fetched and cached, a request
            // for page 3 with isSearch null returns that cached result again.
            if (request.Page != 1 && !isSearch.GetValueOrDefault())
                return Json(ConvertPagingResultToDataSourceResult(MedicalInsuranceRegisterSignaturesList), JsonRequestBehavior.AllowGet);

            // The user and request type filters are always overwritten on the server, whatever the
            // client sent; only the paging comes from the grid request.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            MedicalInsuranceRegisterSignaturesList = response.Response;
            // A null API result is cached as an empty page, so the grid gets zero rows instead of
            // a null.
            if (MedicalInsuranceRegisterSignaturesList == null)
            {
                MedicalInsuranceRegisterSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(MedicalInsuranceRegisterSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // Builds the signature model from the signature code and the master request code; the
            // request is then loaded by that master request code.
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getMedicalInsuranceRegisterresponse = await _apiWorkFlowService.GetMedicalInsuranceRequest(model.MasterRequestCode);
            var request = getMedicalInsuranceRegisterresponse.Response;
            // When MainType is greater than 0, the medical insurance details are read from the
            // parent request. They are copied onto this request and the parent reference is then
            // cleared.
            if (request != null && request.MainType > 0)
            {
                request.MedicalInsuranceRequest = request.ParentRequestNavigation.MedicalInsuranceRequest;
                request.ParentRequestNavigation = null; //clear val
            }
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // If no signature on the request matches id, the step number falls back to 0.
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;

            RelativeTypeRepository repository = new RelativeTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RelativeTypes =  repository.GetAll();

            // get employee info
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null employee code on the request looks up employee 0.
            var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            // Here the comment rules come from the local repository, while Index reads them from
            // the API.
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            return PartialView(model);
        }
        /// <summary>
        /// Wraps the single recipient in a list and sends the template's subject and body, tagged
        /// with the request type, the track code and the master request code; a null request code
        /// becomes 0.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate,ApiMasterRequestsModel model)
        {
            var them = new List<EmployeeModel> { employee };
            SendMailWithEmbeddedImagesAsync((RequestType)RequestTypeInt, model.TrackCode, them, null, null, emailTemplate.Subject,
                emailTemplate.Body, model.MasterRequestCode.GetValueOrDefault());
        }

        /// <summary>
        /// Builds the e-mail for one recipient. emptype 0, 1 or 2 selects template 228, 229 or 230
        /// at the current user's employee level. A given afterTrackEmailTemplateCode replaces that
        /// choice with the template of that id. The body is then rendered with the request and name
        /// fields.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, int? afterTrackEmailTemplateCode = null)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = empRepository.GetEmpInfoForEmailTemplate(CurrentUser.EmployeeCode.GetValueOrDefault());
            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case 0: emailTemplate = emailTemplateRepo.GetEmailTemplate(228,
                        employee.LevelCode.GetValueOrDefault(), null); break;
                case 1: emailTemplate = emailTemplateRepo.GetEmailTemplate(229,
                        employee.LevelCode.GetValueOrDefault(), null); break;
                case 2: emailTemplate = emailTemplateRepo.GetEmailTemplate(230,
                        employee.LevelCode.GetValueOrDefault(), null); break;
            }
            var getMedicalInsuranceRegisterresponse = await _apiWorkFlowService.GetMedicalInsuranceRequest(model.MasterRequestCode);
            var request = getMedicalInsuranceRegisterresponse.Response;
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }
            MedicalInsuranceRegisterRequestFields templateFields = new MedicalInsuranceRegisterRequestFields();
            // The status names come from the request's medical insurance status; both are empty
            // when that status is not loaded.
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
            // A missing request date becomes DateTime's default value, formatted as 0001-01-01.
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            // A null signatory or receiver gives empty name fields, not an exception.
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;

            // The template body is parsed as Razor with templateFields as its model.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
            // The appended name is the current user's, not the recipient's. For example, subject
            // "Request signed" with the English-name code gives "Request signed" plus a space and
            // that name. An unknown code appends only a space.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string appendedText = string.Empty;
                switch (emailTemplate.SubjectAppendCode.Value)
                {
                    case (int)SubjectAppendItems.EmployeeNameAr: appendedText = employee.Arabic_Name; break;
                    case (int)SubjectAppendItems.EmployeeNameEn: appendedText = employee.English_Name; break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }

            return emailTemplate;
        }

        /// <summary>
        /// JsonFilter deserializes the posted JSON into the list parameter before the action runs.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // If any row has no reply chosen, the whole batch is refused before any row is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == (byte)RequestSignatureReply.None))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));

            // Each row runs in its own try block, so one failing row is logged and the loop moves
            // on to the next. Each row's outcome feeds the two flags checked after the loop.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Before saving the last step, checks that every user type listed on the track
                    // resolves to an employee, unless the track allows skipping. If one does not,
                    // the action returns at once, and rows saved earlier in the loop stay saved.
                    // For example, with steps 1, 2 and 3, only the signature at step 3 runs this
                    // check.
                    if (requestTypes.SendEmailNotification)
                    {
                        var getMedicalInsuranceresponse = await _apiWorkFlowService.GetMedicalInsuranceRequest(model.MasterRequestCode);
                        var request = getMedicalInsuranceresponse.Response;
                        // Max throws on a request with no signatures, and so does a missing
                        // matching signature on the next line; both are caught as a row error.
                        int maxStepNumber = request.WfMasterRequestsSignatures.Select(x => x.StepNumber).Max();
                        int stepNumber = request.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;
                        var track = trackRepo.GetById(request.TrackCode);
                        if (maxStepNumber == stepNumber && !string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                        {
                            // The track's user types are a comma-separated list of integers. An
                            // entry that is not a number makes int.Parse throw, which counts as a
                            // row error.
                            var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                            foreach (var userType in SendEmailToUserTypes)
                            {
                                var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType);
                                if (targetEmployee == null && !track.SkippSendEmailAfterTrack)
                                {
                                    return Json(new Tuple<bool, string>(false, WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist));
                                }
                            }
                        }
                    }

                    int userId = 0;
                    bool status = false;
                    // The signature is stamped with the client's local time, its Hijri form, the
                    // current user and the request type before it is sent.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime,
                        DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWorkFlowService.SaveSignature(model);
                    // The returned integer is kept as a user code for the mail sent later.
                    // IsSucceded decides whether this row counts as saved.
                    userId = response.Response;
                    status = response.IsSucceded;
                    anySaved |= status;
                    if (status)
                    {
                        // The current user's employee record is the signatory in every mail for
                        // this row.
                        EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, CurrentUser.UserCode);
                        var getRequestResponse = await _apiWorkFlowService.GetMedicalInsuranceRequest(model.MasterRequestCode);
                        var request = getRequestResponse.Response;
                        // The request is reloaded after saving, and parent details are lifted as
                        // in the GET Save, so the mails use current data.
                        if (request != null && request.MainType > 0)
                        {
                            request.MedicalInsuranceRequest = request.ParentRequestNavigation.MedicalInsuranceRequest;
                            request.ParentRequestNavigation = null; //clear val
                        }
                        // Track-level mails go out only when department approval is 1 and the
                        // request type has notifications on. They go first to the track's fixed
                        // address, then to each listed user type that resolves to an employee.
                        if (request.DepartmentApproval == 1 && requestTypes.SendEmailNotification)
                        {
                            var track = trackRepo.GetById(request.TrackCode);
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                // An otherwise empty employee carries only the track's fixed
                                // address as the recipient.
                                EmployeeModel employee = new EmployeeModel();
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, null, null);
                                employee.EMail = track.SendEmailAfterTrack;
                                SendMail(employee, emailTemplateModel, request);
                            }
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var userType in SendEmailToUserTypes)
                                {
                                    var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType);
                                    if (targetEmployee != null)
                                    {
                                        var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee, null);
                                        SendMail(targetEmployee, emailTemplateModel, request);
                                    }

                                }
                            }
                        }

                        // The requester's user id is compared with CreatedBy so that the creator
                        // is not mailed separately when the creator is the requester.
                        var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                        var employeeRequest = empRepository.GetEmpInfoForEmailTemplate(request.EmployeeCode.GetValueOrDefault());

                        // The requester is mailed on every successful save, whatever the
                        // SendEmailNotification setting.
                        var requesterTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest, null);
                        SendMail(employeeRequest, requesterTemplateModel, request);

                        // On a rejection, the creator gets their own mail when notifications are
                        // on and the creator is not the requester.
                        if (model.Approved == (int)RequestSignatureReply.Rejected)
                        {
                            if (!(request.CreatedBy == userEmployeeCode && userEmployeeCode.HasValue) && requestTypes.SendEmailNotification)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request);
                            }
                        }

                        // A non-zero returned user gets the template chosen by
                        // RequestSignatureReply.None. When it is zero, an approval instead
                        // notifies the creator under the same rule used for rejections.
                        if (userId != 0)
                        {
                            var targetEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, userId);
                            var emailTemplateModel = await MailBody(request, (byte)RequestSignatureReply.None, currentEmployee, targetEmployee);
                            SendMail(targetEmployee, emailTemplateModel, request);
                        }
                        else
                        {
                            if (model.Approved == (int)RequestSignatureReply.Approved)
                            {
                                if (!(request.CreatedBy == userEmployeeCode && userEmployeeCode.HasValue) && requestTypes.SendEmailNotification)
                                {
                                    var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, request.CreatedBy);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A save the API reports as unsuccessful is counted the same way as a
                        // thrown exception.
                        anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save  Medical Insurance Register Request Signature Error");
                }
            }


            // if all rows failed and it's only one row selected
            if (anyException && !anySaved)
            {
                // Failure is returned only when errors occurred and no row was saved. If at least
                // one row was saved, the hub is started and success is returned, with a
                // partial-error message when some rows failed. An empty list has neither flag set,
                // so it reaches full success.
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SaveFailed));
            }
            StartWorkFlowHub((RequestType)RequestTypeInt);
            if (anyException)
            {
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            }

            // every thing is success
            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
        }
        #endregion Main Actions

    }
}
