/*
 * Handles the signature screen for publication requests in an academic workflow. Index resets a
 * TempData flag and shows the page, PublicationSignature_Read pages the current user's signature
 * rows from the workflow API for a Kendo grid, and the GET Save loads one request into ViewBag for
 * the signing dialog. The POST Save and SaveRequestSignatureLst store one or many signatures
 * through the same API service, then reload the publication and send notification mails that
 * MailBody builds and SendMail dispatches. Both save actions report their outcome as a JSON object
 * with Status and Message.
 */
using BLL.Common;
using BLL.Logging;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.ERP;
using Models.Logging;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class PublicationSignatureController : WorkFlowBaseController
    {
        #region Variables

        /// <summary>
        /// The enum form is passed to the mail sender. The int form below is used for the API
        /// header, the search filter, the request type lookup and SetFactorBeforeSaveSig.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PublicationRequest;
        private const int RequestTypeInt = (int)RequestType.PublicationRequest;
        private readonly IApiWFAcademicService _apiWFAcademicService;

        /// <summary>
        /// Kept in TempData rather than in a field because a new controller instance serves each
        /// request. Peek reads the value without marking it for removal, so it lasts across later
        /// requests, and a missing entry reads as false.
        /// </summary>
        private bool PublicationRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek("PublicationRequestTrackIsOrdered") ?? false; }
            set { TempData["PublicationRequestTrackIsOrdered"] = value; }
        }

        #endregion



        /// <summary>
        /// Sets the integration header on the injected service before any action runs, so every API
        /// call made through _apiWFAcademicService from this controller carries the publication
        /// request type.
        /// </summary>
        public PublicationSignatureController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            _apiWFAcademicService._integrationManager.HeaderData =
                SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }
        // GET: WFAcademic/PublicationSignature
        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Clears the stored flag each time the page is opened.
            PublicationRequestTrackIsOrdered = false;

            return View();
        }

        /// <summary>
        /// The user and request type filters are overwritten on the server, so values posted by the
        /// grid for these two fields have no effect. Kendo's paging and sorting request is
        /// converted into the API's paging form.
        /// </summary>
        public async Task<ActionResult> PublicationSignature_Read([DataSourceRequest] DataSourceRequest request,
            RequestSearch searchModel)
        {
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFAcademicService.GetRequestSignaturesByUser(searchModel);

            // A null API response becomes an empty page, so the grid shows no rows instead of
            // failing.
            var PublicationSignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(this.ConvertPagingResultToDataSourceResult(PublicationSignaturesList), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the signature model from the signature id and the request id, then loads the
        /// publication so the partial view can show the request, its requester and whether its
        /// track is ordered.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getPublicationresponse = await _apiWFAcademicService.GetPublication(model.MasterRequestCode);

            var request = getPublicationresponse.Response;

            // When MainType is above zero, the request takes its publication details from its
            // parent request, and the parent navigation is then cleared. After this, code can read
            // AcademicPublication directly whatever kind of request it is.
            if (request != null && request.MainType > 0)
            {
                request.AcademicPublication = request.ParentRequestNavigation.AcademicPublication;
                request.ParentRequestNavigation = null;
            }

            var signature =
                request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // StepNumber is 0 when no signature row of the request has the given id.
            model.StepNumber = signature?.StepNumber ?? 0;


            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null EmployeeCode becomes 0 for the lookup.
            ViewBag.EmployeeModel = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            ViewBag.RequestModel = request;

            
            return PartialView(model);
        }

        /// <summary>
        /// Saves one signature and then sends mails. Approved 0 means no option was chosen and is
        /// refused before any API call. In MailBody, 1 selects the approved template and 2 selects
        /// the rejected template.
        /// </summary>
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsSignatureModel model)
        {
            try
            {
                if (model.Approved == 0)
                {
                    return Json(new
                    {
                        Status = false,
                        Message = ValidationMessageRes.SelectAnotherOption
                    });
                }

                // The client's local time, plus its Hijri form, is stamped on the model together
                // with the signer's user code and the request type before the API call.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime),
                    CurrentUser.UserCode, RequestTypeInt);
                var response = await _apiWFAcademicService.SaveSignature(model);
                // The API returns an int that is used below as a user id. A nonzero value receives
                // the pending-signature mail, and 0 sends the flow to the approved-mail branch
                // instead.
                var userId = response.Response;

                var status = false;
                string message;
                if (response.IsSucceded)
                {
                    EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    var currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee,
                        CurrentUser.UserCode);
                    
                    var getPublicationresponse = await _apiWFAcademicService.GetPublication(model.MasterRequestCode);
                    
                    RequestTypeRepository requestTypeRepository =
                        new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                    var request = getPublicationresponse.Response;

                    // Applies the same parent substitution as the GET action. MailBody reads
                    // AcademicPublication, so this must happen before any mail is built.
                    if (request != null && request.MainType > 0)
                    {
                        request.AcademicPublication = request.ParentRequestNavigation.AcademicPublication;
                        request.ParentRequestNavigation = null;
                    }

                    // Track mails depend only on DepartmentApproval and the track's settings, not
                    // on SendEmailNotification. The fixed address gets a mail with no receiver
                    // name, because MailBody gets a null receiver.
                    if (request.DepartmentApproval == 1)
                    {
                        TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                        TrackModel track = trackRepo.GetById(request.TrackCode);
                        if (!String.IsNullOrEmpty(track.SendEmailAfterTrack))
                        {
                            EmployeeModel employee = new EmployeeModel();
                            EmailTemplateModel emailTemplateModel = await
                                MailBody(request, model.Approved, currentEmployee, null);
                            employee.EMail = track.SendEmailAfterTrack;
                            SendMail(employee, emailTemplateModel, request.TrackCode);
                        }
                        //Send Email After Track To User Types
                        if (!String.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                        {
                            // For example, "3,5" gives user types 3 and 5, and each is looked up
                            // relative to the requesting employee. A non-numeric entry makes
                            // int.Parse throw. That exception lands in the catch below and returns
                            // GeneralError, even though the signature was already saved.
                            List<int> SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes
                                .Split(',').Select(int.Parse).ToList();
                            foreach (var userType in SendEmailToUserTypes)
                            {
                                EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(
                                    request.EmployeeCode.GetValueOrDefault(), userType, null);
                                EmailTemplateModel emailTemplateModel = await MailBody(request, model.Approved,
                                    currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }

                        }
                    }

                    // Gives the requesting employee's user id. The creator mails below are skipped
                    // when CreatedBy equals it, because that person already gets the employee
                    // mail.
                    var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                    if (requestTypes.SendEmailNotification)
                    {
                        EmployeeModel employeeRequest =
                            empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());
                        EmailTemplateModel emailTemplateModel = await
                            MailBody(request, model.Approved, currentEmployee, employeeRequest);
                        SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                    }

                    // On a rejection, the creator is mailed the rejected template, unless the
                    // creator is the requesting employee.
                    if ((model.Approved == 2) &&
                        !(userEmployeeCode.HasValue && (request.CreatedBy == userEmployeeCode)) &&
                        requestTypes.SendEmailNotification)
                    {
                        
                        EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0,
                            (int)UserTypes.Employee,
                            request.CreatedBy);
                        EmailTemplateModel emailTemplateModel = await
                            MailBody(request, model.Approved, currentEmployee, creatorUser);
                        SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                    }

                    // A nonzero id from the save receives the pending template (emptype 0). Only
                    // when it is 0 does an approval mail the creator. For example, with Approved
                    // 1, userId 0 and a different creator, the employee and the creator each get
                    // the approved mail. With userId 7, only the employee's approved mail and user
                    // 7's pending mail are sent.
                    if (userId != 0 && requestTypes.SendEmailNotification)
                    {
                        EmployeeModel targetEmployee =
                            empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                        EmailTemplateModel emailTemplateModel = await
                            MailBody(request, 0, currentEmployee, targetEmployee);
                        SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                    }
                    else
                    {
                        if (model.Approved == 1 && !(userEmployeeCode.HasValue && (request.CreatedBy == userEmployeeCode)) && requestTypes.SendEmailNotification)
                        {
                            EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0,
                                (int)UserTypes.Employee,
                                request.CreatedBy);
                            EmailTemplateModel emailTemplateModel = await
                                MailBody(request, model.Approved, currentEmployee, creatorUser);
                            SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                        }
                    }

                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    // The API reported failure, so no mails are sent.
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new
                {
                    Status = status,
                    Message = message,
                });
            }
            catch (Exception ex)
            {
                // Any exception, including one from the mail steps after a successful save, is
                // logged and falls through to the GeneralError reply.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception,
                    "Save Publication Request Signature Error");
            }
            return Json(new
            {
                Status = false,
                Message = ValidationMessageRes.GeneralError,
            });
        }

        /// <summary>
        /// Wraps the single recipient in a list and hands the already built subject and body to the
        /// shared sender, together with the request type and track.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId)
        {
            var employeesModel = new List<EmployeeModel>() { employee };
            SendMailWithEmbeddedImageWFAcademic(RequestTypeEnum, trackId, employeesModel, null, null, emailTemplate.Subject, emailTemplate.Body);
        }

        /// <summary>
        /// Fills an email template for one recipient. emptype selects the template: 0 pending, 1
        /// approved, 2 rejected. Any other value keeps a new blank model. The template is looked up
        /// by its id and by the requester's LevelCode, with null treated as 0.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype,
            EmployeeModel signatoryEmployee, EmployeeModel receiverUser)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

    
            
            // The requester's details, not the signer's, fill the employee fields of every mail.
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case 0:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(
                        (int)AcademicSignatureTemplates.PublicationSignaturePending,
                        employee.LevelCode.GetValueOrDefault(), null);
                    break;
                case 1:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(
                        (int)AcademicSignatureTemplates.PublicationApproved,
                        employee.LevelCode.GetValueOrDefault(), null);
                    break;
                case 2:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(
                        (int)AcademicSignatureTemplates.PublicationRejected,
                        employee.LevelCode.GetValueOrDefault(), null);
                    break;
            }

            PublicationRequestFields templateFields = new PublicationRequestFields();
                        
            // The type name is fetched from the API only when a code is set. Otherwise empty
            // strings are used, so the placeholders render blank.
            if(model.AcademicPublication.PublicationTypeCode != null)
            {
                var response = await _apiWFAcademicService.GetAcademicPublicationType(model.AcademicPublication.PublicationTypeCode);
                var academicPublicationType = response.Response;
                
                templateFields.PublicationTypeName = academicPublicationType.Name;
                templateFields.PublicationTypeNameAr = academicPublicationType.Arabic_Name;
            }
            else
            {
                templateFields.PublicationTypeName = string.Empty;
                templateFields.PublicationTypeNameAr = string.Empty;
            }

            // Handled the same way as the publication type: an API lookup when the code is set,
            // and empty names otherwise.
            if(model.AcademicPublication.PublicationStatusCode != null)
            {
                var responseStatus = await _apiWFAcademicService.GetAcademicPublicationStatus(model.AcademicPublication.PublicationStatusCode);
                var academicPublicationStatus = responseStatus.Response;
                    
                templateFields.PublicationStatusName = academicPublicationStatus.Name;
                templateFields.PublicationStatusNameAr = academicPublicationStatus.Arabic_Name;
            
            }
            else
            {
                templateFields.PublicationStatusName = string.Empty;
                templateFields.PublicationStatusNameAr = string.Empty;
            }

            templateFields.PublicationTitle = model.AcademicPublication.PublicationTitle;
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // A null RequestDate becomes default(DateTime) and prints as "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            // A missing signatory or receiver gives empty names, as with the track mail sent to a
            // fixed address.
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty :
                                             signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr =
                receiverUser == null ? string.Empty : receiverUser.Arabic_Name;

            // The body is rendered as a Razor template, with templateFields as its model.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // The append code adds the requester's Arabic or English name after a space. For
            // example, subject "Publication Approved" with EmployeeNameEn becomes "Publication
            // Approved " followed by the English name. Any other code still adds the space with
            // empty text.
            if (emailTemplate.SubjectAppendCode != null)
            {
                var appendedText = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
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



        /// <summary>
        /// Saves a list of signatures posted as JSON, which JsonFilter turns into the parameter.
        /// Each row has its own try, so one failing row does not stop the rest. Rows with Approved
        /// 0 are skipped and count neither as saved nor as errors.
        /// </summary>
        [HttpPost, SSTAuthorizationActionFilterBefore, JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> SaveRequestSignatureLst(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    if (model.Approved != 0)
                    {

                        int userId = 0;
                        bool status = false;
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime),
                            CurrentUser.UserCode, RequestTypeInt);
                        var response = await _apiWFAcademicService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // anySaved becomes true once any row's save succeeds, and stays true.
                        anySaved |= status;

                        if (status)
                        {
                            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            var currentEmployee = empRepository.GetEmployeeByUserType(0,
                                (int)UserTypes.Employee,
                                CurrentUser.UserCode);

                            // Unlike the single save, this path sends no DepartmentApproval track
                            // mails.
                            var getRequestResponse = await _apiWFAcademicService.GetPublication(model.MasterRequestCode);
                            var request = getRequestResponse.Response;
                            RequestTypeRepository requestTypeRepository =
                                new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                            if (request != null && request.MainType > 0)
                            {
                                // Parent substitution as in the other actions, needed before
                                // MailBody reads AcademicPublication.
                                request.AcademicPublication = request.ParentRequestNavigation.AcademicPublication;
                                request.ParentRequestNavigation = null;
                            }

                            // In the batch path, the employee mail goes to the requesting
                            // employee, and every mail depends on SendEmailNotification, as in
                            // the single save.
                            var userEmployeeCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode.GetValueOrDefault());
                            EmployeeModel employeeRequest =
                                empRepository.GetEmpMiniInfo(request.EmployeeCode.GetValueOrDefault());

                            //Mail To Employee 
                            if (requestTypes.SendEmailNotification)
                            {
                                EmailTemplateModel emailTemplateModel = await
                                    MailBody(request, model.Approved, currentEmployee, employeeRequest);
                                SendMail(employeeRequest, emailTemplateModel, request.TrackCode);
                            }

                            //Mail To Creator User
                            if (model.Approved == 2 && !(userEmployeeCode.HasValue && (request.CreatedBy == userEmployeeCode)) && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0,
                                    (int)UserTypes.Employee,
                                    request.CreatedBy);
                                EmailTemplateModel emailTemplateModel = await
                                    MailBody(request, model.Approved, currentEmployee, creatorUser);
                                SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                            }

                            // Same rule as the single save: a nonzero returned user id gets the
                            // pending mail, and otherwise an approval is mailed to the creator.
                            if (userId != 0 && requestTypes.SendEmailNotification)
                            {
                                EmployeeModel targetEmployee =
                                    empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, userId);
                                EmailTemplateModel emailTemplateModel = await
                                    MailBody(request, 0, currentEmployee, targetEmployee);
                                SendMail(targetEmployee, emailTemplateModel, request.TrackCode);
                            }
                            else
                            {
                                if (model.Approved == 1 && !(userEmployeeCode.HasValue && (request.CreatedBy == userEmployeeCode)) && requestTypes.SendEmailNotification)
                                {
                                    EmployeeModel creatorUser = empRepository.GetEmployeeByUserType(0,
                                        (int)UserTypes.Employee,
                                        request.CreatedBy);
                                    EmailTemplateModel emailTemplateModel = await
                                        MailBody(request, model.Approved, currentEmployee, creatorUser);
                                    SendMail(creatorUser, emailTemplateModel, request.TrackCode);
                                }
                            }
                        }
                        else
                        {
                            // A save that the API reports as failed counts as a row error.
                            anyException = true;
                        }

                    }

                }
                catch (Exception ex)
                {
                    // A row whose save succeeded but whose mail step threw counts as both saved
                    // and failed.
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Publication Request Signature Error");
                }
            }

            // Three outcomes are possible. For example, with 3 rows where 2 save and 1 throws, the
            // reply is Status true with SaveSuccessWithErrorinSomeRows. If all rows fail, it is
            // SaveFailed.
            if (anyException && !anySaved)
                return Json(new
                {
                    Status = false,
                    Message = ValidationMessageRes.SaveFailed,
                });

            if (anyException)
                return Json(new
                {
                    Status = true,
                    Message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows,
                });

            // Also reached when no row was saved at all, for an empty list or one whose rows all
            // have Approved 0.
            return Json(new
            {
                Status = true,
                Message = ValidationMessageRes.SaveSuccess,
            });
        }
    }
}
