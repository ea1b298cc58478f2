/*
 * Serves the sponsor-request signature screens of the academic workflow: a grid of the current
 * user's signatures, a partial view for signing one request, and single and bulk posts that record
 * approve or reject decisions. Signatures and sponsor requests are read and written through the
 * injected academic API service, whose header is stamped with the sponsor request type in the
 * constructor. Employee, track, request-type and email-template lookups go through repositories
 * built per call from the connection string and current language. After a successful save, each
 * post reloads the request, builds mails with MailBody and sends them with SendMail, so the
 * sponsor details must be lifted from a parent request first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Personal;
using Kendo.Mvc.UI;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using Models.WorkFlow.AcademicDto;
using Models.Base;
using Models.Personal;
using BLL.WorkFlow;
using Models.Common;
using Models.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using BLL.Common;
using ERPWeb.Helper;
using BLL.Base;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class SponserSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// The request type drives the grid filter, the API header, the value given to
        /// SetFactorBeforeSaveSig and the RequestTypeRepository lookup that decides whether
        /// notification mails go out.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.SponserRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWFAcademicService _apiWFAcademicService;

        #region Session Variables
        /// <summary>
        /// Kept in TempData rather than a field because a new controller instance serves each
        /// request; Peek reads the flag without marking it for removal, so it survives later reads,
        /// and a missing entry reads as false.
        /// </summary>
        private bool SponserRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek(nameof(SponserRequestTrackIsOrdered)) ?? false; }
            set { TempData[nameof(SponserRequestTrackIsOrdered)] = value; }
        }
        #endregion

        #region Constructors

        public SponserSignatureController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            // The header is set on the service's integration manager once per controller instance,
            // so every later API call in this class carries the sponsor request type.
            _apiWFAcademicService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        #region Actions

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Each visit to the screen resets the stored ordering flag before the grid loads.
            SponserRequestTrackIsOrdered = false;
            return View();
        }

        public async Task<ActionResult> SponserSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the bound search model, so any values the
            // client posts for them are ignored and the grid only lists this user's sponsor
            // signatures.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>> response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
            var SponserSignaturesList = response.Response;


            // A null response is replaced by an empty paging result, so the grid receives an empty
            // data set instead of a null.
            if (SponserSignaturesList == null)
            {
                SponserSignaturesList = new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(SponserSignaturesList), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // The factory pairs the signature id with its master request id; the request is then
            // loaded by that master request code.
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            WebApiResponse<ApiMasterRequestsModel> getSponserresponse = await _apiWFAcademicService.GetSponser(model.MasterRequestCode);
            ApiMasterRequestsModel request = getSponserresponse.Response;
            if(request !=  null)
            {
                // A request with MainType above zero takes its sponsor details from its parent
                // request, and the parent link is then cleared, so the view and MailBody read
                // AcademicSponser from the request itself.
                if(request.MainType > 0)
                {
                    request.AcademicSponser = request.ParentRequestNavigation.AcademicSponser;
                    request.ParentRequestNavigation = null;
                }
            }
            if (request == null)
            {
                return HttpNotFound();
            }
            // StepNumber comes from the request's own signature with the posted id; when no
            // signature matches, it falls back to 0.
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.Where(p => p.MasterRequestSignatureCode == id).FirstOrDefault();
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeModel = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            ViewBag.RequestModel = request;
            
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsSignatureModel model)
        {
            try
            {
                // Approved 0 means no decision was chosen and nothing is saved; the mail templates
                // treat 1 as approval and 2 as rejection.
                if (model.Approved != 0)
                {
                    // The client's local time is derived from UTC and also converted to a Hijri
                    // date string; both are stamped on the signature together with the signing
                    // user and request type before saving.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    DateTime clientDate = clientDateTime;
                    string hijriDate = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.SetFactorBeforeSaveSig(clientDate, hijriDate, CurrentUser.UserCode, RequestTypeInt);

                    WebApiResponse<int> response = await _apiWFAcademicService.SaveSignature(model);
                    // A nonzero value in the save response is treated as the user id of the next
                    // recipient, who is sent the pending-signature mail further down.
                    int userId = response.Response;

                    bool status = false;
                    string message;

                    if (response.IsSucceded)
                    {
                        EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                        EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, CurrentUser.UserCode, "", "");
                        WebApiResponse<ApiMasterRequestsModel> getSponserresponse = await _apiWFAcademicService.GetSponser(model.MasterRequestCode);
                        // to get sponser request data after signture step
                        ApiMasterRequestsModel request = getSponserresponse.Response;
                        
                        RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                        RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                        if (request != null)
                        {
                            if (request.MainType > 0)
                            {
                                request.AcademicSponser = request.ParentRequestNavigation.AcademicSponser;
                                request.ParentRequestNavigation = null;
                            }
                        }
                        // The requester's user id is compared with the request's CreatedBy below,
                        // so creators who raised the request for themselves get no separate
                        // creator mail.
                        int? userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                        // The requesting employee receives the approved or rejected mail, chosen
                        // by model.Approved, only when the request type has SendEmailNotification
                        // set.
                        if (requestTypes.SendEmailNotification)
                        {
                            EmployeeModel employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                            SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                        }

                        #region Send Email Notification From Track
                        // Track-level mails depend only on DepartmentApproval being 1 and the
                        // track settings, not on the request type's SendEmailNotification flag.
                        if (request.DepartmentApproval == 1)
                        {
                            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                            TrackModel track = trackRepo.GetById(request.TrackCode);
                            #region SendEmailAfterSignature
                            // SendEmailAfterTrack is used directly as a recipient address on an
                            // otherwise empty employee, and MailBody gets no receiver, so the
                            // receiver name fields render empty.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                EmployeeModel employee = new EmployeeModel() { EMail = track.SendEmailAfterTrack};
                                EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, null);
                                SendMail(employee, emailTemplateModel, request.TrackCode);
                            }
                            #endregion
                            #region SendEmailAfterSignatureToUserTypes
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // The setting is a comma-separated list of user type numbers, for
                                // example "3,5" becomes [3, 5], and each type is resolved to an
                                // employee relative to the requester; a non-numeric entry makes
                                // int.Parse throw, which ends in the catch below.
                                List<int> SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (int userType in SendEmailToUserTypes)
                                {
                                    EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType, null, "", "");
                                    EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee ,targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                }
                            }
                            #endregion
                        }
                        #endregion

                        // On rejection (Approved 2) the creator is told as well, provided the
                        // creator's account differs from the requester's.
                        if (model.Approved == 2 && userEmployeeCode != null && request.CreatedBy != userEmployeeCode && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, request.CreatedBy, "", "");
                            EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }
                        // With Approved 1 and a returned user id of 57, the requester gets the
                        // approval mail and user 57 the pending mail, while the creator gets
                        // nothing; with a returned id of 0 the else branch sends the approval to
                        // the creator instead.
                        if (userId != 0 && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, userId, "", "");
                            EmailTemplateModel emailTemplateModel = await MailBody(request, 0, currentEmployee, targetEmployee);
                            SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                        }
                        else
                        {
                            if (model.Approved == 1 && userEmployeeCode != null && request.CreatedBy != userEmployeeCode && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, request.CreatedBy, "", "");
                                EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                        }
                        status = true;
                        message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        status = false;
                        message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                    }
                    return Json(new { status, message });
                }
                return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.SelectAnotherOption });
            }
            catch (Exception ex)
            {
                // Any failure, including one after the signature was already saved and some mails
                // sent, is logged and answered with the general error below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Sponser Request Signature Error");
            }
            return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            
        }
        /// <summary>
        /// Wraps the single recipient in a list and sends the already rendered subject and body
        /// under the sponsor request type and the given track.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {
            List<EmployeeModel> employeeList = new List<EmployeeModel> { employee };
            SendMailWithEmbeddedImageWFAcademic(RequestTypeEnum, trackId, employeeList, null, null, emailTemplate.Subject, emailTemplate.Body);
        }

        /// <summary>
        /// Picks a template by decision code (0 pending, 1 approved, 2 rejected) and the
        /// requester's level code, fills the sponsor and employee fields, renders the body and
        /// appends to the subject. Any other code leaves the blank template created here.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case 0://new request
                    // A requester with no level code falls back to the default level value of 0
                    // when the template is looked up.
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.SponserSignaturePending, employee.LevelCode ?? default, null);
                    break;
                case 1://assume request
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.SponserApproved, employee.LevelCode ?? default, null);
                    break;
                case 2://reject request
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.SponserRejected, employee.LevelCode ?? default, null);
                    break;
            }
            SponserRequestFields templateFields = new SponserRequestFields();
            // The fund status names come from the API only when the sponsor has a fund status
            // code; otherwise both language fields are empty strings.
            if (model.AcademicSponser.FundStatusCode != null)
            {
                WebApiResponse<AcademicFundStatusModel> response = await _apiWFAcademicService.GetAcademicFundStatus(model.AcademicSponser.FundStatusCode);
                var fundStatus = response.Response;
                templateFields.FundStatusEn = fundStatus.Name;
                templateFields.FundStatusAr = fundStatus.Arabic_Name;
            }
            else
            {
                templateFields.FundStatusEn = string.Empty;
                templateFields.FundStatusAr = string.Empty;
            }
            if (model.AcademicSponser.StartDate != null)
            {
                // Start and end dates are written as yyyy-MM-dd, and a missing date becomes an
                // empty string rather than a default date.
                templateFields.StartDate = model.AcademicSponser.StartDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            }
            else
            {
                templateFields.StartDate = string.Empty;
            }
            if (model.AcademicSponser.EndDate != null)
            {
                templateFields.EndDate = model.AcademicSponser.EndDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            }
            else
            {
                templateFields.EndDate = string.Empty;
            }
            templateFields.ProjectTitle = model.AcademicSponser.ProjectTitle;
            templateFields.AgencyTitle = model.AcademicSponser.AgencyTitle;
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            // A null signatory or receiver gives empty name fields instead of an exception; the
            // track address mail relies on this for its receiver.
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            // The body is treated as a Razor template with the filled fields as its model, so
            // placeholders in the stored template must match the property names of
            // SponserRequestFields.
            emailTemplate.Body = ExtentionMethods.RazorParse(emailTemplate.Body, templateFields);
            // With an append code for the English name, a subject of "Request approved" becomes
            // "Request approved" plus a space and the requester's English name; an unknown code
            // still adds the trailing space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedText = string.Empty;
                switch (emailTemplate.SubjectAppendCode)
                {
                    case (byte)SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case (byte)SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                    default:
                        break;
                }
                emailTemplate.Subject += " " + appendedText;
            }
            return emailTemplate;
        }
        /// <summary>
        /// The JsonFilter binds the posted JSON array to the list parameter.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // anyException records any item that failed or threw and anySaved any item the API
            // accepted; together they choose one of three replies after the loop.
            bool anyException = false;
            bool anySaved = false;
            // Each item is saved and mailed on its own, so one failing item is logged and the loop
            // moves on to the rest.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Items with Approved 0 are skipped without counting as failures, so a list of
                    // only such items, or an empty list, still reports SaveSuccess.
                    if (model.Approved != 0)
                    {
                        int userId = 0;
                        bool status = false;

                        DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        DateTime clientDate = clientDateTime;
                        string hijriDate = DateUtilities.ConvertDateToHijri(clientDateTime);
                        model.SetFactorBeforeSaveSig(clientDate, hijriDate, CurrentUser.UserCode, RequestTypeInt);

                        WebApiResponse<int> response = await _apiWFAcademicService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // Unlike the single save, the bulk path sends no track-level
                        // DepartmentApproval mails; only the requester, creator and next-user
                        // mails follow.
                        anySaved |= status;

                        if (status)
                        {
                            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, CurrentUser.UserCode, "", "");

                            WebApiResponse<ApiMasterRequestsModel> getRequestResponse = await _apiWFAcademicService.GetSponser(model.MasterRequestCode);
                            ApiMasterRequestsModel request = getRequestResponse.Response;
                            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                            if (request != null)
                            {
                                if (request.MainType > 0)
                                {
                                    request.AcademicSponser = request.ParentRequestNavigation.AcademicSponser;
                                    request.ParentRequestNavigation = null;
                                }
                            }
                            // In bulk mode the requester mail goes to the requesting employee, and
                            // only when SendEmailNotification is set, as in the single save.
                            int? userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                            EmployeeModel employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            #region Send Email Notification
                            if (requestTypes.SendEmailNotification)
                            {
                                EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }
                            // As in the single save, these creator mails go only when the
                            // creator's account differs from the requester's and the
                            // notification setting is on.
                            if (model.Approved == 2 && userEmployeeCode != null && request.CreatedBy != userEmployeeCode && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, request.CreatedBy, "", "");
                                EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                            // The same rule as the single save holds: a returned user id gets the
                            // pending mail, and only with no returned id does an approval go to
                            // the creator.
                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, userId, "", "");
                                EmailTemplateModel emailTemplateModel = await MailBody(request, 0, currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            else
                            {
                                if (model.Approved == 1 && userEmployeeCode != null && request.CreatedBy != userEmployeeCode && requestTypes.SendEmailNotification)
                                {
                                    EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, request.CreatedBy, "", "");
                                    EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            // A save the API rejects counts as a failure without stopping the
                            // remaining items.
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception after a successful save sets both flags, so that item counts
                    // toward the partial-success reply.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Sponser Request Signature Error");
                }
            }
            // For example, three items where one saves and two fail give status true with the
            // partial-success message, while three failures give status false with SaveFailed.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.SaveFailed });
            }
            else if (anyException)
            {
                return Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithErrorinSomeRows });

            }
            return Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess });
        }
        #endregion

    }
}
