/*
 * Serves the signing side of research profile workflow requests: a grid of the current user's
 * signatures of this request type, a signing form for one signature, and saving one or many
 * signatures through the academic API service. After a save succeeds, the request is loaded again
 * and emails are sent, chosen by the Approved value (1 approve, 2 reject; 0 is refused), by the
 * user id the save returns, and by the request type's and track's settings. MailBody builds each
 * email from a stored template filled with requester and signatory data, and SendMail sends it to
 * a single recipient. The request type is fixed per controller; the constructor writes it into the
 * service's integration header before any action runs.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Logging;
using ERPWeb.Helper;
using AutoMapper;
using System.Threading.Tasks;
using Models.WorkFlow;
using System.Transactions;
using BLL.Common;
using BLL.Personal;
using Models.Common;
using Models.Personal;
using Models.WorkFlow.ApiDto;
using ERPWeb.Helper;
using Models.WorkFlow.AcademicDto;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// CurrentUser, ConnectionString, CurrentLanguage, GetClientDateTime, the paging converters and
    /// SendMailWithEmbeddedImageWFAcademic are not declared here, so they come from
    /// WorkFlowBaseController.
    /// </summary>
    public class ResearchProfileSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// The same request type in enum and int form; the int form goes into the API header, the
        /// grid search filter, the request type lookup and SetFactorBeforeSaveSig.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.ResearchProfileRequest;
        private const int RequestTypeInt = (int)RequestType.ResearchProfileRequest;

        /// <summary>
        /// Every API call in this controller goes through this service, whose integration manager
        /// gets its header data in the constructor.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;

        public ResearchProfileSignatureController(
            IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            // The header is built from RequestTypeInt once per controller instance, so later calls
            // through this service run with that header already set.
            _apiWFAcademicService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Traits
        /// <summary>
        /// Returns the grid page only; the rows are loaded by ResearchProfileSignature_Read.
        /// </summary>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Feeds the Kendo grid: it converts Kendo's paging request to the API's paging request,
        /// asks for the user's signatures, and converts the paged result back to a
        /// DataSourceResult.
        /// </summary>
        public async Task<ActionResult> ResearchProfileSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {

            // User id and request type are overwritten after binding, so values posted by the
            // client for these two filters are ignored and only the current user's research
            // profile signatures are returned.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
            // A null Response is replaced by an empty paging result, so the grid gets an empty
            // result in that case.
            var researchProfileSignaturesList = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<Models.WorkFlow.ApiDto.ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(researchProfileSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            var getResearchProfileresponse = await _apiWFAcademicService.GetResearchProfile(model.MasterRequestCode);
            var request = getResearchProfileresponse.Response;

            // For edit requests the parent's AcademicResearchProfile is copied onto this request,
            // so the view reads the parent's profile through request.AcademicResearchProfile.
            if (request != null && request.MainType > 0)// this is edit record request type
            {
                request.AcademicResearchProfile = request.ParentRequestNavigation.AcademicResearchProfile;
                //Nullify that table to prevent unwanted mapping
                request.ParentRequestNavigation = null;
            }

            // The step number comes from the request's own signature list; if no signature has
            // code id, StepNumber is 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            // The view gets the track's IsOrdered flag, the requester's employee info and the
            // whole request through ViewBag.
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeModel = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());

            //Add aditional settings
            ViewBag.RequestModel = request;

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsSignatureModel model)
        {
            try
            {
                if (model.Approved != 0)//If Stay on
                {
                    // The stored times come from the client time derived from UTC, and the Hijri
                    // date is computed from that client time, not from server time.
                    var serverDateTime = DateTime.UtcNow;
                    var clientDateTime = GetClientDateTime(serverDateTime);

                    //set common inputs
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWFAcademicService.SaveSignature(model);
                    // The saved signature's response value is a user id; further down a nonzero
                    // value makes that user receive the pending template.
                    int userId = response.Response;
                    bool status = false;
                    string message;

                    if (response.IsSucceded)
                    {
                        // The signing user as an employee record; it fills the signatory name in
                        // every email sent below.
                        var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
                        var currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee,
                            CurrentUser.UserCode);

                        var getResearchProfileresponse = await _apiWFAcademicService.GetResearchProfile(model.MasterRequestCode);
                        var request = getResearchProfileresponse.Response;

                        var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                        // The request type's SendEmailNotification flag gates the requester,
                        // creator and forward emails below, but not the department track emails.
                        var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                        if (request != null && request.MainType > 0)// this is edit record request type
                        {
                            request.AcademicResearchProfile = request.ParentRequestNavigation.AcademicResearchProfile;
                            //Nullify that table to prevent unwanted mapping
                            request.ParentRequestNavigation = null;
                        }

                        #region Send Email to Notification Emails by department
                        // Department track emails are sent only when the request's
                        // DepartmentApproval is 1, and then use the settings of the request's
                        // track.
                        if (request.DepartmentApproval == 1)
                        {
                            var trackRepo = new BLL.WorkFlow.TrackRepository(ConnectionString, CurrentLanguage);
                            var track = trackRepo.GetById(request.TrackCode);

                            // The whole SendEmailAfterTrack string is put as-is into the EMail of
                            // a blank EmployeeModel, so SendMail can send to it like any employee.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                EmployeeModel employee = new EmployeeModel();
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee);
                                employee.EMail = track.SendEmailAfterTrack;
                                SendMail(employee, emailTemplateModel, request.TrackCode);
                            }

                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // The setting is a comma-separated list of user types, e.g. "3,5"
                                // gives [3, 5]; each type is resolved to an employee tied to the
                                // requester and mailed separately. A non-numeric entry makes
                                // int.Parse throw, which ends in the GeneralError reply.
                                List<int> SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var userType in SendEmailToUserTypes)
                                {
                                    var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType, null);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }
                        #endregion

                        // The requester's user id; it keeps the creator from getting a second mail
                        // when the creator is the requester's own user.
                        int? userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());

                        #region Send Email to Requester
                        // The requester gets a mail on every successful signature when the request
                        // type has notifications on; the template follows model.Approved.
                        if (requestTypes.SendEmailNotification)
                        {
                            var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                            SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                        }
                        #endregion

                        #region Send Email to Request Creator in case Request Rejected
                        // Example: Approved 2, CreatedBy 17 and requester user id 17 gives false,
                        // because the requester was already mailed above; if the requester has no
                        // user id, the creator is always mailed on rejection.
                        var canManagerSolve = model.Approved == 2 && !(userEmployeeCode.HasValue && request.CreatedBy == userEmployeeCode.Value) && requestTypes.SendEmailNotification;

                        if (canManagerSolve)
                        {
                            var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }
                        #endregion

                        #region Send Email to Requester in case Forward
                        // A nonzero returned user id gets the pending template (emptype 0). The
                        // else below belongs to this if, since the region directive between them
                        // does not split the statement, so the approval mail to the creator goes
                        // out only when no next user was returned.
                        if (userId != 0 && requestTypes.SendEmailNotification)
                        {
                            var targetEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                            var emailTemplateModel = await MailBody(request, 0, currentEmployee, targetEmployee);
                            SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                        }
                        #endregion
                        else
                        {
                            #region Send Email to Request Creator in case Request Approved
                            // Same exclusion as the rejection case: the creator is mailed only
                            // when different from the requester's own user.
                            var canManagerApprove = model.Approved == 1 && !(userEmployeeCode.HasValue && request.CreatedBy == userEmployeeCode.Value) && requestTypes.SendEmailNotification;

                            if (canManagerApprove)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                            #endregion
                        }

                        // Success is reported only after every email step has finished without
                        // throwing.
                        status = true;
                        message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        status = false;
                        message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                    }

                    // Every reply from this action has the shape { Status, Message }, with Message
                    // taken from the validation resources.
                    return Json(new { Status = status, Message = message });
                }
                else
                {
                    return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.SelectAnotherOption });
                }
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the GeneralError reply below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, @"Save Research Profile Request Signature Error");
            }

            return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        #region private Function
        /// <summary>
        /// Wraps one recipient in a list and sends through the base helper with this controller's
        /// request type and the given track; the two null arguments are passed as they are.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {
            var employees = new List<EmployeeModel>
            {
                employee
            };

            SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt,
                trackId,
                employees,
                null,
                null,
                emailTemplate.Subject,
                emailTemplate.Body);
        }

        /// <summary>
        /// Builds the email for one recipient. emptype picks the template (0 pending, 1 approved, 2
        /// rejected); any other value keeps the new, empty EmailTemplateModel. The template is
        /// chosen by the requester's level code, and the body is filled from the requester, the
        /// signatory and the optional receiver.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(
            ApiMasterRequestsModel model,
            byte emptype,
            EmployeeModel signatoryEmployee,
            EmployeeModel receiverUser = null)
        {
            // Reads model.AcademicResearchProfile, so callers with edit requests must first copy
            // the parent's profile onto the request, as every caller here does.
            var response = await _apiWFAcademicService.GetAcademicResearchProfileType(model.AcademicResearchProfile.ResearchProfileTypeCode);

            var academicResearchProfileType = response.Response;

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The employee data in the email is always the requester's (model.EmployeeCode),
            // whoever receives the mail; the receiver only fills the ReceiverUserName fields.
            var employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = new EmailTemplateModel();

            switch(emptype)
            {
                // employee 
                case 0:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)Models.Base.AcademicSignatureTemplates.ResearchProfileSignaturePending, employee.LevelCode.GetValueOrDefault(), null);

                    break;
                // manager
                case 1:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)Models.Base.AcademicSignatureTemplates.ResearchProfileApproved, employee.LevelCode.GetValueOrDefault(), null);

                        break;
                // rejected
                case 2:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)Models.Base.AcademicSignatureTemplates.ResearchProfileRejected, employee.LevelCode.GetValueOrDefault(), null);

                        break;
            }

            // A missing RequestDate becomes DateTime.MinValue and prints as "0001-01-01"; a null
            // signatory or receiver gives empty name fields.
            var templateFields = new AcademicResearchProfileFields
            {
                ResearchProfileTypeName =  academicResearchProfileType.Name,
                ResearchProfileTypeNameAr =  academicResearchProfileType.Arabic_Name,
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
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
            };

            // The template body is a Razor text rendered against templateFields, so its
            // placeholders must match the property names of AcademicResearchProfileFields.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // An optional suffix for the subject: the requester's Arabic or English name,
            // depending on the template's SubjectAppendCode.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedText = string.Empty;

                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }

                // Char plus string concatenates, e.g. subject "Approved" with EmployeeNameEn gives
                // "Approved " followed by the name; a code matching neither case appends only the
                // space.
                emailTemplate.Subject += ' ' + appendedText;
            }

            return emailTemplate;
        }

        #endregion

        #region Multi Sign
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            var anyException = false;
            var anySaved = false;

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    if (model.Approved != 0)//If Stay on
                    {
                        var userId = 0;
                        var status = false;

                        var serverDateTime = DateTime.UtcNow;
                        var clientDateTime = GetClientDateTime(serverDateTime);

                        model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                        var response = await _apiWFAcademicService.SaveSignature(model);

                        userId = response.Response;
                        status = response.IsSucceded;
                        // Set once any item saves and never reset; together with anyException it
                        // picks the reply at the end.
                        anySaved |= status;

                        if (status)
                        {
                            var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
                            var currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee,
                                CurrentUser.UserCode);

                            var getRequestResponse = await _apiWFAcademicService.GetResearchProfile(model.MasterRequestCode);
                            var request = getRequestResponse.Response;
                            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);


                            if (request != null && request.MainType > 0)// this is edit record request type
                            {
                                request.AcademicResearchProfile = request.ParentRequestNavigation.AcademicResearchProfile;
                                //Nullify that table to prevent unwanted mapping
                                request.ParentRequestNavigation = null;
                            }

                            // In bulk mode the requester gets a mail under the same
                            // SendEmailNotification check used by the single save.
                            int? userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                            var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                            EmailTemplateModel emailTemplateModel;
                            if (requestTypes.SendEmailNotification)
                            {
                                emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);

                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }

                            #region Send Email to Requester's Manager in case Request Rejected
                            // On rejection the creator is mailed with the same template, unless
                            // the creator is the requester's own user, who was mailed above.
                            if (model.Approved == 2 && !(userEmployeeCode.HasValue && request.CreatedBy == userEmployeeCode.Value) && requestTypes.SendEmailNotification)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                            #endregion

                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                var targetEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                                emailTemplateModel = await MailBody(request, 0, currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            else
                            {
                                #region Send Email to Requester's Manager in case Request Approved
                                if (model.Approved == 1 && !(userEmployeeCode.HasValue && request.CreatedBy == userEmployeeCode.Value) && requestTypes.SendEmailNotification)
                                {
                                    var creatorUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, request.CreatedBy);
                                    emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            // A save that the API reports as failed counts as an error, just like
                            // an exception.
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, @"Save Research Profile Request Signature Error");
                }
            }

            // Example: three items where the first saves and the second fails gives anySaved and
            // anyException both true, so the reply is Status true with
            // SaveSuccessWithErrorinSomeRows. Only when nothing saved and something failed is the
            // reply SaveFailed.
            if (anyException && !anySaved)
            {
                return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.SaveFailed });
            }

            // An exception thrown while mailing after a successful save sets both flags, so that
            // item also produces the partial-success message.
            if (anyException)
            {
                return Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
            }

            // Reached when no item failed, including an empty list or a list where every item has
            // Approved 0.
            return Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess });
        }
        #endregion

        #endregion
    }
}
