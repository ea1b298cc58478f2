/*
 * Serves one reviewer's inbox of signatures for co-extra-curricular activity requests: a grid
 * lists signatures assigned to the signed-in user, a partial view shows one request for signing,
 * and posts save one or many replies through the academic workflow API. After each successful
 * save, the code reloads the request, fills a template through MailBody and sends it through
 * SendMail to the requesting employee, the creator, any user id the save returned and, on
 * department approval, the track's extra recipients. Reloading and parent-copying steps are
 * repeated in each save path because MailBody reads the activity from the request's own
 * AcademicCoExtraCurricularActivity.
 */
#region NameSpaces

#region SystemDefined

using System;
using SSTArchitectureBase.Classes;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Threading.Tasks;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using System.Web;
using System.Net.Http.Headers;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Areas.WorkFlow.Controllers;

#endregion

#region Models
using Models.Common;
using Models.WorkFlow;
using Models.Base;
using Models.Personal;
using static Models.Base.Constants.MailConstants;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
#endregion

#region Helpers
using ERPWeb.Helper;
#endregion
#region BLL
using BLL.Common;
using AutoMapper;
using BLL.Personal;
using BLL.WorkFlow;

#endregion

#endregion

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Every action works on the one request type fixed in RequestTypeEnum; the base controller
    /// supplies authorization, paging conversion, client time and the embedded-image mail sender.
    /// </summary>
    public class CoExtraCurricularActivitySignatureController : WorkFlowBaseController
    {

        /// <summary>
        /// Passed as the request type to the mail sender, while RequestTypeInt feeds searches,
        /// header data, the request-type lookup and signature stamping.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.AcademicCoExtraCurricularActivity;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        /// <summary>
        /// Set once per controller instance in the constructor; its integration manager carries the
        /// header data used for API calls.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;
        #region Properties

        /// <summary>
        /// Peek reads TempData without marking the entry for removal, so the flag survives further
        /// requests; a missing entry reads as false.
        /// </summary>
        private bool CoExtraCurricularActivityRequestTrackIsOrdered
        {
            get { return (bool)(TempData.Peek("CoExtraCurricularActivityRequestTrackIsOrdered") ?? false); }
            set { TempData["CoExtraCurricularActivityRequestTrackIsOrdered"] = value; }
        }
        /// <summary>
        /// Header data is built from the request type before any action runs, so every API call
        /// made through this service in this controller carries it.
        /// </summary>
        public CoExtraCurricularActivitySignatureController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            _apiWFAcademicService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        #region Index

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // The flag is reset before the privilege check, so even an unauthorized visit clears
            // it.
            CoExtraCurricularActivityRequestTrackIsOrdered = false;
            if (!CheckAuthorization((int)AcademicPrivileges.CoExtraCurricularActivitySignature))
                return View(UnAuthorized);
            return View();
        }

        /// <summary>
        /// Returns grid rows for the Kendo data source; the user id and request type are
        /// overwritten on the search model, so values posted for them are ignored.
        /// </summary>
        public async Task<ActionResult> CoExtraCurricularActivitySignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Kendo's page, sort and filter state is turned into the API's paging request, and the
            // paged result is turned back for the grid.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);
            // A null API response yields an empty paging result, so the grid shows no rows instead
            // of failing.
            PagingResult<ApiMasterRequestsSignatureModel> CoExtraCurricularActivitySignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult<ApiMasterRequestsSignatureModel>(CoExtraCurricularActivitySignaturesList), JsonRequestBehavior.AllowGet);

        }

        #endregion

        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // Builds the signature model from the signature id and the master request code taken
            // from requestId.
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            WebApiResponse<ApiMasterRequestsModel> getCoExtraCurricularActivityresponse = await _apiWFAcademicService.GetCoExtraCurricularActivityRequest(model.MasterRequestCode);

            ApiMasterRequestsModel request = getCoExtraCurricularActivityresponse.Response;
            // A request with MainType above zero keeps its activity details on the parent request;
            // they are copied onto this request and the parent link is dropped so the view and
            // mail code find them in one place.
            if (request != null && request.MainType > 0)
            {
                request.AcademicCoExtraCurricularActivity = request.ParentRequestNavigation.AcademicCoExtraCurricularActivity;
                request.ParentRequestNavigation = null;
            }

            // The step number comes from the signature whose code matches id; when none matches,
            // StepNumber becomes 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            // Lets the view know whether the request's track is ordered.
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            // Employee details for the request's employee go to the view; a missing EmployeeCode
            // is looked up as 0.
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            ViewBag.EmployeeModel = empRepository.GetEmployeeInfo(request.EmployeeCode ?? 0);
            ViewBag.RequestModel = request;

            return PartialView(model);
        }

        /// <summary>
        /// Answers with JSON holding status and message; an Approved of 0 is refused before
        /// anything is saved.
        /// </summary>
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsSignatureModel model)
        {
            try
            {
                if (model.Approved != 0)
                {
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    // Stamps the signature with the client's local time, its Hijri form, the
                    // current user and the request type before it is sent to the API.
                    model.SetFactorBeforeSaveSig(clientDateTime, clientDateTime.ConvertDateToHijri(), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWFAcademicService.SaveSignature(model);

                    // A non-zero Response is a user id that gets the pending-signature mail
                    // further down; 0 sends the flow to the else branch for approval mails to the
                    // creator.
                    int userId = response.Response;
                    var status = false;
                    string message;
                    // Every mail step runs only after the API reports success; a failed save
                    // returns SaveFailed with no mail sent.
                    if (response.IsSucceded)
                    {
                        var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                        var currentEmployee = empRepository.GetEmployeeByUserType(0, (Int16)UserTypes.Employee, CurrentUser.UserCode);
                        // The request is fetched again after saving so mails reflect the state the
                        // save left behind.
                        var getCoExtraCurricularActivityresponse = await _apiWFAcademicService.GetCoExtraCurricularActivityRequest(model.MasterRequestCode);
                        ApiMasterRequestsModel request = getCoExtraCurricularActivityresponse.Response;
                        if (request != null && request.MainType > 0)
                        {
                            request.AcademicCoExtraCurricularActivity = request.ParentRequestNavigation.AcademicCoExtraCurricularActivity;
                            request.ParentRequestNavigation = null;
                        }

                        // The user id linked to the request's employee, compared below with
                        // CreatedBy to decide whether the creator is someone other than the
                        // employee and needs a mail of their own.
                        int? userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode ?? 0);
                        var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                        var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                        #region Sends Email

                        // When the request type has SendEmailNotification set, the requesting
                        // employee gets a mail whose template matches the reply given (approved or
                        // rejected).
                        if (requestTypes.SendEmailNotification)
                        {
                            var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode ?? 0);
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                            SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                        }
                        // The track's extra recipients are mailed only when the request's
                        // department approval equals Approved, whatever reply this signature gave.
                        if (request.DepartmentApproval == (byte)RequestSignatureReply.Approved)
                        {
                            //For SendEmailAfterTrack
                            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                            var track = trackRepo.GetById(request.TrackCode);
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                var employee = new EmployeeModel();
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, null);
                                employee.EMail = track.SendEmailAfterTrack;
                                SendMail(employee, emailTemplateModel, request.TrackCode);
                            }
                            //For SendEmailAfterTrackToUserTypes
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                // A list such as "3,7" gives user types 3 and 7, each found for
                                // the request's employee and mailed in turn; a non-numeric entry
                                // throws and is caught below, which returns the general error.
                                var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var userType in SendEmailToUserTypes)
                                {
                                    var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode ?? 0, userType);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee);
                                    SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }

                        //to request creator
                        if (model.Approved == (int)RequestSignatureReply.Rejected && userEmployeeCode != request.CreatedBy
                            && requestTypes.SendEmailNotification)
                        {
                            // Reached for a rejection when the creator's user id differs from the
                            // employee's; a null user id from the lookup also counts as different.
                            var creatorUser = empRepository.GetEmployeeByUserType(0, (Int16)UserTypes.Employee, request.CreatedBy);
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }
                        // A user id returned by the save gets the pending-signature template,
                        // since RequestSignatureReply.None is passed as the reply.
                        if (userId != 0 && requestTypes.SendEmailNotification)
                        {
                            var targetEmployee = empRepository.GetEmployeeByUserType(0, (Int16)UserTypes.Employee, userId);
                            var emailTemplateModel = MailBody(request, (byte)RequestSignatureReply.None, currentEmployee, targetEmployee);
                            SendMail(targetEmployee, await emailTemplateModel, request.TrackCode);
                        }
                        else
                        {
                            // Without a returned user id, an approval also goes to the creator
                            // when the creator is not the employee. Example: save returns 0,
                            // Approved is Approved, CreatedBy 12 and the employee's user id 40, so
                            // user 12 gets the approved mail.
                            if (model.Approved == (int)RequestSignatureReply.Approved && userEmployeeCode != request.CreatedBy
                                && requestTypes.SendEmailNotification)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType(0, (Int16)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                        }
                        #endregion
                        // Success is reported only after every mail call returned; an exception in
                        // any of them ends in the general error instead.
                        status = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        status = false;
                        message = ValidationMessageRes.SaveFailed;
                    }

                    // The JSON carries a bool status and a localized message for the client to
                    // show.
                    return Json(new { status = status, message = message });
                }
                else
                {
                    // An Approved of 0 means no reply was chosen, so the user is asked to pick
                    // another option.
                    return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged as warnings and the action falls through to the
                // general-error JSON below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Warning, "Save  CoExtraCurricularActivity Request Signature Error", false);
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// Wraps a single recipient in a list because the base mail sender takes a list; the two
        /// nulls are passed for its optional arguments.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {
            var employeelst = new List<EmployeeModel>() { employee };
            SendMailWithEmbeddedImageWFAcademic(RequestTypeEnum, trackId, employeelst, null, null, emailTemplate.Subject, emailTemplate.Body);
        }


        /// <summary>
        /// Chooses a template by the reply code in emptype, fills it with request and employee
        /// fields, then finishes the subject. The template lookup also uses the employee's level
        /// code, with 0 when it is missing.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser)
        {
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            var employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode ?? 0);

            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            // Only Approved, Rejected and None have cases; any other code leaves the empty
            // EmailTemplateModel created above.
            switch (emptype)
            {
                case (int)RequestSignatureReply.Approved:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((Int16)AcademicSignatureTemplates.CoExtraCurricularActivityApproved, employee.LevelCode ?? 0);
                    break;
                case (int)RequestSignatureReply.Rejected:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((Int16)AcademicSignatureTemplates.CoExtraCurricularActivityRejected, employee.LevelCode ?? 0);
                    break;
                case (int)RequestSignatureReply.None:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((Int16)AcademicSignatureTemplates.CoExtraCurricularActivitySignaturePending, employee.LevelCode ?? 0);
                    break;
            }

            // Fields read by the Razor template in both languages; a null signatory or receiver
            // leaves an empty name instead of failing.
            CoExtraCurricularActivityRequestFields templateFields = new CoExtraCurricularActivityRequestFields
            {
                LogisticAr = model.AcademicCoExtraCurricularActivity.LogisticCodeNavigation.Arabic_Name,
                LogisticEn = model.AcademicCoExtraCurricularActivity.LogisticCodeNavigation.Name,
                SemesterAr = model.AcademicCoExtraCurricularActivity.SemesterCodeNavigation.Arabic_Name,
                SemesterEn = model.AcademicCoExtraCurricularActivity.SemesterCodeNavigation.Name,
                DirectBudget = model.AcademicCoExtraCurricularActivity.DirectBudget,
                StudentsCount = model.AcademicCoExtraCurricularActivity.StudentsCount,
                TotalContactHours = model.AcademicCoExtraCurricularActivity.TotalContactHours,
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

            // The stored body is treated as a Razor template and rendered against templateFields,
            // replacing the body text.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
            // The subject is extended only when an append code is set; a code other than the two
            // handled name values adds just a trailing space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedText = string.Empty;
                switch (emailTemplate.SubjectAppendCode)
                {
                    case (byte)SubjectAppendItems.EmployeeNameAr: appendedText = employee.Arabic_Name; break;
                    case (byte)SubjectAppendItems.EmployeeNameEn: appendedText = employee.English_Name; break;
                }
                // For example a subject "Request approved" with code EmployeeNameEn becomes
                // "Request approved" followed by a space and the employee's English name.
                emailTemplate.Subject = (emailTemplate.Subject + " " + appendedText);
            }
            return emailTemplate;
        }

        #endregion

        #region RequestSignature

        /// <summary>
        /// The JSON filter binds the posted lstRequestSignatureModel payload to the list of
        /// signature models.
        /// </summary>
        [HttpPost, SSTAuthorizationActionFilterBefore, JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            // anyException is set by failed saves and by thrown exceptions; anySaved records
            // whether at least one row saved, and both decide the final message.
            var anyException = false;
            var anySaved = false;
            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    // Each row is saved independently inside its own try, so one failing row
                    // neither stops the loop nor undoes rows already saved.
                    if (model.Approved != 0)
                    {
                        int userId = 0;
                        bool status = false;
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        // Each row gets its own client time stamp, taken just before its save.
                        model.SetFactorBeforeSaveSig(clientDateTime, clientDateTime.ConvertDateToHijri(), CurrentUser.UserCode, RequestTypeInt);
                        var response = await _apiWFAcademicService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // The OR keeps anySaved true once any row has saved, whatever later rows
                        // do.
                        anySaved |= status;
                        if (status)
                        {
                            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            var currentEmployee = empRepository.GetEmployeeByUserType(0, (Int16)UserTypes.Employee, CurrentUser.UserCode);
                            var getRequestResponse = await _apiWFAcademicService.GetCoExtraCurricularActivityRequest(model.MasterRequestCode);
                            ApiMasterRequestsModel request = getRequestResponse.Response;
                            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                            // The same parent-to-child copy as in the single Save is applied
                            // before building mails. Unlike the single Save, this path sends no
                            // after-track mails on department approval.
                            if (request != null && request.MainType > 0)
                            {
                                request.AcademicCoExtraCurricularActivity = request.ParentRequestNavigation.AcademicCoExtraCurricularActivity;
                                request.ParentRequestNavigation = null;
                            }
                            // In batch mode the first mail goes to the request's employee when
                            // SendEmailNotification is set for the request type, as in the single
                            // Save.
                            int? userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode ?? 0);
                            var employeeRequest = empRepository.GetEmpMiniInfo(request.EmployeeCode ?? 0);
                            if (requestTypes.SendEmailNotification)
                            {
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }

                            //to request creator if Rejected model
                            if (model.Approved == (int)RequestSignatureReply.Rejected && userEmployeeCode != request.CreatedBy && requestTypes.SendEmailNotification)
                            {
                                var creatorUser = empRepository.GetEmployeeByUserType(0, (Int16)UserTypes.Employee, request.CreatedBy);
                                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }
                            // As in the single Save, a returned user id gets the pending template;
                            // otherwise an approval may go to a creator other than the employee.
                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                var targetEmployee = empRepository.GetEmployeeByUserType(0, (Int16)UserTypes.Employee, userId);
                                var emailTemplateModel = await MailBody(request, (byte)RequestSignatureReply.None, currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            else
                            {
                                if (model.Approved == (int)RequestSignatureReply.Approved && userEmployeeCode != request.CreatedBy && requestTypes.SendEmailNotification)
                                {
                                    var creatorUser = empRepository.GetEmployeeByUserType(0, (Int16)UserTypes.Employee, request.CreatedBy);
                                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                            }


                        }
                        else
                        {
                            // A save the API reports as failed counts as a row error even though
                            // no exception was thrown.
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The row's exception is logged and flagged, and the loop moves on to the next
                    // row.
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Warning, "Save  Co-Extra Curricular Activity Request Signature Error", false);

                }
            }
            // A failure with no row saved is reported as a plain failure. With some rows saved,
            // status stays true and only the message reports partial errors. Rows with
            // Approved equal to 0 are skipped silently and never count as failures.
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
        #endregion
    }
}
