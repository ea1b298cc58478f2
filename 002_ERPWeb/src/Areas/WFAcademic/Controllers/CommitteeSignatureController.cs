/*
 * Lets the signed-in user work through committee-request signatures: list the ones assigned to
 * them, open one signature form, and record approve or reject replies one at a time or in bulk.
 * Each reply is saved through the injected academic workflow service. After a save succeeds, the
 * committee request is fetched again, and notification mails are built by MailBody from database
 * templates and sent by SendMail. Child requests (MainType above zero) borrow the committee
 * details of their parent request before use. Small per-user state is kept in TempData.
 */
using BLL.Base;
using BLL.Common;
using BLL.Dashboard;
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
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Every service call, search filter and template lookup in this controller uses the committee
    /// request type constant, so an instance handles only committee requests.
    /// </summary>
    public class CommitteeSignatureController : WorkFlowBaseController
    {
        const RequestType RequestTypeEnum = RequestType.CommitteeRequest;
        /// <summary>
        /// Integer form of the request type, used for the search filter, the integration header,
        /// the request-type settings lookup and the mail sender.
        /// </summary>
        const int RequestTypeInt = (int)RequestTypeEnum;//35
        readonly IApiWFAcademicService _apiWFAcademicService;
        /// <summary>
        /// Kept in TempData and read with Peek, so the value is not marked for removal when read
        /// and stays across requests; it reads as false when nothing is stored.
        /// </summary>
        private bool CommitteeRequestTrackIsOrdered
        {
            set { TempData["CommitteeRequestTrackIsOrdered"] = value; }
            get { return (bool)(TempData.Peek("CommitteeRequestTrackIsOrdered") ?? false); }
        }
        /// <summary>
        /// Same TempData and Peek pattern; when nothing is stored, a new empty PagingResult is
        /// returned, so readers never get null.
        /// </summary>
        private PagingResult<ApiMasterRequestsSignatureModel> CommitteeSignaturesList
        {
            set { TempData["CommitteeSignaturesList"] = value; }
            get { return (PagingResult<ApiMasterRequestsSignatureModel>)TempData.Peek("CommitteeSignaturesList") ?? new PagingResult<ApiMasterRequestsSignatureModel>(); }
        }
        /// <summary>
        /// The header is set on the service's integration manager before any action runs, so every
        /// later API call from this controller carries the committee request type.
        /// </summary>
        public CommitteeSignatureController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            _apiWFAcademicService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);

        }
        /// <summary>
        /// The track-ordered flag is reset each time the page opens. The real view is returned only
        /// when the user holds the committee signature privilege; otherwise the UnAuthorized view
        /// is returned.
        /// </summary>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            CommitteeRequestTrackIsOrdered = false;
            return CheckAuthorization((int)AcademicPrivileges.CommitteeRequestSignature) ? View() : View(UnAuthorized);
        }


        /// <summary>
        /// Feeds the Kendo grid. The user and type filters are always overwritten with the
        /// logged-in user's code and the committee type, whatever the client sent. The grid's
        /// paging and sorting request is converted into the service's paging request.
        /// </summary>
        public async Task<ActionResult> CommitteeSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
            var CommitteeSignaturesList = response.Response;
            // A null service response becomes an empty page, so the grid receives zero rows
            // instead of a null result.
            if (CommitteeSignaturesList == null)
                CommitteeSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(CommitteeSignaturesList), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Loads the signature form as a partial view. The model is built from the signature id and
        /// the master request id, and a missing request returns 404.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            var getCommitteeresponse = await _apiWFAcademicService.GetCommitteeRequest(model.MasterRequestCode!);
            var request = getCommitteeresponse.Response;
            // For a child request, the committee details come from the parent and the parent
            // navigation is cleared, so only the request and its borrowed committee reach the
            // view.
            if (request != null)
                if (request.MainType > 0)
                {
                    request.AcademicCommittee = request.ParentRequestNavigation.AcademicCommittee;
                    request.ParentRequestNavigation = null;
                }

            if (request == null)
            {
                return HttpNotFound();
            }

            // The step number comes from the request's signature whose code matches id; if no
            // signature matches, it falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? default(int);



            // The partial view reads three ViewBag values: whether the track is ordered, the
            // requesting employee's details and the full request.
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null employee code becomes 0 through GetValueOrDefault before the lookup.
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
                if (model.Approved != (byte)RequestSignatureReply.None)
                {
                    // The client's local time is derived from UtcNow. It is stamped on the model
                    // in Gregorian and Hijri form, together with the current user and the request
                    // type, before the save.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWFAcademicService.SaveSignature(model);


                    // The service returns a user id. A nonzero value is treated as the user to
                    // send the pending template to; zero means no such user, and the
                    // final-approval branch below is used instead.
                    int userId = response.Response;
                    bool status = false;
                    string message;

                    if (response.IsSucceded)
                    {
                        EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                        var currentEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, CurrentUser.UserCode);


                        // The request is fetched again after the save, so the mails are built from
                        // the state the service now holds.
                        var getCommitteeresponse = await _apiWFAcademicService.GetCommitteeRequest(model.MasterRequestCode!);
                        var request = getCommitteeresponse.Response;

                        RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                        var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                        if (request != null)
                            if (request.MainType > 0)
                            {
                                request.AcademicCommittee = request.ParentRequestNavigation.AcademicCommittee;
                                request.ParentRequestNavigation = null;
                            }

                        // The requesting employee's user id is compared with CreatedBy, so the
                        // creator gets a separate mail only when the creator is not the requester.
                        var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());

                        // First mail: the requesting employee gets the approved or rejected
                        // template, if the request type has notifications switched on.
                        if (requestTypes.SendEmailNotification)
                        {
                            var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                            SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                        }

                        // When the request's department approval is Approved, the track can name
                        // extra recipients: a fixed address list and a list of user types.
                        if (request.DepartmentApproval == (byte)RequestSignatureReply.Approved)
                        {
                            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                            var track = trackRepo.GetById(request.TrackCode);

                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                // An empty EmployeeModel carries only the track's address. The
                                // receiver passed to MailBody is null, so the receiver name fields
                                // come out empty.
                                EmployeeModel employee = new EmployeeModel();
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, null);
                                employee.EMail = track.SendEmailAfterTrack;

                                SendMail(employee, emailTemplateModel, request.TrackCode);
                            }

                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // The setting is a comma-separated list of integers; for example,
                                // "3,7" gives one mail to type 3 and one to type 7, each found
                                // relative to the requesting employee. A non-numeric entry makes
                                // int.Parse throw, and the outer catch turns that into the
                                // general-error reply after the signature has already been saved.
                                var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                                foreach (int userType in SendEmailToUserTypes)
                                {
                                    var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                }
                            }

                        }


                        // On a rejection, the creator also gets the rejected template when the
                        // creator is not the requesting employee.
                        if (model.Approved == (byte)RequestSignatureReply.Rejected && userEmployeeCode != request.CreatedBy && requestTypes.SendEmailNotification)
                        {
                            var creatorUser = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, request.CreatedBy);
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }

                        // Example: an approval with userId 42 sends the pending template to user
                        // 42, and the creator gets nothing from this pair of branches. The same
                        // approval with userId 0 sends the approved template to the creator, if
                        // the creator differs from the requester.
                        if (userId != 0 && requestTypes.SendEmailNotification)
                        {
                            var targetEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, userId);
                            var emailTemplateModel = await MailBody(request, (byte)RequestSignatureReply.None, currentEmployee, targetEmployee);
                            SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                        }
                        else
                        {
                            if (model.Approved == (byte)RequestSignatureReply.Approved && userEmployeeCode != request.CreatedBy && requestTypes.SendEmailNotification)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                        }

                        status = true;
                        message = ValidationMessageRes.SaveSuccess;

                    }
                    else
                    {
                        status = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                    // The conditional simply passes status through; it is true only on the success
                    // path.
                    return Json(new
                    {
                        Status = status ? true : false,
                        Message = message
                    });

                }
                else
                    return Json(new
                    {
                        Status = false,
                        Message = ValidationMessageRes.SelectAnotherOption
                    });

            }
            catch (Exception e)
            {

                // Any exception is logged and reported as GeneralError. Mails already sent before
                // the failure stay sent.
                LogInterface.WriteLog(e.ToString(), LogCategory.Exception, "Save  Committee Request Signature Error");
                return Json(new
                {
                    Status = false,
                    Message = ValidationMessageRes.GeneralError
                });
            }


        }

        /// <summary>
        /// Wraps one recipient in a list and sends the template's subject and body under the
        /// committee request type and the given track.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {
            var emailTo = new List<EmployeeModel>() { employee };
            SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, trackId, emailTo, null, null, emailTemplate.Subject, emailTemplate.Body);
        }

        /// <summary>
        /// Builds one mail. The reply code picks the template (None gives pending, Approved gives
        /// approved, Rejected gives rejected), keyed also by the requesting employee's level code,
        /// which is 0 when null. Any other code leaves a new, empty EmailTemplateModel.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype,
            EmployeeModel signatoryEmployee, EmployeeModel receiverUser)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = new EmailTemplateModel();

            switch (emptype)
            {
                case (byte)RequestSignatureReply.None:
                    emailTemplate =
                        emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.CommitteeSignaturePending, employee.LevelCode.GetValueOrDefault());
                    break;
                case (byte)RequestSignatureReply.Approved:
                    emailTemplate =
                        emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.CommitteeApproved, employee.LevelCode.GetValueOrDefault());
                    break;
                case (byte)RequestSignatureReply.Rejected:
                    emailTemplate =
                        emailTemplateRepo.GetEmailTemplate((int)AcademicSignatureTemplates.CommitteeRejected, employee.LevelCode.GetValueOrDefault());
                    break;
            }

            var templateFields = new CommitteeRequestFields();

            // The committee type names are filled only when a type code is set; otherwise both
            // language fields are empty strings.
            if (model.AcademicCommittee.CommitteeTypeCode != null)
            {
                 templateFields.CommitteeTypeAr = model.AcademicCommittee.CommitteeTypeCodeNavigation.Arabic_Name;
                 templateFields.CommitteeTypeEn = model.AcademicCommittee.CommitteeTypeCodeNavigation.Name;
            }
            else
            {
                 templateFields.CommitteeTypeAr = string.Empty;
                 templateFields.CommitteeTypeEn = string.Empty;

            }

        
      
            // A null budget or null hours become "0" because GetValueOrDefault is applied before
            // ToString.
            templateFields.BudgetAmount = model.AcademicCommittee.BudgetAmount.GetValueOrDefault().ToString();
            templateFields.TotalWorkHoursDuration = model.AcademicCommittee.TotalWorkHoursDuration.GetValueOrDefault().ToString();
            templateFields.CouncilTitle = model.AcademicCommittee.CouncilTitle;
            templateFields.Title = model.AcademicCommittee.Title;
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // A null request date falls back to DateTime's default value and formats as
            // "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");

            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            // A null signatory or receiver gives empty name fields. For example, the track-address
            // mail passes a null receiver.
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;

            // The template body is rendered with the filled field object, so the template's
            // placeholders read these property names.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // When the template asks for it, the employee's Arabic or English name is added to the
            // subject after a space. For example, subject "Committee Approved" with the
            // English-name code becomes "Committee Approved" followed by a space and the name. Any
            // other code adds only the space.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                var appendedText = string.Empty;

                switch (emailTemplate.SubjectAppendCode)
                {
                    case (int)SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case (int)SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }
            return emailTemplate;
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // Two flags sum up all rows: anyException marks any failed save or thrown error, and
            // anySaved marks any row the service accepted.
            bool anyException = false;
            bool anySaved = false;
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    if (model.Approved != (byte)RequestSignatureReply.None)
                    {
                        int userId = 0;
                        bool status = false;
                        DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                        var response = await _apiWFAcademicService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // A row counts as saved as soon as the service reports success. An
                        // exception later in that row's mails also sets anyException, so the row
                        // counts both ways.
                        anySaved |= status;
                        if (status)
                        {
                            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            var currentEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, CurrentUser.UserCode);

                            var getRequestResponse = await _apiWFAcademicService.GetCommitteeRequest(model.MasterRequestCode!);
                            var request = getRequestResponse.Response;
                            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                            if (request != null)
                                if (request.MainType > 0)
                                {
                                    request.AcademicCommittee = request.ParentRequestNavigation.AcademicCommittee;
                                    request.ParentRequestNavigation = null;
                                }


                            // In the bulk path, the first mail goes to the requesting employee, and
                            // the creator is told separately only when the creator is not the
                            // requester. As in the single save, each mail goes only when the request
                            // type's SendEmailNotification setting is on.
                            var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                            var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            if (requestTypes.SendEmailNotification)
                            {
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }

                            // On a rejection, the creator gets the rejected template when the
                            // creator is not the requesting employee.
                            if (model.Approved == (byte)RequestSignatureReply.Rejected && userEmployeeCode != request.CreatedBy && requestTypes.SendEmailNotification)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }

                            // Same choice as the single save: a nonzero userId gets the pending
                            // template, otherwise the creator may get the approval. Unlike the
                            // single save, this path sends no track-level mails on department
                            // approval.
                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                var targetEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, userId);
                                var emailTemplateModel = await MailBody(request, (byte)RequestSignatureReply.None, currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            else
                            {
                                if (model.Approved == (byte)RequestSignatureReply.Approved && userEmployeeCode != request.CreatedBy && requestTypes.SendEmailNotification)
                                {
                                    var creatorUser = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, request.CreatedBy);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }
                        else
                        {
                            // A refused save is counted as an error without throwing, and the loop
                            // moves on to the next row.
                            anyException = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception in one row is logged, and the loop goes on with the remaining
                    // rows.
                    anyException = true;
                    LogInterface.WriteLog(e.ToString(), LogCategory.Exception,
                        "Save  Committee Request Signature Error");
                }
            }
            // Example: three rows with two saved and one refused give
            // SaveSuccessWithErrorinSomeRows; all refused give SaveFailed. A list holding only
            // None replies sets neither flag and answers SaveSuccess.
            if (anyException && !anySaved)
            {
                return Json(new
                {
                    Status = false,
                    Message = ValidationMessageRes.SaveFailed
                });
            }
            else if (anyException)
            {
                return Json(new
                {
                    Status = true,
                    Message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows
                });
            }
            else
            {
                return Json(new
                {
                    Status = true,
                    Message = ValidationMessageRes.SaveSuccess
                });
            }
        }


    }
}
