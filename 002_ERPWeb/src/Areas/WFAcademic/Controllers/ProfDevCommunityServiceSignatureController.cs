/*
 * Handles the signing of professional-development community-service workflow requests through a
 * grid of pending signatures, a signing dialog, and single and batch save actions. Every call to
 * the academic workflow API runs under the request type fixed in the constants. Each save sends
 * the signature first. Only when the API reports success does it reload the request and send
 * notification mails, which MailBody builds and SendMail delivers. For requests with a positive
 * MainType, the service details are copied from the parent request before use, so the dialog and
 * the mail templates always read them from the request itself.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class ProfDevCommunityServiceSignatureController : ERPWeb.Areas.WorkFlow.Controllers.WorkFlowBaseController
    {
        /// <summary>
        /// Every API call, template lookup and mail in this controller is tied to this single
        /// request type, through its int form.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.Profdevelopment;
        const int RequestTypeInt = (int)RequestTypeEnum;
        /// <summary>
        /// The injected service is shared by all actions; its integration manager carries the
        /// header data set in the constructor.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;
        public ProfDevCommunityServiceSignatureController(IApiWFAcademicService apiWFAcademicService)
        {           
            _apiWFAcademicService = apiWFAcademicService;
            // The header is set on the injected service's integration manager, so any later API
            // call through this service carries the request type.
            _apiWFAcademicService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Supplies the grid's pending signatures for the current user and converts the Kendo
        /// paging request to and from the API's paging types.
        /// </summary>
        public async Task<ActionResult> ProfDevCommunityServiceSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These three fields are overwritten here, so whatever the client sent for user,
            // request type or paging is replaced by the session user, the fixed type and the
            // grid's request.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
            // A null API response becomes an empty paging result, so the grid gets an empty list
            // instead of an error.
            var ProfDevCommunityServiceSignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult<ApiMasterRequestsSignatureModel>(ProfDevCommunityServiceSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // Builds the dialog model from the signature id and request id; its MasterRequestCode
            // is then used to load the request.
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getProfDevCommunityServiceresponse = await _apiWFAcademicService.GetProfDevCommunityService(model.MasterRequestCode);
            var request = getProfDevCommunityServiceresponse.Response;
            // When MainType is positive, the service details live on the parent request. They are
            // copied onto this request and the parent link is cleared, so the view and later code
            // read one place.
            if(request != null && request.MainType > 0)
            {
                request.AcademicProfessionalDevelopmentCommunityService = request.ParentRequestNavigation.AcademicProfessionalDevelopmentCommunityService;
                request.ParentRequestNavigation = null;
            }
            // StepNumber is taken from the signature row whose code equals id, and is 0 when the
            // request has no such row.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            // The employee lookup uses the requester's EmployeeCode, or 0 when it is null.
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeModel = empRepository.GetEmployeeInfo(request.EmployeeCode ?? 0);

            ViewBag.RequestModel = request;
            return PartialView(model);
        }

        /// <summary>
        /// Saves one signature and, if the API accepts it, sends the notification mails; it always
        /// answers with JSON holding a status and a message.
        /// </summary>
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsSignatureModel model)
        {
            try
            {
                // A reply of None is not saved and returns the SelectAnotherOption message.
                if (model.Approved != (byte)RequestSignatureReply.None)
                {
                    int userId = 0;
                    var status = false;
                    // The client-local time is stored both as given and converted to Hijri,
                    // together with the signing user and the request type.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    // SaveSignature returns success in IsSucceded and a user code in Response; a
                    // non-zero code gets its own mail further down.
                    var response = await _apiWFAcademicService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    if (status)
                    {
                        EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                        EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.Employee, (byte)UserTypes.Employee, CurrentUser.UserCode);


                        // The request is loaded again after the save, so the mails use its current
                        // state.
                        var getProfDevCommunityServiceresponse = await _apiWFAcademicService.GetProfDevCommunityService(model.MasterRequestCode);
                        var request = getProfDevCommunityServiceresponse.Response;
                        RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                        RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                        if (request != null && request.MainType > 0)
                        {
                            request.AcademicProfessionalDevelopmentCommunityService = request.ParentRequestNavigation.AcademicProfessionalDevelopmentCommunityService;
                            request.ParentRequestNavigation = null;
                        }

                        // Track mails are sent only when DepartmentApproval equals 1. One goes to
                        // the fixed address list on the track, and one to each user type listed on
                        // it.
                        if (request.DepartmentApproval == 1)
                        {
                            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                            TrackModel track = trackRepo.GetById(request.TrackCode);
                            // The track's address string is set as the EMail of a blank
                            // EmployeeModel, so the mail goes there with no receiver name in the
                            // template.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                EmployeeModel employee = new EmployeeModel();
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, null);
                                employee.EMail = track.SendEmailAfterTrack;
                                SendMail(employee, emailTemplateModel, request.TrackCode);
                            }
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // The list is comma-separated integers; for example "3,5" gives
                                // user types 3 and 5. A non-numeric entry makes int.Parse throw,
                                // which lands in the outer catch.
                                List<int> SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (int userType in SendEmailToUserTypes)
                                {
                                    // Each target is looked up by the requester's employee code
                                    // and the user type, and the result is used as receiver name
                                    // and recipient.
                                    EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode ?? 0, userType, null);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }

                        // The requester's user id is compared with CreatedBy below, so the creator
                        // gets no second mail when the creator is the requester.
                        var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode ?? 0);

                        // When the request type has notifications on, the requester is mailed with
                        // the template matching the reply.
                        if (requestTypes.SendEmailNotification)
                        {
                            EmployeeModel employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode ?? 0);
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                            SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                        }

                        // On a rejection the creator is mailed too, but only if the creator is not
                        // the requester's own user.
                        if (model.Approved == (byte)RequestSignatureReply.Rejected && request.CreatedBy != userEmployeeCode && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel creatorUser = empRepository.GetEmployeeByUserType((int)UserTypes.Employee, (byte)UserTypes.Employee, request.CreatedBy);
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }

                        // A non-zero user code from the save is mailed with the None template.
                        // Only when there is no such code does an approval mail the creator, again
                        // only if the creator differs from the requester's user.
                        if (userId != 0 && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.Employee, (byte)UserTypes.Employee, userId);
                            // The template task is started here and awaited inside the SendMail
                            // argument list, so the mail still waits for the finished template.
                            var emailTemplateModel = MailBody(request, 0, currentEmployee, targetEmployee);
                            SendMail(targetEmployee, await emailTemplateModel, request.TrackCode);
                        }
                        else if (model.Approved == (byte)RequestSignatureReply.Approved && request.CreatedBy != userEmployeeCode && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel creatorUser = empRepository.GetEmployeeByUserType((int)UserTypes.Employee, (byte)UserTypes.Employee, request.CreatedBy);
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }

                        // Success is returned only after every mail step has run; an exception in
                        // any of them goes to the catch below, even though the signature is
                        // already saved.
                        return Json(new { status = true, message = ValidationMessageRes.SaveSuccess });
                    }

                    // Reached when the API does not report success; nothing has been mailed in
                    // that case.
                    return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
                }

                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });
            }
            catch (Exception ex)
            {
                // The exception text is only logged; the caller gets the general error message
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Research Profile Request Signature Error");
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Sends to one recipient by wrapping it in a single-item list for the shared sender, along
        /// with this request type and the given track.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {
            var lstEmp = new List<EmployeeModel> { employee };

            SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, trackId, lstEmp, null, null, emailTemplate.Subject, emailTemplate.Body);
        }

        /// <summary>
        /// Builds the subject and body for one mail. The template is chosen by the reply byte and
        /// the requester's level, and the body is filled from the request, the requester, the
        /// signer and the receiver.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The requester's details fill the name, department, section and position fields; a
            // null EmployeeCode is looked up as 0.
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());

            // Email Template
            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            // None, Approved and Rejected each pick their own template id. Any other byte leaves
            // the new, empty template in place.
            switch (emptype)
            {
                case (byte)RequestSignatureReply.None:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(192, employee.LevelCode.GetValueOrDefault());

                    break;
                case (byte)RequestSignatureReply.Approved:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(193, employee.LevelCode.GetValueOrDefault());

                    break;
                case (byte)RequestSignatureReply.Rejected:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(194, employee.LevelCode.GetValueOrDefault());

                    break;
            }

            var templateFields = new ProfDevCommunityServiceFields();
            // Service type names come from the navigation object when a code is set; otherwise
            // both languages get empty strings.
            if(model.AcademicProfessionalDevelopmentCommunityService.ServiceTypeCode != null)
            {
                templateFields.ServiceTypeAr = model.AcademicProfessionalDevelopmentCommunityService.ServiceTypeCodeNavigation.Arabic_Name;
                templateFields.ServiceTypeEn = model.AcademicProfessionalDevelopmentCommunityService.ServiceTypeCodeNavigation.Name;
            }
            else
            {
                templateFields.ServiceTypeAr = string.Empty;
                templateFields.ServiceTypeEn = string.Empty;
            }
            // The partner names need an extra API call by PartnerCode; with no code set, both are
            // empty.
            if (model.AcademicProfessionalDevelopmentCommunityService.PartnerCode != null)
            {
                WebApiResponse<AcademicPartenerModel> responsePartner = await _apiWFAcademicService.GetAcademicPartener(model.AcademicProfessionalDevelopmentCommunityService.PartnerCode);
                var partner = responsePartner.Response;
                templateFields.PartnerAr = partner.Arabic_Name;
                templateFields.PartnerEn = partner.Name;
            }
            else
            {
                templateFields.PartnerAr = string.Empty;
                templateFields.PartnerEn = string.Empty;
            }
            templateFields.TotalBudget = model.AcademicProfessionalDevelopmentCommunityService.TotalBudget;
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // A null RequestDate becomes DateTime's default, so the field reads "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name; // Employee who Approved this request
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name; // Employee who receive the Email
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            // The body is a Razor template, rendered with the fields object as its model.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // When SubjectAppendCode is set, the requester's Arabic or English name is appended
            // after a space. For example, subject "Request" with the English option becomes
            // "Request" plus a space and the English name. Any other code appends only the space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedText = string.Empty;

                switch (emailTemplate.SubjectAppendCode.Value)
                {
                    case (byte)SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case (byte)SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Saves a list of signatures posted as JSON, one at a time. It sends the same requester,
        /// creator and user-code mails as the single save, without the track mails, and reports one
        /// combined result.
        /// </summary>
        [HttpPost, SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // anyException is set by a rejected save or by a thrown exception; anySaved is set by
            // any accepted save. Together they choose among the three responses.
            bool anyException = false;
            bool anySaved = false;
            // Each row has its own try block, so a failure on one row does not stop the rows after
            // it.
            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    // Rows with a None reply are skipped without touching either flag, so a list
                    // made only of None rows reports plain success.
                    if (model.Approved != (byte)RequestSignatureReply.None)
                    {
                        int userId = 0;
                        var status = false;
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                        var response = await _apiWFAcademicService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // The OR keeps anySaved true once any row has been accepted.
                        anySaved |= status;
                        if (status)
                        {
                            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.Employee, (byte)UserTypes.Employee, CurrentUser.UserCode);

                            // The request is loaded after the save, as in the single save, and its
                            // service details are moved from the parent when MainType is positive.
                            var getHrRequestResponse = await _apiWFAcademicService.GetProfDevCommunityService(model.MasterRequestCode);
                            var request = getHrRequestResponse.Response;
                            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                            if (request != null && request.MainType > 0)
                            {
                                request.AcademicProfessionalDevelopmentCommunityService = request.ParentRequestNavigation.AcademicProfessionalDevelopmentCommunityService;
                                request.ParentRequestNavigation = null;
                            }
                            // The batch path mails the requester when SendEmailNotification is set,
                            // as the single save, and on a Return the creator gets a
                            // separate mail below when the creator is not the requester.
                            var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode ?? 0);
                            // The requester's short info is loaded for every saved row, even when
                            // notifications are off.
                            EmployeeModel employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode ?? 0);
                            if (requestTypes.SendEmailNotification)
                            {
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }

                            if (model.Approved == (byte)RequestSignatureReply.Rejected && request.CreatedBy != userEmployeeCode && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel creatorUser = empRepository.GetEmployeeByUserType((int)UserTypes.Employee, (byte)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }

                            // A non-zero user code from the save is mailed with the None template;
                            // otherwise an approval mails the creator when the creator is not the
                            // requester's user.
                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.Employee, (byte)UserTypes.Employee, userId);
                                var emailTemplateModel = await MailBody(request, (byte)RequestSignatureReply.None, currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            else if (model.Approved == (byte)RequestSignatureReply.Approved && request.CreatedBy != userEmployeeCode && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel creatorUser = empRepository.GetEmployeeByUserType((int)UserTypes.Employee, (byte)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                        }
                        else
                        {
                            // The API did not accept this row, so it counts as a failure just like
                            // a thrown exception.
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception after a successful save leaves both flags set, so the row
                    // counts as saved and also as failed.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Research Profile Request Signature Error");
                }
            }

            // A failure with no row saved is reported as a plain failure. With some rows saved,
            // status stays true so the grid treats the save as done but warns that some rows failed.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
            }
            else if (anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
            }
            else
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccess });
            }

        }

    }
}
