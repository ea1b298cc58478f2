/*
 * Handles the signing step of award requests in the academic workflow: it lists the signatures
 * waiting for the current user, shows one signature form, and saves a single reply or a batch of
 * replies through the academic workflow API service. After a signature is saved, each save path
 * reloads the award request. When the request has a main type, it takes the award details from the
 * parent request. It then sends notification emails, with MailBody building each message and
 * SendMail sending it. The constructor sets the service's header data for the award request type
 * before any action uses the service. Repositories are created for each call from the connection
 * string and the current language.
 */
using BLL.Archive;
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
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class AwardSignatureController : ERPWeb.Areas.WorkFlow.Controllers.WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.AwardRequest;
        /// <summary>
        /// Integer form of the award request type, used for the service header, signature searches,
        /// saving signatures, the request type lookup and the mail sending call.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWFAcademicService _apiWFAcademicService;
        public AwardSignatureController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            // Sets the header on the injected service's integration manager. Every later API call
            // from this controller goes out tagged with the award request type.
            _apiWFAcademicService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        // GET: WFAcademic/AwardSignature
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Data source for the Kendo grid of signatures. Kendo paging and sorting are turned into
        /// the API's paging request, and the paged result is turned back into a grid result.
        /// </summary>
        public async Task<ActionResult> AwardSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are overwritten from server-side values, so anything the
            // client sends in these two search fields is ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>> response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
            // When the API returns no payload, an empty paging result is used, so the grid shows
            // no rows instead of failing.
            var AwardSignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>(); ;
            return Json(ConvertPagingResultToDataSourceResult(AwardSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // The factory builds the model from the signature id and the request id.
            // MasterRequestCode is read from it on the next line to load the request.
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getAwardresponse = await _apiWFAcademicService.GetAwardRequest(model.MasterRequestCode);
            var request = getAwardresponse.Response;
            // A request with a main type above zero keeps its award details on the parent request.
            // They are copied down and the parent link is cleared, so the view and the mail code
            // can always read request.AcademicAward.
            if (request != null && request.MainType > 0)
            {
                request.AcademicAward = request.ParentRequestNavigation.AcademicAward;
                request.ParentRequestNavigation = null;
            }

            // Looks up this signature among the request's signatures by its code. If it is not
            // found, the step number falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature != null ? signature.StepNumber : 0;
            // Tells the view whether the track's signatures are ordered. It reads the track
            // navigation loaded with the request.
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // A missing employee code on the request is passed as 0.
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
                // A reply of None is not saved. The user is asked to choose another option
                // instead.
                if (model.Approved != (byte)RequestSignatureReply.None)
                {
                    // Stamps the signature with the client's current date, the same date converted
                    // to Hijri, the signing user and the award request type.
                    model.SetFactorBeforeSaveSig(GetClientDateTime(DateTime.UtcNow), ERPWeb.Helper.DateUtilities.ConvertDateToHijri(GetClientDateTime(DateTime.UtcNow)), CurrentUser.UserCode, RequestTypeInt);
                    WebApiResponse<int> response = await _apiWFAcademicService.SaveSignature(model);
                    // The integer payload is used below as a user id. When it is not zero, that
                    // user gets the pending-signature email; when it is zero, that email is
                    // skipped.
                    var userId = response.Response;
                    bool status = false;
                    string message;
                    if (response.IsSucceded)
                    {
                        EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                        // The signer's employee record. Every email built below uses it for the
                        // signatory name fields.
                        EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, CurrentUser.UserCode);

                        // Reloads the request after the save so that its status fields, such as
                        // DepartmentApproval, reflect the new signature.
                        var getAwardresponse = await _apiWFAcademicService.GetAwardRequest(model.MasterRequestCode);
                        var request = getAwardresponse.Response;
                        RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                        RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                        if (request != null && request.MainType > 0)
                        {
                            request.AcademicAward = request.ParentRequestNavigation.AcademicAward;
                            request.ParentRequestNavigation = null;
                        }

                        // send email for last of track
                        if (request.DepartmentApproval == 1)
                        {
                            // last of track   
                            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                            // Runs only when the request's DepartmentApproval is 1. The track can
                            // name an extra email address and a list of user types to notify.
                            var track = trackRepo.GetById(request.TrackCode);
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                // A blank employee that carries only the track's email address, so
                                // SendMail can deliver to an address that is not an employee. Its
                                // name fields stay empty.
                                var employee = new EmployeeModel();
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee);
                                employee.EMail = track.SendEmailAfterTrack;
                                SendMail(employee, emailTemplateModel, request.TrackCode);
                            }
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // The setting is a comma-separated list of user type numbers; for
                                // example "3,5" gives [3, 5], and each is looked up and mailed in
                                // turn. A non-numeric entry throws, which lands in the catch below
                                // even though the signature is already saved.
                                var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var userType in SendEmailToUserTypes)
                                {
                                    // Resolves the employee of the given user type in relation to
                                    // the request's employee.
                                    var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType, null, "", "");
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);

                                }
                            }
                        }

                        // send email for request employee
                        var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                        // The request employee is emailed only when the award request type has
                        // SendEmailNotification turned on. The user id found just above is
                        // compared with CreatedBy in the checks that follow.
                        if (requestTypes.SendEmailNotification)
                        {
                            var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                            SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                        }

                        // send to creator if there signatory user is reject
                        if (model.Approved == (byte)RequestSignatureReply.Rejected &&
                        request.CreatedBy != userEmployeeCode)
                        {
                            // On rejection, the creator is emailed only when the creator is not
                            // the request employee's own user. That employee is covered by the
                            // notification above.
                            var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }



                        // A non-zero id from the save is mailed with reply 0, which selects the
                        // pending-signature template in MailBody.
                        if (userId != 0)
                        {
                            var targetEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                            // The mail task is started here and awaited inside the SendMail call,
                            // so the body is fully built before sending.
                            var emailTemplateModel = MailBody(request, 0, currentEmployee, targetEmployee);
                            SendMail(targetEmployee, await emailTemplateModel, request.TrackCode);

                        }
                        else
                        {
                            // When there is no next signer and the reply is an approval, the
                            // creator is told, again only if the creator differs from the request
                            // employee's user.
                            if (model.Approved == (byte)RequestSignatureReply.Approved && request.CreatedBy != userEmployeeCode)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);

                            }
                        }
                        // Success is reported once the signature is saved and every email step has
                        // finished without throwing.
                        status = true;
                        message = ValidationMessageRes.SaveSuccess;

                    }
                    else
                    {
                        // The API reported that the signature was not saved. No emails are sent.
                        status = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                    return Json(new { status, message });
                }
                // Reached only when the reply is None.
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while mailing after a successful save, is
                // logged and turned into the general error response below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Award Request Signature Error");
            }
            // Reached only after the catch block has run.
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Wraps the single recipient in a list and sends the built subject and body for the award
        /// request type and the given track.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {
            List<EmployeeModel> users = new List<EmployeeModel>() { employee };


            SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, trackId, users, null, null, emailTemplate.Subject, emailTemplate.Body);
        }

        /// <summary>
        /// The emptype argument takes the reply byte, and the literals 0, 1 and 2 pick the pending,
        /// approved and rejected templates. The template is chosen by the request employee's level
        /// code. With any other value, the template stays a new, empty model.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser = null)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Loads the request employee's details for the common template fields. The receiver
            // may be someone else.
            var employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case 0:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.AwardSignaturePending, employee.LevelCode.GetValueOrDefault());
                    break;

                case 1:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.AwardApproved, employee.LevelCode.GetValueOrDefault());
                    break;


                case 2:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.AwardRejected, employee.LevelCode.GetValueOrDefault());
                    break;
            }
            AwardRequestFields templateFields = new AwardRequestFields();
            // The award type's Arabic and English names are fetched from the API only when the
            // award has a type code. Otherwise both fields are empty strings.
            if (model.AcademicAward.AwardTypeCode != null)
            {
                var awardTypeResponse = await _apiWFAcademicService.GetAcademicAwardType(model.AcademicAward.AwardTypeCode);
                var awardType = awardTypeResponse.Response;
                templateFields.AwardTypeAr = awardType.Arabic_Name;
                templateFields.AwardTypeEn = awardType.Name;
            }
            else
            {
                templateFields.AwardTypeAr = string.Empty;
                templateFields.AwardTypeEn = string.Empty;
            }

            // Reads AcademicAward directly. Callers copy it from the parent request first when the
            // request has a main type.
            templateFields.AwardTitle = model.AcademicAward.AwardTitle;
            templateFields.AgencyTitle = model.AcademicAward.AgencyTitle;

            //  Common Template Fields
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // A missing request date becomes DateTime's default, which formats as "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            //  Common Template Fields

            //  Template Fields For Not Employee (Signatory , ReceiverUser)
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            // Signatory and receiver name fields become empty strings when either employee is
            // null. For example, the direct track email passes no receiver.
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            //  Template Fields For Not Employee (Signatory , ReceiverUser)


            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
            // Some templates ask for a value to be appended to the subject. The code says whether
            // it is the employee's Arabic or English name.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedText = string.Empty;
                // Any other append code leaves the text empty. The subject still gains a trailing
                // space.
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }

                // For example, a subject "Award Approved" with the English name code becomes
                // "Award Approved" followed by a space and the request employee's English name.
                emailTemplate.Subject += $" {appendedText}";
            }
            return emailTemplate;
        }

        /// <summary>
        /// The JSON filter turns the posted payload into the signature list before the action runs.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // anyException records a row that failed to save or threw. anySaved records a row the
            // API accepted. Together they pick the response after the loop.
            bool anyException = false;
            bool anySaved = false;
            // Each row is saved and mailed on its own, and its own try block means a failing row
            // does not stop the rest.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Rows with a None reply are skipped silently. They set neither flag, so a
                    // list of only None rows reports full success.
                    if (model.Approved != (byte)RequestSignatureReply.None)
                    {
                        var userId = 0;
                        var status = false;
                        model.SetFactorBeforeSaveSig(GetClientDateTime(DateTime.UtcNow), ERPWeb.Helper.DateUtilities.ConvertDateToHijri(GetClientDateTime(DateTime.UtcNow)), CurrentUser.UserCode, RequestTypeInt);
                        WebApiResponse<int> response = await _apiWFAcademicService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // Set once the API accepts the save, before any email work. A row that
                        // saves and then throws while mailing sets both flags.
                        anySaved |= status;
                        if (status)
                        {
                            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, CurrentUser.UserCode);

                            // returns the new updated request with all req signatures...
                            var getRequestResponse = await _apiWFAcademicService.GetAwardRequest(model.MasterRequestCode);
                            // Unlike the single Save, this path sends no end-of-track emails when
                            // DepartmentApproval is 1.
                            var request = getRequestResponse.Response;
                            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                            if (request != null && request.MainType > 0)
                            {
                                request.AcademicAward = request.ParentRequestNavigation.AcademicAward;
                                request.ParentRequestNavigation = null;
                            }

                            //Send Email to Request Employee
                            var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                            // The request employee's details are loaded even when notifications
                            // are off. They are used only inside the next check.
                            var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            if (requestTypes.SendEmailNotification)
                            {
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);

                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }


                            // send to creator if there signatory user is reject
                            if (model.Approved == (byte)RequestSignatureReply.Rejected && request.CreatedBy != userEmployeeCode)
                            {
                                // The same creator rule as the single Save applies: the creator is
                                // emailed on rejection only if the creator differs from the
                                // request employee's user.
                                var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }



                            // A non-zero id returned by the save is the next user to notify, using
                            // the pending template (reply 0).
                            if (userId != 0)
                            {
                                var targetEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                                {
                                    var emailTemplateModel = await MailBody(request, 0, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                }

                            }
                            else
                            {
                                // With no next signer, an approval is reported to the creator
                                // under the same creator check.
                                if (model.Approved == (byte)RequestSignatureReply.Approved && request.CreatedBy != userEmployeeCode)
                                {
                                    var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }
                        else
                        {
                            // A row the API did not save counts as a failed row, even though
                            // nothing threw.
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the row's exception and moves on to the next row.
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Award Request Signature Error");
                }
            }
            // A failure with no row saved is reported as a plain failure. Larger batches with some
            // rows saved report partial success. An empty list reports full success.
            if (anyException && !anySaved)
            {
                // For example, two rows that both fail give this response. If one of them had
                // saved, the partial-success response below would be returned instead.
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
            }
            else if (anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
            }
            return Json(new { status = true, message = ValidationMessageRes.SaveSuccess });
        }
    }
}
