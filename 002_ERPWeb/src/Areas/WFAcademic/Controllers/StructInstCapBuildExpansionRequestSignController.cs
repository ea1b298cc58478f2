/*
 * Handles the signing step of one academic workflow request type: a grid of the signatures that
 * wait on the logged-in user, a partial view for a single signature, and saves of one or many
 * signature replies, each followed by notification mails. Reads and saves go through the injected
 * academic workflow API service, whose integration header is stamped with the request type when
 * the controller is built. Employees, request-type settings, tracks and email templates come from
 * repositories created per call with the connection string and current language. After a
 * successful save the request is reloaded, and when it is a sub-request its expansion details are
 * taken from the parent request. MailBody then renders a template and SendMail dispatches it. Save
 * results go back to the client as JSON tuples of a success flag and a message.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.AcademicDto;
using NodaTime;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using SSTArchitectureBase.Classes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using SST.Integration;
using SST.Integration.Dto;
using static BLL.Base.LogInterface;
using Exception = System.Exception;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Signature controller for one request type. It relies on the WorkFlowBaseController members
    /// it calls, such as CurrentUser, ConnectionString, CurrentLanguage, CheckAuthorization and the
    /// mail and logging helpers.
    /// </summary>
    public class StructInstCapBuildExpansionRequestSignController : WorkFlowBaseController
    {
        #region Member
        /// <summary>
        /// Both constants name the same request type. The int form is what the API service, the
        /// repositories and the header factory take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.AcStructInstCapBuildExpansionRequest;
        private const int RequestTypeInt = (int)RequestType.AcStructInstCapBuildExpansionRequest;
        private readonly IApiWFAcademicService _apiWFAcademicService;

        /// <summary>
        /// Peek reads the value without marking it for removal, so the flag survives into later
        /// requests. When the key is missing it reads as false.
        /// </summary>
        private bool StructInstCapBuildExpansionRequestTrackIsOrdered
        {
            get => (bool)(TempData.Peek("StructInstCapBuildExpansionRequestTrackIsOrdered") ?? false);
            set => TempData["StructInstCapBuildExpansionRequestTrackIsOrdered"] = value;
        }
        #endregion

        #region Constructors
        public StructInstCapBuildExpansionRequestSignController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            // The header is set on the service's integration manager when the controller is built.
            // Every later API call therefore carries this request type.
            _apiWFAcademicService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region Methods
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // The flag is reset on each visit to the page, before the privilege check.
            StructInstCapBuildExpansionRequestTrackIsOrdered = false;
            // Without the signature privilege the user gets the view named by UnAuthorized instead
            // of the grid page.
            if (!CheckAuthorization((int)AcademicPrivileges.StructInstCapBuildExpansionRequestSignature))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        /// <summary>
        /// Serves the Kendo grid. The paging and sorting of the DataSourceRequest are converted for
        /// the API, and the result is converted back for the grid.
        /// </summary>
        public async Task<ActionResult> StructInstCapBuildExpansionSignature_Read(
            [DataSourceRequest] DataSourceRequest request,
            RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so any values the client sent
            // in searchModel for them are ignored.
            searchModel.SrchUserId =
                CurrentUser.UserCode; //siginig will always  dependent only on logged in user arrange request or requestlist 
            searchModel.SrchRequestType = RequestTypeInt;
            // The paging request must be filled before the API call, because the service pages the
            // signatures itself.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);


            var response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
            // A null API result becomes an empty paging result, so the grid receives an empty data
            // set instead of null.
            var StructInstCapBuildExpansionSignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>();

            // AllowGet is needed because the grid may read with GET, and MVC refuses JSON on GET
            // otherwise.
            return Json(ConvertPagingResultToDataSourceResult(StructInstCapBuildExpansionSignaturesList), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the partial view for one signature. id is the signature code and requestId the
        /// master request it belongs to.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getStructInstCapBuildExpansionresponse =
                await _apiWFAcademicService.GetStructInstCapBuildExpansionRequest(model.MasterRequestCode);
            var request = getStructInstCapBuildExpansionresponse.Response;
            // When MainType is above zero, the expansion details live on the parent request. They
            // are copied onto this request and the parent link is dropped, so the view reads them
            // from the request itself.
            if (request != null && request.MainType > 0)
            {
                request.AcademicStructInstCapBuildExpansion = request.ParentRequestNavigation.AcademicStructInstCapBuildExpansion;
                request.ParentRequestNavigation = null;
            }

            // The signature is found by matching its code to id among the request's signatures. If
            // none matches, StepNumber falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p =>
                p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            // The view learns whether the track's signatures run in a fixed order from the
            // request's track.
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null EmployeeCode is looked up as 0.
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
                // A reply of None means the signer chose nothing. Nothing is saved and the client
                // is told to select another option.
                if (model.Approved != (byte)RequestSignatureReply.None)
                {
                    // The client-local time is derived from the current UTC time. It is passed
                    // together with its Hijri form so the signature gets both dates before the API
                    // save.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, clientDateTime.ConvertDateToHijri(),
                        CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWFAcademicService.SaveSignature(model);
                    // The API returns the user id used below as the next signatory. When it is 0,
                    // no next-signatory mail is sent.
                    var userId = response.Response;
                    var status = false;
                    string message;
                    // The mails below go out only after a successful save, in this order: the
                    // request employee, the department-approval recipients, the creator on
                    // rejection, and then either the next signatory or the creator on approval.
                    if (response.IsSucceded)
                    {
                        var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                        // The current signer is looked up by user code. It fills the signatory
                        // names in every template.
                        var currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, CurrentUser.UserCode);

                        // The request is loaded again after the save, so the mails reflect the
                        // state the API now holds.
                        var getStructInstCapBuildExpansionresponse = await _apiWFAcademicService.GetStructInstCapBuildExpansionRequest(model.MasterRequestCode);
                        var request = getStructInstCapBuildExpansionresponse.Response;
                        RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);

                        var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                        // The expansion details are lifted from the parent again. MailBody reads
                        // Title from the request passed to it, so this must happen before any
                        // MailBody call.
                        if (request != null && request.MainType > 0)
                        {
                            request.AcademicStructInstCapBuildExpansion = request.ParentRequestNavigation
                                .AcademicStructInstCapBuildExpansion;
                            request.ParentRequestNavigation = null;
                        }

                        // This is the user id of the request's employee. It is compared with
                        // CreatedBy so the creator is not mailed a second time when the creator is
                        // that same employee.
                        var userEmployeeCode =
                            empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                        // Mails to the request employee, and the creator and next-signatory mails
                        // further down, all depend on the request type's SendEmailNotification
                        // setting.
                        if (requestTypes.SendEmailNotification)
                        {
                            //send Email to request employee
                            var employeeRequest =
                                 empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                            SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                        }


                        // Only when DepartmentApproval is 1 is the track consulted for extra
                        // recipients. This block does not check SendEmailNotification.
                        if (request.DepartmentApproval == 1)
                        {
                            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                            var track = trackRepo.GetById(request.TrackCode);
                            // SendEmailAfterTrack holds an address. A bare EmployeeModel carrying
                            // only that email is built, and a null receiver is passed so the
                            // receiver names in the template stay empty.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                var employee = new EmployeeModel();
                                var emailTemplateModel =
                                    await MailBody(request, model.Approved, currentEmployee, null);

                                employee.EMail = track.SendEmailAfterTrack;
                                SendMail(employee, emailTemplateModel, request.TrackCode);
                            }

                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // The setting is a comma-separated list of user types. For
                                // example, "3,5" gives [3, 5], and each type gets its own mail. A
                                // non-integer entry makes int.Parse throw. The catch below then
                                // returns GeneralError even though the signature is already saved.
                                var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',')
                                    .Select(int.Parse).ToList();

                                foreach (var userType in SendEmailToUserTypes)
                                {
                                    // This overload is given the request's employee code and the
                                    // user type, unlike the other lookups, which pass 0, the
                                    // employee type and a user code.
                                    var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel,
                                        request.TrackCode);
                                }
                            }
                        }

                        // On a rejection the creator is mailed with the rejected template, unless
                        // the creator's user id equals the request employee's user id.
                        if (model.Approved == (byte)RequestSignatureReply.Rejected &&
                            !(userEmployeeCode.HasValue && request.CreatedBy == userEmployeeCode) &&
                            requestTypes.SendEmailNotification)
                        {
                            var creatorUser = empRepository.GetEmployeeByUserType(0,
                                (int)UserTypes.Employee, request.CreatedBy);
                            var emailTemplateModel =
                                await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }
                        //send email to next signatory
                        if (userId != 0 && requestTypes.SendEmailNotification)
                        {
                            // The next signatory is looked up by the user id the save returned.
                            // The mail uses the pending template, chosen by passing None as the
                            // reply.
                            var targetEmployee =
                                empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                            var emailTemplateModel =
                                MailBody(request, (byte)RequestSignatureReply.None, currentEmployee, targetEmployee);
                            // The MailBody task is started above and awaited here, so the template
                            // is complete before SendMail runs.
                            SendMail(targetEmployee, await emailTemplateModel, request.TrackCode);
                        }

                        else if (model.Approved == (byte)RequestSignatureReply.Approved &&
                                 !(userEmployeeCode.HasValue && request.CreatedBy == userEmployeeCode) &&
                                 requestTypes.SendEmailNotification)
                        {
                            // This else-branch runs only when no next-signatory mail was sent, for
                            // example when userId is 0. On an approval it then mails the creator,
                            // with the same guard against mailing the employee's own user twice.
                            var creatorUser = empRepository.GetEmployeeByUserType(0,
                                (int)UserTypes.Employee, request.CreatedBy);
                            var emailTemplateModel =
                                await MailBody(request, model.Approved, currentEmployee, creatorUser);

                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }
                        status = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        status = false;
                        message = ValidationMessageRes.SaveFailed;
                    }

                    // The Tuple serializes to JSON as Item1 (success) and Item2 (message).
                    return Json(new Tuple<bool, string>(status, message));
                }

                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));
            }
            catch (Exception ex)
            {
                // The exception is logged and the method falls through to the general-error reply.
                // Mails sent before the failure are not undone.
                WriteLog(ex.ToString(), LogCategory.Exception,
                    "Save  Structural and institutional capacity building and expansion Request Signature Error");
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Wraps one employee in a list for the shared mail helper, with the request type and
        /// track. It passes null for the two arguments between the recipients and the subject.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {
            var targetEmployees = new List<EmployeeModel>()
            {
                employee
            };
            SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, trackId
                , targetEmployees, null, null, emailTemplate.Subject
                , emailTemplate.Body);
        }

        /// <summary>
        /// emptype selects the template: None gives the pending template, while Approved and
        /// Rejected give their own. The template is also chosen by the request employee's level,
        /// with 0 when the level is null. The body is rendered with Razor from request and employee
        /// fields, and the subject may gain a name suffix.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // These are the details of the request's employee, not of the receiver. They fill the
            // employee, department, section and position fields and pick the template level.
            var employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());


            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = new EmailTemplateModel();

            // Only None (the next signatory's mail), Approved and Rejected choose a stored template.
            // Any other value keeps the newly created empty model.
            switch (emptype)
            {
                case (byte)RequestSignatureReply.None:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.StructInstCapBuildExpansionSignaturePending, employee.LevelCode.GetValueOrDefault());
                    break;
                case (byte)RequestSignatureReply.Approved:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(
                        (int)AcademicSignatureTemplates.StructInstCapBuildExpansionApproved, employee.LevelCode.GetValueOrDefault());
                    break;
                case (byte)RequestSignatureReply.Rejected:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.StructInstCapBuildExpansionRejected, employee.LevelCode.GetValueOrDefault());
                    break;
            }

            // The lookup names (activity type, authorization and expansion item) come from this
            // separate details call. Title and RequestDate come from the model passed in, so the
            // caller must have set its AcademicStructInstCapBuildExpansion first.
            var response=await _apiWFAcademicService.GetStructInstCapBuildExpansionRequestDetails(model.MasterRequestCode.GetValueOrDefault());
            var requestModel=response.Response;
            // Each value appears in English and Arabic for the template. The signatory and
            // receiver names become empty strings when those employees are null.
            StructInstCapBuildExpansionRequestFields templateFields =
                new StructInstCapBuildExpansionRequestFields()
                {
                    ActivityTypeAr = requestModel.AcademicStructInstCapBuildExpansion.ActivityTypeCodeNavigation.Arabic_Name,
                    ActivityTypeEn = requestModel.AcademicStructInstCapBuildExpansion.ActivityTypeCodeNavigation.Name,
                    AuthorizationAr = requestModel.AcademicStructInstCapBuildExpansion.AuthorizationCodeNavigation.Arabic_Name,
                    AuthorizationEn = requestModel.AcademicStructInstCapBuildExpansion.AuthorizationCodeNavigation.Name,
                    ExpansionItemAr = requestModel.AcademicStructInstCapBuildExpansion.ExpansionItemCodeNavigation.Arabic_Name,
                    ExpansionItemEn = requestModel.AcademicStructInstCapBuildExpansion.ExpansionItemCodeNavigation.Name,
                    Title = model.AcademicStructInstCapBuildExpansion.Title,
                    EmployeeName = employee.English_Name,
                    EmployeeNameAr = employee.Arabic_Name,
                    DepartmentName = employee.DepartmentName,
                    DepartmentNameAr = employee.DepartmentNameAr,
                    SectionName = employee.SectionName,
                    SectionNameAr = employee.SectionNameAr,
                    RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                    PositionName = employee.PositionName,
                    PositionNameAr = employee.PositionNameAr,
                    EmployeeCode = employee.EmployeeCode.ToString(),
                    SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                    SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                    ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                    ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name

                };

            // The stored body is treated as a Razor template and rendered with templateFields as
            // its model.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // Only EmployeeNameAr and EmployeeNameEn add text. Any other code appends an empty
            // string, which still leaves a trailing space on the subject.
            if (emailTemplate.SubjectAppendCode != null)
            {
                var appendedText = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }

                // For example, with EmployeeNameEn the subject becomes the stored subject, a
                // space, and the request employee's English name.
                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }

            return emailTemplate;
        }

        #endregion
        #region SaveRequestSignatureLst
        /// <summary>
        /// Saves a batch of signatures. JsonFilter binds the list from the JSON body. Each row is
        /// saved and mailed on its own, like the single Save but with the mail differences noted
        /// inside.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // These flags combine the outcome of all rows. anyException is set by a failed save or
            // a thrown exception, and anySaved by any successful save.
            var anyException = false;
            var anySaved = false;
            foreach (var model in lstRequestSignatureModel)
            {
                // The try sits inside the loop, so one row's exception is logged and the remaining
                // rows still run.
                try
                {
                    // Rows with a None reply are skipped. They count neither as saved nor as
                    // failed, so a batch of only None rows reports plain success.
                    if (model.Approved != (byte)RequestSignatureReply.None)
                    {
                        var userId = 0;
                        var status = false;
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        model.SetFactorBeforeSaveSig(clientDateTime, clientDateTime.ConvertDateToHijri(),
                            CurrentUser.UserCode, RequestTypeInt);
                        var response = await _apiWFAcademicService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // The OR keeps anySaved true once any row has succeeded.
                        anySaved |= status;
                        if (status)
                        {
                            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            var currentEmployee = empRepository.GetEmployeeByUserType(0,
                                (int)UserTypes.Employee, CurrentUser.UserCode);

                            var getRequestResponse =
                                await _apiWFAcademicService.GetStructInstCapBuildExpansionRequest(model.MasterRequestCode);
                            var request = getRequestResponse.Response;
                            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                            // The parent's expansion details are copied before MailBody, which
                            // reads Title from this request.
                            if (request != null && request.MainType > 0)
                            {
                                request.AcademicStructInstCapBuildExpansion = request.ParentRequestNavigation
                                    .AcademicStructInstCapBuildExpansion;
                                request.ParentRequestNavigation = null;
                            }

                            // Here the requester mail goes to the request employee, the mails in
                            // this loop check SendEmailNotification as the single save does, and
                            // none go to the department-approval recipients.
                            var userEmployeeCode =
                                empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                            var employeeRequest =
                                empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            if (requestTypes.SendEmailNotification)
                            {
                                var emailTemplateModel =
                                    await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }

                            if (model.Approved == (byte)RequestSignatureReply.Rejected &&
                                !(userEmployeeCode.HasValue && request.CreatedBy == userEmployeeCode) &&
                                requestTypes.SendEmailNotification)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType(0,
                                    (int)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel =
                                    await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }

                            // The same choice as the single save: the next signatory gets the
                            // pending mail, or else the creator gets the approval mail.
                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                var targetEmployee =
                                    empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                                var emailTemplateModel =
                                    await MailBody(request, (byte)RequestSignatureReply.None, currentEmployee, targetEmployee);
                                // Here the template is awaited before it is passed on.
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            else
                            {
                                // This branch is reached when no next-signatory mail went out, for
                                // example when userId is 0.
                                if (model.Approved == (byte)RequestSignatureReply.Approved &&
                                    !(userEmployeeCode.HasValue && request.CreatedBy == userEmployeeCode) &&
                                    requestTypes.SendEmailNotification)
                                {
                                    var creatorUser = empRepository.GetEmployeeByUserType(0,
                                        (int)UserTypes.Employee, request.CreatedBy);
                                    var emailTemplateModel =
                                        await MailBody(request, model.Approved, currentEmployee, creatorUser);

                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }
                        else
                        {
                            // A save the API reports as failed counts like an exception for the
                            // batch result.
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    WriteLog(ex.ToString(), LogCategory.Exception,
                        "Save  Structural and institutional capacity building and expansion Request Signature Error");
                }
            }
            // A failure with no row saved is reported as a plain failure. Larger batches with some
            // rows saved report success with a partial-error message. An empty list reports plain
            // success.
            if (anyException && !anySaved)
            {
                // For example, two rows that both fail give false with SaveFailed.
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SaveFailed));
            }

            if (anyException)
            {
                // For example, with three rows where one save fails, anyException and anySaved are
                // both true, so the reply is success with the partial-error message.
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithErrorinSomeRows));
            }

            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
        }
        #endregion
    }
}
