/*
 * Runs the PG supervision signature screen: an index page, a grid of the current user's
 * signatures, a form and save for one signature, and a bulk save. Each save posts the signer's
 * decision through IApiWFAcademicService, reloads the request, and then sends notification mails.
 * MailBody builds those mails and SendMail delivers them. The constructor stamps the injected
 * service with the PG supervision request type once, and every action then uses that service. For
 * a child request (MainType > 0), the parent's PG supervision details are copied onto the request
 * before any view or mail reads them.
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
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Workflow controller fixed to a single request type. It adds the signature grid, the signing
    /// form, and the mail fan-out that follows a decision to the base workflow controller.
    /// </summary>
    public class PGSupervisionSignatureController : WorkFlowBaseController
    {
        #region Variables

        /// <summary>
        /// Every read, save, repository lookup and mail in this controller keys on this constant.
        /// Changing it moves the whole controller to another request type.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PGSupervision;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        /// <summary>
        /// Service used by the grid read, both saves and the mail builder. Its integration header
        /// is set once, in the constructor.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;

        #endregion

        #region Constructors

        public PGSupervisionSignatureController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            // Header data goes onto the service's integration manager before any action runs.
            // Calls made later in the request then go out under the PG supervision request type.
            _apiWFAcademicService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        #region Functions

        #region Index

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Returns the page only; the grid loads its rows separately through
            // PGSupervisionSignature_Read.
            return View();
        }

        #endregion

        #region PGSupervisionSignature_Read

        /// <summary>
        /// Kendo grid data source. Paging comes from the grid request, and the remaining filters
        /// come from searchModel.
        /// </summary>
        public async Task<ActionResult> PGSupervisionSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            #region Grid data

            // The user and request type are overwritten on the server. Any values the client sends
            // for them are ignored, so the grid lists only the current user's PG supervision
            // signatures.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            // Converts Kendo's page, size and sort request into the paging model that the API
            // expects.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
            // A null API response becomes an empty paging result, so the grid shows no rows
            // instead of failing on conversion.
            var PGSupervisionSignaturesList = response.Response ?? new();

            #endregion

            // AllowGet is needed because MVC blocks JSON responses to GET requests by default, and
            // the grid may read with GET.
            return Json(ConvertPagingResultToDataSourceResult(PGSupervisionSignaturesList), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // Creates the signature model from the signature id and the master request id. Its
            // MasterRequestCode is used to load the request below.
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getPGSupervisionresponse = await _apiWFAcademicService.GetPGSupervision(model.MasterRequestCode);
            ApiMasterRequestsModel request = getPGSupervisionresponse.Response;
            // A MainType above 0 marks a child request. Its PG supervision details come from the
            // parent, and the parent link is then dropped, so the view gets a flat request.
            if (request != null && request.MainType > 0)
            {
                request.AcademicPgsupervision = request.ParentRequestNavigation.AcademicPgsupervision;
                request.ParentRequestNavigation = null;
            }
            // Finds this signature among the request's signatures. If no match is found,
            // StepNumber falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            // Whether the track's signatures are ordered is passed to the view alongside the
            // request and the requesting employee.
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null employee code is passed as 0 to the employee lookup.
            ViewBag.EmployeeModel = empRepository.GetEmployeeInfo(request.EmployeeCode ?? 0);

            ViewBag.RequestModel = request;

            return PartialView(model);
        }

        /// <summary>
        /// Stores one signing decision and then sends the mails that follow from it. The result is
        /// JSON with a status and a localized message.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsSignatureModel model)
        {
            try
            {
                // An Approved value of 0 means no decision was chosen. That case skips the save
                // and returns SelectAnotherOption.
                if (model.Approved != 0)
                {
                    int userId = 0;
                    bool status = false;

                    // Converts the UTC time to the client's time. The signature date is stored in
                    // both Gregorian and Hijri forms.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWFAcademicService.SaveSignature(model);
                    // A nonzero Response is used below as the user code of the next person, who
                    // gets the pending-signature mail.
                    userId = response.Response;
                    status = response.IsSucceded;

                    string message;
                    if (status)
                    {
                        EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                        EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, CurrentUser.UserCode);


                        // The request is reloaded after the save, so the mails reflect its state
                        // after this signature.
                        var getPGSupervisionresponse = await _apiWFAcademicService.GetPGSupervision(model.MasterRequestCode);
                        ApiMasterRequestsModel request = getPGSupervisionresponse.Response;

                        RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                        RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                        if (request != null && request.MainType > 0)
                        {
                            request.AcademicPgsupervision = request.ParentRequestNavigation.AcademicPgsupervision;
                            request.ParentRequestNavigation = null;
                        }
                        // Finds the user id of the requesting employee. Below it is compared with
                        // CreatedBy, so the creator is not mailed twice when the creator is the
                        // requester.
                        int? userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode ?? 0);

                        // First mail: the requester gets the approved or rejected template,
                        // selected by model.Approved.
                        if (requestTypes.SendEmailNotification)
                        {
                            EmployeeModel employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode ?? 0);
                            EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                            SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                        }

                        // When DepartmentApproval is 1, extra mails go out as set on the request's
                        // track.
                        if (request.DepartmentApproval == 1)
                        {
                            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                            TrackModel track = trackRepo.GetById(request.TrackCode);

                            // SendEmailAfterTrack is used as a raw e-mail address on a blank
                            // EmployeeModel.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                EmployeeModel employee = new EmployeeModel();
                                EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee);
                                employee.EMail = track.SendEmailAfterTrack;

                                SendMail(employee, emailTemplateModel, request.TrackCode);
                            }

                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // A comma list of user types, such as "2,5", becomes [2, 5], and
                                // the holder of each type for the requester is mailed. A
                                // non-numeric entry throws in int.Parse. The catch then returns
                                // GeneralError, even though SaveSignature has already succeeded.
                                List<int> SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var userType in SendEmailToUserTypes)
                                {
                                    EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode ?? 0, userType);
                                    EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }

                        // On rejection the creator is mailed too, unless the creator's user is the
                        // requester's own user. When the requester has no user id, the creator is
                        // always mailed.
                        if (model.Approved == (byte)RequestSignatureReply.Rejected && !(userEmployeeCode is not null && request.CreatedBy == userEmployeeCode) && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, request.CreatedBy);
                            EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }

                        // When there is a next signatory, they get the pending mail. Otherwise an
                        // approval is reported to the creator, under the same not-the-requester
                        // rule as the rejection mail.
                        if (userId != 0 && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, userId);

                            // Passes 0 as the template type, so the next signatory's mail uses the
                            // pending-signature template in MailBody whatever the decision was.
                            EmailTemplateModel emailTemplateModel = await MailBody(request, 0, currentEmployee, targetEmployee);
                            SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                        }
                        else if (model.Approved == (byte)RequestSignatureReply.Approved && !(userEmployeeCode is not null && request.CreatedBy == userEmployeeCode) && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, request.CreatedBy);
                            EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }

                        // At this point status is already true; both fields are set again for the
                        // JSON result.
                        status = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        status = false;
                        message = ValidationMessageRes.SaveFailed;
                    }

                    return Json(new
                    {
                        status,
                        message
                    });
                }
                else
                {
                    return Json(new
                    {
                        status = false,
                        message = ValidationMessageRes.SelectAnotherOption
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the save, a lookup or a mail, is logged and ends in
                // the GeneralError result below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save PGSupervision Request Signature Error");
            }
            // Reached only when an exception was caught, because every other path returns earlier.
            return Json(new
            {
                status = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// Sends to one recipient. The two null arguments go to the base helper as they are, and
        /// the request type is always PG supervision.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {

            List<EmployeeModel> toEmployees = new List<EmployeeModel>()
            {
                employee
            };
            SendMailWithEmbeddedImageWFAcademic(RequestType.PGSupervision, trackId, toEmployees, null, null, emailTemplate.Subject, emailTemplate.Body);
        }

        /// <summary>
        /// Builds the localized subject and body. emptype 0, 1 and 2 select the pending-signature,
        /// approved and rejected templates for the requester's level. Any other value leaves an
        /// empty template, whose null Body would fail at RazorParse.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser = null)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Loads the requesting employee, whose level selects the template and whose details
            // fill it. The requesting employee is not the recipient.
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode ?? 0);


            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);

            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case 0:
                    // A missing level code becomes 0 for the template lookup.
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.PGSupervisionSignaturePending, employee.LevelCode.GetValueOrDefault(), null);
                    break;
                case 1:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.PGSupervisionApproved, employee.LevelCode.GetValueOrDefault(), null);
                    break;
                case 2:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.PGSupervisionRejected, employee.LevelCode.GetValueOrDefault(), null);
                    break;
            }

            PgSupervisionRequestFields templateFields = new PgSupervisionRequestFields();

            // Institute names come from the API only when the request has an institute code.
            // Otherwise both names stay empty strings.
            if (model.AcademicPgsupervision.InstituteCode.HasValue)
            {
                var response = await _apiWFAcademicService.GetAcademicInstitute(model.AcademicPgsupervision.InstituteCode);
                var fundStatus = response.Response;
                templateFields.InstituteEn = fundStatus.Name;
                templateFields.InstituteAr = fundStatus.Arabic_Name;
            }
            else
            {
                templateFields.InstituteEn = string.Empty;
                templateFields.InstituteAr = string.Empty;
            }

            templateFields.StudentID = model.AcademicPgsupervision.StudentID;
            templateFields.StudentName = model.AcademicPgsupervision.StudentName;
            templateFields.SchoolTitleTypeCode = model.AcademicPgsupervision.SchoolTitleTypeCode;
            templateFields.ProgramTitleTypeCode = model.AcademicPgsupervision.ProgramTitleTypeCode;

            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;

            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;

            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;

            // A missing request date becomes DateTime.MinValue, which is written as "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");

            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;

            // The signatory and receiver names are empty when those employees are null. The
            // requester mail at the track address passes no receiver.
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();

            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;

            // The template body is rendered with templateFields, so the template can only refer to
            // the properties set above.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // Adds the requester's Arabic or English name to the subject, for example "Subject"
            // becomes "Subject Name". Any other append code leaves a trailing space.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string appendedText = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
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

        #region SaveRequestSignatureLst

        /// <summary>
        /// Bulk form of the single Save. JsonFilter binds the posted JSON array to the list. Each
        /// row is saved and mailed independently, and one row's failure does not stop the others.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // anyException marks any failed or throwing row, and anySaved marks any row the API
            // accepted. Together they select the final message.
            bool anyException = false;
            bool anySaved = false;
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Rows with Approved 0 are skipped without touching either flag. A list made
                    // only of such rows therefore returns SaveSuccess.
                    if (model.Approved != 0)
                    {
                        int userId = 0;
                        bool status = false;

                        DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                        var response = await _apiWFAcademicService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // Set as soon as the save succeeds. An exception later in that row's mail
                        // steps then yields the partial-success message instead of SaveFailed.
                        anySaved |= status;

                        if (status)
                        {
                            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, CurrentUser.UserCode);

                            var getRequestResponse = await _apiWFAcademicService.GetPGSupervision(model.MasterRequestCode);
                            ApiMasterRequestsModel request = getRequestResponse.Response;
                            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                            // Same flattening of a child request's parent details as in the single
                            // save, needed before MailBody reads AcademicPgsupervision.
                            if (request != null && request.MainType > 0)
                            {
                                request.AcademicPgsupervision = request.ParentRequestNavigation.AcademicPgsupervision;
                                request.ParentRequestNavigation = null;
                            }
                            // In bulk mode the first mail goes to the requesting employee, as in
                            // the single save, and only when the request type's
                            // SendEmailNotification setting is on.
                            int? userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode ?? 0);
                            // Unlike the single save, this path has no track-level
                            // (DepartmentApproval) mails.
                            EmployeeModel employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode ?? 0);

                            if (requestTypes.SendEmailNotification)
                            {
                                EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }

                            // In bulk mode a rejection also mails the creator here, only when
                            // they are not the requester's own user, as in the single save.
                            if (model.Approved == (byte)RequestSignatureReply.Rejected && !(userEmployeeCode is not null && request.CreatedBy == userEmployeeCode) && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, request.CreatedBy);

                                EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }

                            // A next signatory gets the pending mail. Otherwise an approval goes
                            // to the creator, following the same rules as in the single save.
                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, userId);

                                EmailTemplateModel emailTemplateModel = await MailBody(request, 0, currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            else
                            {
                                if (model.Approved == (byte)RequestSignatureReply.Approved && !(userEmployeeCode is not null && request.CreatedBy == userEmployeeCode) && requestTypes.SendEmailNotification)
                                {
                                    EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, request.CreatedBy);

                                    EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }
                        else
                        {
                            // A save the API rejects counts as a failed row, just like an
                            // exception.
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The row is logged under the same category and message as the single save.
                    // The loop then moves on to the next row.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save PGSupervision Request Signature Error");
                }
            }
            // A failure with no row saved is reported as a plain failure. With some rows saved, a
            // failure still returns status true and a partial-success message. Example: 3 rows
            // with 1 failing gives SaveSuccessWithErrorinSomeRows.
            if (anyException && !anySaved)
            {
                return Json(new
                {
                    status = false,
                    message = ValidationMessageRes.SaveFailed
                });
            }
            else if (anyException)
            {
                return Json(new
                {
                    status = true,
                    message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows
                });
            }
            else
            {
                return Json(new
                {
                    status = true,
                    message = ValidationMessageRes.SaveSuccess
                });
            }
        }

        #endregion

        #endregion
    }
}
