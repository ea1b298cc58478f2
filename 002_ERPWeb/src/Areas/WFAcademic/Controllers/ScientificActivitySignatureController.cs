/*
 * Serves the approval screens for academic research profile requests of the scientific activity
 * kind. A Kendo grid lists the signature rows fetched for the current user, and a partial view
 * shows one request for signing. Two POST actions store one signature or a list of them. Every
 * call goes through the injected academic workflow API service, whose integration header the
 * constructor fixes to this request type before any action runs. After a signature is stored, the
 * request is fetched again, and the notification emails are chosen from the reply, the next signer
 * the save returned, the request type settings and, for the single save, the track settings.
 * MailBody picks and fills a template and SendMail hands it to the base class mailer; both save
 * paths share them.
 */
#region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using BLL.Personal;
    using BLL.WorkFlow;
    using BLL.Common;
    using ERPWeb.Helper;
    using Kendo.Mvc.UI;
    using Models.Base;
    using Models.Base.Resources;
    using Models.Common;
    using Models.Personal;
    using Models.WorkFlow;
    using Models.WorkFlow.ApiDto;
    using Models.WorkFlow.AcademicDto;
    using SST.Integration.Dto;
    using static BLL.Base.LogInterface;

#endregion


    namespace ERPWeb.Areas.WFAcademic.Controllers
    {
    using Models = global::Models;
        public class ScientificActivitySignatureController : WorkFlow.Controllers.WorkFlowBaseController
        {
            /// <summary>
            /// The fixed request type is used in four places: the API header, the grid filter, the
            /// signature stamp and the request type settings lookup. RequestTypeInt is its numeric
            /// form for the calls that take an int.
            /// </summary>
            private const RequestType RequestTypeEnum = RequestType.AcademicResearchProfileApproval;
            private const int RequestTypeInt = (int)RequestTypeEnum;
            /// <summary>
            /// A single service instance serves every action in this controller, for reads,
            /// signature saves and request lookups.
            /// </summary>
            private readonly IApiWFAcademicService _apiWFAcademicService;

            /// <summary>
            /// The service arrives through constructor injection, so the controller relies on the
            /// dependency resolver being set up to supply an IApiWFAcademicService.
            /// </summary>
            public ScientificActivitySignatureController(IApiWFAcademicService apiWFAcademicService)
            {
                _apiWFAcademicService = apiWFAcademicService;
                
                // Setting the header here, before any action runs, makes every later API call from
                // this controller carry this request type.
                _apiWFAcademicService._integrationManager.HeaderData = 
                    HeaderData.CreateHeaderData(RequestTypeInt);
            }

            /// <summary>
            ///     Build index
            /// </summary>
            /// <returns></returns>
            [Audit]
            [SSTAuthorizationActionFilterBefore]
            public ActionResult Index()
            {
                return View();
            }

            /// <summary>
            ///     Read data requests in grid
            /// </summary>
            /// <param name="request"></param>
            /// <param name="searchModel"></param>
            /// <returns></returns>
            public async Task<ActionResult> ScientificActivitySignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
            {
                // Values the client sent for user and request type are overwritten, so the grid
                // can only ask for the current user's rows of this request type.
                searchModel.SrchUserId = CurrentUser.UserCode;
                searchModel.SrchRequestType = RequestTypeInt;
                // The grid's page request is translated into the API's paging form;
                // ConvertPagingResultToDataSourceResult turns the result back for the grid.
                searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

                // The API filters by the search model filled above, so paging and any other search
                // fields from the grid pass through unchanged.
                var response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
                // A missing Response becomes an empty paging result, so the grid receives zero
                // rows rather than a null.
                var ScientificActivitySignaturesList = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();

                // AllowGet is needed because MVC refuses to return JSON to a GET request without
                // it.
                return Json(ConvertPagingResultToDataSourceResult(ScientificActivitySignaturesList),
                    JsonRequestBehavior.AllowGet);
            }

            /// <summary>
            ///     Build the signature view of a request
            /// </summary>
            /// <param name="id"></param>
            /// <param name="requestId"></param>
            /// <returns></returns>
            [SSTAuthorizationActionFilterBefore]
            public async Task<ActionResult> Save(int id, int requestId) 
            {
                // Create new model
                var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
                // Loads the full request by the MasterRequestCode of the model that CreateFactory
                // built from id and requestId.
                var getScientificActivityresponse = await _apiWFAcademicService.GetScientificActivity(model.MasterRequestCode);
                var request = getScientificActivityresponse.Response;

                                // When MainType is above zero, the activity details are taken from
                                // the parent request. They are copied onto this request and the
                                // parent link is set to null, so the view and the email templates
                                // read AcademicScientificActivity from one place.
                                if (request != null && request.MainType > 0)
                {

                    request.AcademicScientificActivity = request.ParentRequestNavigation.AcademicScientificActivity;
                    request.ParentRequestNavigation = null;
                }

                // Finds the signature row whose code equals the id passed in; when no row matches,
                // StepNumber falls back to 0.
                var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
                model.StepNumber = signature?.StepNumber ?? 0;

                // View bag parameters 
                ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

                // Owner details come from the local database by EmployeeCode; a null code is
                // looked up as 0 through GetValueOrDefault.
                var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var requestingEmployee = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
                ViewBag.EmployeeModel = requestingEmployee;
                ViewBag.RequestModel = request;
                // The partial view receives the new signature model, while the request and the
                // owner's details travel in ViewBag.
                return PartialView(model);
            }

            // Save after make a signature
            [HttpPost]
            [SSTAuthorizationActionFilterBefore]
            public async Task<ActionResult> Save(ApiMasterRequestsSignatureModel model)
            {
                // Any exception below ends in the logged GeneralError reply. This includes
                // exceptions thrown while sending emails after SaveSignature has already reported
                // success.
                try
                {
                    // A reply of 0 means no choice was made, so nothing is saved and the client is
                    // asked to select another option.
                    if (model.Approved != 0) //or Actions
                    {
                        // The client's local time and its Hijri form are passed to
                        // SetFactorBeforeSaveSig together with the signing user and the request
                        // type before the save.
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime),
                            CurrentUser.UserCode, RequestTypeInt);
                        
                        // Default userID will be zero to send email to request owner
                        var response = await _apiWFAcademicService.SaveSignature(model);
                        // Response is read as a user id. A non-zero value sends the pending
                        // template to that user below; 0 lets an approval fall through to the
                        // creator email.
                        var userId = response.Response;
                        var status = false;
                        string message;
                        if (response.IsSucceded)
                        {
                            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            // currentEmployee is the signer, found by the logged-in user's code;
                            // it fills the signatory names in every template sent below.
                            var currentEmployee = empRepository.GetEmployeeByUserType(0,
                                (int) UserTypes.Employee, CurrentUser.UserCode);
                            //call API to get current request
                            var getScientificActivityresponse = await _apiWFAcademicService.GetScientificActivity(model.MasterRequestCode);
                            // The request is fetched again after the save, so DepartmentApproval
                            // and the other fields read below reflect the new signature.
                            var request = getScientificActivityresponse.Response;
                            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            // SendEmailNotification from these settings gates the owner, reject,
                            // next-step and creator emails, but not the track emails.
                            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                            if (request != null && request.MainType > 0)
                            {
                                request.AcademicScientificActivity = request.ParentRequestNavigation.AcademicScientificActivity;
                                request.ParentRequestNavigation = null;
                            }
                            // This is the owner's user id. It is compared with CreatedBy so the
                            // creator is not mailed twice when the creator is the owner, and it
                            // may have no value.
                            var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());

                            // sending email to request owner
                            if (requestTypes.SendEmailNotification)
                            {
                                var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                                // The owner receives the template that matches the reply and is
                                // named as receiver in it.
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }
                            // Track emails go out only when the refreshed request's
                            // DepartmentApproval equals Approved, and they ignore
                            // SendEmailNotification.
                            if (request.DepartmentApproval == (byte)RequestSignatureReply.Approved)
                            {
                                var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                                // The track is looked up by the request's TrackCode to read its
                                // two after-track email settings.
                                var track = trackRepo.GetById(request.TrackCode);
                                // sending email to the address configured after the track
                                if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                                {
                                    // A bare EmployeeModel carries only the configured address;
                                    // the receiver name in the template stays empty because null
                                    // is passed as receiver.
                                    var employee = new EmployeeModel {EMail = track.SendEmailAfterTrack};
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, null);
                                    SendMail(employee, emailTemplateModel, request.TrackCode);
                                }

                                // sending email to the user types configured after the track
                                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                                {
                                    // The setting is a comma-separated list of user type numbers.
                                    // For example, "2,5" gives two lookups and two emails. A
                                    // non-numeric entry makes int.Parse throw, which ends in the
                                    // GeneralError reply although the save already succeeded.
                                    var SendEmailToUserTypes =
                                        track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                    foreach (var userType in SendEmailToUserTypes)
                                    {
                                        // Each user type is resolved against the request owner's
                                        // employee code, and one email is sent per type.
                                        var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(),
                                            userType);
                                        // Each receiver gets its own rendered template, since the
                                        // receiver name differs per user type.
                                        var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee);
                                        SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                    }
                                }
                            }

                            // Sending email when response is Reject Request.
                            if (model.Approved == (int)RequestSignatureReply.Rejected && requestTypes.SendEmailNotification && ((userEmployeeCode.HasValue && request.CreatedBy != userEmployeeCode.Value) || (!userEmployeeCode.HasValue)) )
                            {
                                // On rejection the creator is mailed only when the creator is not
                                // the owner's user, or when the owner has no user id. For example,
                                // owner user 15 with CreatedBy 15 skips this email because the
                                // owner was already mailed, while CreatedBy 22 sends it.
                                var creatorUser =
                                    empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                // The creator is named as receiver, while the template itself is
                                // still chosen by the owner's level.
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                            // sending email with next step information to the next expected user
                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                // The next signer is looked up by the user id the save returned.
                                var targetEmployee =
                                    empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                                // RequestSignatureReply.None is passed so the next signer gets the
                                // pending template, whatever the reply was.
                                var emailTemplateModel = await MailBody(request, (int)RequestSignatureReply.None, currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            // sending email to creator user when create a request
                            else if (model.Approved == (int)RequestSignatureReply.Approved && requestTypes.SendEmailNotification && ( (userEmployeeCode.HasValue && request.CreatedBy != userEmployeeCode.Value) || (!userEmployeeCode.HasValue)) )
                            {
                                // This branch is reached only when the save returned no next
                                // signer (userId 0) and the reply is Approved; it uses the same
                                // creator rule as the rejection case.
                                var creatorUser =
                                    empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request,model.Approved , currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                            status = true;
                            message = ValidationMessageRes.SaveSuccess;
                        }
                        else
                        {
                            // When the API refuses the signature, no email of any kind is sent and
                            // the client gets SaveFailed.
                            status = false;
                            message =  ValidationMessageRes.SaveFailed;
                        }

                        return Json(new {Status = status, Message = message});
                    }

                    return Json(new {Status = false, Message = ValidationMessageRes.SelectAnotherOption});
                }
                catch (Exception ex)
                {
                    // The log entry carries the full exception text; the client only receives the
                    // GeneralError message.
                    WriteLog(ex.ToString(), LogCategory.Exception, "Save Research Profile Request Signature Error");
                }
                return Json(new {Status = false, Message = ValidationMessageRes.GeneralError});
            }

            // Send email to the specific user
            private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
            {
                // The mailer takes a list, so the single receiver is wrapped in one; the request
                // type passed is the same one this controller serves.
                var empList = new List<EmployeeModel> {employee};
                SendMailWithEmbeddedImageWFAcademic(RequestType.AcademicResearchProfileApproval, trackId, empList, null, null, emailTemplate.Subject,
                    emailTemplate.Body);
            }

            // Preare email body dynamically
            private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser)
            {
                // The template and most fields come from the request owner, not the receiver: the
                // owner's LevelCode picks the template variant and the owner's details fill the
                // body.
                var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // Get Employee
                var employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
                var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
                var emailTemplate = new EmailTemplateModel();
                // The reply picks the template: None gives the pending one used for next signers,
                // while Approved and Rejected get their own. Any other value keeps the blank model
                // created above.
                switch (emptype)
                {
                    case (int)RequestSignatureReply.None:
                        emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.ScientificActivitySignaturePending, employee.LevelCode);
                        break;
                    case (int) RequestSignatureReply.Approved:
                        emailTemplate =
                            emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.ScientificActivityApproved, employee.LevelCode);
                        break;
                    case (int) RequestSignatureReply.Rejected:
                        emailTemplate =
                            emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.ScientificActivityRejected, employee.LevelCode);
                        break;
                }
                // Each lookup field is filled from its navigation only when its code has a value;
                // otherwise both languages get empty text.
                var templateFields = new ScientificActivityRequestFields();
                if (model.AcademicScientificActivity.ScientificActivityTypeCode.HasValue)
                {
                    templateFields.ScientificActivityTypeAr = model.AcademicScientificActivity.ScientificActivityTypeCodeNavigation.Arabic_Name;
                    templateFields.ScientificActivityTypeEn = model.AcademicScientificActivity.ScientificActivityTypeCodeNavigation.Name;

                }
                else
                {
                    templateFields.ScientificActivityTypeAr = string.Empty;
                    templateFields.ScientificActivityTypeEn = string.Empty;
                }
                if (model.AcademicScientificActivity.BeneficiaryTypeCode.HasValue)
                {
                    templateFields.BeneficiaryTypeAr = model.AcademicScientificActivity.BeneficiaryTypeCodeNavigation.Arabic_Name;
                    templateFields.BeneficiaryTypeEn = model.AcademicScientificActivity.BeneficiaryTypeCodeNavigation.Name;
                }
                else
                {
                    templateFields.BeneficiaryTypeAr = string.Empty;
                    templateFields.BeneficiaryTypeEn = string.Empty;
                }
                if (model.AcademicScientificActivity.EventLocationType.HasValue)
                {
                    templateFields.EventLocationTypeAr = model.AcademicScientificActivity.EventLocationTypeNavigation.Arabic_Name;
                    templateFields.EventLocationTypeEn = model.AcademicScientificActivity.EventLocationTypeNavigation.Name;
                }
                else
                {
                    templateFields.EventLocationTypeAr = string.Empty;
                    templateFields.EventLocationTypeEn = string.Empty;
                }

                // These owner fields come from GetEmpInfoForEmailTemplate, looked up above by the
                // request's EmployeeCode.
                templateFields.EmployeeName = employee.English_Name;
                templateFields.EmployeeNameAr = employee.Arabic_Name;
                templateFields.DepartmentName = employee.DepartmentName;
                templateFields.DepartmentNameAr = employee.DepartmentNameAr;
                templateFields.SectionName = employee.SectionName;
                templateFields.SectionNameAr = employee.SectionNameAr;
                // A null RequestDate formats as 0001-01-01, because GetValueOrDefault yields
                // DateTime's default value.
                templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
                templateFields.PositionName = employee.PositionName;
                templateFields.PositionNameAr = employee.PositionNameAr;
                templateFields.EmployeeCode = employee.EmployeeCode.ToString();
                // Signatory and receiver may be null (the track address email passes no receiver),
                // so their names fall back to empty strings.
                templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
                templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
                templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
                templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
                // Only the body is rendered as a Razor template against the fields object; the
                // subject is used as stored, apart from the append below.
                emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
                // A subject append code adds the owner's name in the chosen language after a
                // space. A code the switch does not handle still appends the space, with empty
                // text after it.
                if (emailTemplate.SubjectAppendCode != null)
                {
                    var appendedText = string.Empty;
                    switch ((SubjectAppendItems) emailTemplate.SubjectAppendCode.Value)
                    {
                        case SubjectAppendItems.EmployeeNameAr:
                            appendedText = employee.Arabic_Name;
                            break;
                        case SubjectAppendItems.EmployeeNameEn:
                            appendedText = employee.English_Name;
                            break;
                    }

                    emailTemplate.Subject += " " + appendedText;
                }
                return emailTemplate;
            }

            /// <summary>
            /// Save Request Signature to all requests that has the same step
            /// </summary>
            /// <param name="lstRequestSignatureModel">List of request signatures</param>
            /// <returns></returns>
            [HttpPost]
            [SSTAuthorizationActionFilterBefore]
            [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
            public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel )
            {
                // One flag covers all rows. An API refusal or an exception sets it and nothing
                // clears it, so one bad row turns the final reply into the partial or failed
                // message.
                bool anyException = false;
                // Each row is handled on its own: a failure is logged or flagged and the loop goes
                // on to the next row.
                foreach (var model in lstRequestSignatureModel)
                {
                    try
                    {
                        // Rows with a 0 reply are skipped without setting anyException, so they
                        // count as success in the reply.
                        if (model.Approved != 0) //or Actions
                        {
                            int userId = 0;
                            bool status = false;
                            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                            // The client time is taken again for each row, so rows saved later in
                            // a long loop carry later times.
                            model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime),
                            CurrentUser.UserCode, RequestTypeInt);

                        // Default userID will be zero to send email to request owner
                        var response = await _apiWFAcademicService.SaveSignature(model);
                        // Response has the same meaning as in the single save: a non-zero value
                        // names the next signer.
                        userId = response.Response;
                        status = response.IsSucceded;
                        // Unlike the single save, this path sends no track emails and never reads
                        // DepartmentApproval.
                        if (status)
                            {
                                var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                                var currentEmployee = empRepository.GetEmployeeByUserType(0,
                                    (int)UserTypes.Employee, CurrentUser.UserCode);
                                //call API to get current request
                                var getRequestResponse = await _apiWFAcademicService.GetScientificActivity(model.MasterRequestCode);
                                var request = getRequestResponse.Response;
                                var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                                var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                                if (request != null && request.MainType > 0)
                                {
                                    request.AcademicScientificActivity = request.ParentRequestNavigation.AcademicScientificActivity;
                                    request.ParentRequestNavigation = null;
                                }
                                // sending email to request owner
                                var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                                // Owner details are fetched here even when notifications are off;
                                // they are used only for the owner email.
                                var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                                if (requestTypes.SendEmailNotification)
                                {
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                    SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                                }

                                // Sending email when response is Reject Request.
                                if (model.Approved == (int)RequestSignatureReply.Rejected && requestTypes.SendEmailNotification && ((userEmployeeCode.HasValue && request.CreatedBy != userEmployeeCode.Value) || (!userEmployeeCode.HasValue)))
                                {
                                    var creatorUser =
                                        empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                                // sending email with next step information to the next expected user
                                if (userId != 0 && requestTypes.SendEmailNotification)
                                {
                                    // The next signer gets the pending template, exactly as in the
                                    // single save.
                                    var targetEmployee =
                                        empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                                    var emailTemplateModel = await MailBody(request, (int)RequestSignatureReply.None, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                }
                                // sending email to creator user when create a request
                                else if (model.Approved == (int)RequestSignatureReply.Approved && requestTypes.SendEmailNotification && ((userEmployeeCode.HasValue && request.CreatedBy != userEmployeeCode.Value) || (!userEmployeeCode.HasValue)))
                                {
                                    var creatorUser =
                                        empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                            }
                            else
                            {
                                // An API refusal is treated like an exception when the final reply
                                // is built.
                                anyException = true;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        anyException = true;
                        // The exception is logged with the same title as the single save, and the
                        // loop continues with the next row.
                        WriteLog(ex.ToString(), LogCategory.Exception, "Save Research Profile Request Signature Error");
                    }
                    
                }
                // With one row and any failure, the reply is Status false with SaveFailed. With
                // several rows and any failure (for example 3 rows of which 1 failed), it is
                // Status true with the partial message. With no failure, including an empty list,
                // it is SaveSuccess.
                if (anyException  && lstRequestSignatureModel.Count == 1)
                {
                    return Json(new { Status = false, Message = ValidationMessageRes.SaveFailed });
                }
                else if (anyException)
                {
                    return Json(new { Status = true, Message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
                }
                return Json(new { Status = true, Message = ValidationMessageRes.SaveSuccess });
            }
        }
    }
