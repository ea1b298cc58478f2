/*
 * Runs the signing screen for change-section/department workflow requests: it lists the current
 * user's pending signatures in a Kendo grid, shows a single signature form, and saves one or more
 * signatures through the workflow API service. The constructor stamps the service's integration
 * header with this request type before any action runs. Index resets the ordered-track flag kept
 * in TempData and puts the comment-mandatory flags in ViewBag for the view. The private e-mail
 * helpers choose recipients from the track and request settings, then build each message in
 * MailBody from a stored template filled with the request's old and new division, department and
 * section names.
 */
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Every action works on the single request type held in the constants below, so each API call
    /// and repository lookup is limited to change-section/department requests.
    /// </summary>
    public class ChangeSectionDepartRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// The int copy is the form the API, the repository and the header factory take; it is a
        /// compile-time constant, so it can also be used in constant expressions.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.ChangeSectionDepartRequest;
        const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Peek reads the TempData entry without marking it for removal, so the flag lasts across
        /// later requests until it is overwritten. A missing entry, or one that is not a bool,
        /// reads as false.
        /// </summary>
        private bool ChangeSectionDepartRequestTrackIsOrdered
        {
            get
            {
                return TempData.Peek("ChangeSectionDepartRequestTrackIsOrdered") as bool? ?? false;
            }
            set { TempData["ChangeSectionDepartRequestTrackIsOrdered"] = value; }
        }


        /// <summary>
        /// The header is set once per controller instance, before any action runs, so every later
        /// call through the service's integration manager carries this request type.
        /// </summary>
        public ChangeSectionDepartRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        /// <summary>
        /// Loads the request type through the API so the view knows whether approving or refusing
        /// needs a comment.
        /// </summary>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {

            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            // A null API response ends the action with the failure view, and the ViewBag flags are
            // never set.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var result = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;

            // Each fresh visit to the page clears the ordered-track flag.
            ChangeSectionDepartRequestTrackIsOrdered = false;
            return View();
        }

        /// <summary>
        /// Kendo grid read action: it turns the grid's paging and sorting request into the API's
        /// paging request and returns one page of signatures as JSON.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ChangeSectionDepartRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These three fields are always overwritten on the server, so any user id, request
            // type or paging the client sends in the search model is replaced.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var result = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            
            var ChangeSectionDepartSignaturesList = result.Response;

            // A null page becomes an empty paging result, so the grid gets an empty data set
            // instead of a null.
            if (ChangeSectionDepartSignaturesList == null) 
                ChangeSectionDepartSignaturesList = new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();
            
            return Json(ConvertPagingResultToDataSourceResult(ChangeSectionDepartSignaturesList), JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Builds the partial view for one signature row. id is the signature code and requestId is
        /// the master request code that is passed to the API.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getChangeSectionDepartresponse = await _apiWorkFlowService.GetChangeSectionDepartRequest(model.MasterRequestCode);
            var request = getChangeSectionDepartresponse.Response;

            // When MainType is above zero, the change details live on the parent request. They are
            // copied onto this request and the parent link is cleared, so the view and the mail
            // helpers find them in one place.
            if (request != null && request.MainType > 0)
            {
                request.ChangeSectionDepartRequest = request.ParentRequestNavigation.ChangeSectionDepartRequest;
                request.ParentRequestNavigation = null;
            }

            // A missing request returns the failure response before the request is read.
            if (request == null)
                return View(ApiResponseFailure);

            // If no signature on the request has this code, the step number falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;

            // The comment-mandatory flags come here from a direct repository read with the
            // connection string and current language, not from the API call that Index uses.
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return PartialView(model);
        }

        /// <summary>
        /// Batch save: the JSON filter binds the posted JSON array to the list. Each signature is
        /// saved in turn, and a failure in one row does not stop the rest.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            string message = string.Empty;
            bool status = false;
            // If any row still has Approved equal to 0, the whole batch is rejected before
            // anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));
            
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    var userId = 0;
                    // The time is taken from UTC and converted to client time for each row, and
                    // the same moment is passed in both Gregorian and Hijri form.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;

                    // A response marked as not succeeded is counted the same way as a thrown
                    // exception.
                    if (!status)
                        anyException = true;

                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.WorkFlow,
                                                "Save  Change Section Depart Request Signature Error");
                }
            }

            // Only a single-row batch reports an outright failure. For example, with three rows
            // where one fails, the code goes past this check and returns success with the "errors
            // in some rows" message.
            if ((anyException) && (lstRequestSignatureModel.Count == 1))
            {
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SaveFailed));
            }

            // The hub is started on every path past this point, including a batch of several rows
            // in which all of them failed.
            StartWorkFlowHub((RequestType)RequestTypeInt);

            if (anyException)
            {
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            }

            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));

        }

        /// <summary>
        /// Sends the notification e-mails for a saved signature. Each branch also needs
        /// SendEmailNotification on the request type, and the branches run in order, so a single
        /// call can send several messages.
        /// </summary>
        private async Task SendTargetEmail(ApiMasterRequestsSignatureModel model, EmployeeRepository empRepository, TrackRepository trackRepo,
                                           RequestTypeModel requestTypes, int userId,
                                            EmployeeModel currentEmployee, ApiMasterRequestsModel request)
        {
            // The track e-mails go out only when DepartmentApproval equals 1. One goes to the
            // fixed address on the track, and one goes to each listed user type.
            if ((request.DepartmentApproval == 1) && requestTypes.SendEmailNotification)
            {

                TrackModel track = trackRepo.GetById(request.TrackCode);

                if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                {
                    // A blank employee that carries only the track's address acts as the receiver,
                    // and the after-track template replaces the reply-based one.
                    EmployeeModel employee = new EmployeeModel();
                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee,null, track.EmailAfterTrackTemplateCode);
                    employee.EMail = track.SendEmailAfterTrack;
                    SendMail(employee, emailTemplateModel, request);
                }

                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {

                    // The user types are a comma-separated list of integers, so "3,7" becomes [3,
                    // 7]. int.Parse throws on any entry that is not a number.
                    var SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',')
                                                                .Select(int.Parse)
                                                                .ToList();
                    foreach (var userType in SendEmailToUserTypes)
                    {


                        // Each user type is resolved against the request's employee, with 0
                        // standing in for a missing code. Types that find no employee are skipped
                        // without sending.
                        var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType);

                        if (targetEmployee != null)
                        {
                            var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, targetEmployee, track.EmailUserTypeAfterTrackTemplateCode);                          
                            SendMail(targetEmployee, emailTemplateModel, request);
                        }
                    }
                }

            }

            // When Approved is 2, the creator of the request is told.
            if ((model.Approved == 2) && requestTypes.SendEmailNotification)
            {
                var creatorUser = empRepository.GetEmployeeByUserType(0, 15, request.CreatedBy);
                var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                SendMail(creatorUser, emailTemplateModel, request);
            }

            // A non-zero userId sends mail to that user and passes reply type 0 into MailBody.
            // Only when userId is 0 does an approval (Approved 1) notify the creator.
            if (userId != 0 && requestTypes.SendEmailNotification)
            {
                var targetEmployee = empRepository.GetEmployeeByUserType(0, 15, userId);            
                var emailTemplateModel = MailBody(request, 0, currentEmployee, targetEmployee);
                SendMail(targetEmployee, await emailTemplateModel, request);
            }
            else
            {
                if ((model.Approved == 1) && requestTypes.SendEmailNotification)
                {
                    var creatorUser = empRepository.GetEmployeeByUserType(0, 15, request.CreatedBy);
                    var emailTemplateModel = await MailBody(request, model.Approved, currentEmployee, creatorUser);
                    SendMail(creatorUser, emailTemplateModel, request);
                }
            }
        }

        /// <summary>
        /// Wraps the single receiver in a list and sends the mail tagged with this request type and
        /// the track. The master request code falls back to 0 when it is null.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate,
                                        ApiMasterRequestsModel model)
        {
            var receivers = new List<EmployeeModel>() { employee };

            SendMailWithEmbeddedImagesAsync(RequestType.ChangeSectionDepartRequest,
                                model.TrackCode,
                                receivers,
                                null,
                                null,
                                emailTemplate.Subject,
                                emailTemplate.Body,
                                model.MasterRequestCode.GetValueOrDefault());
        }

        /// <summary>
        /// Picks the template by reply type, or by the after-track code when one is given, and
        /// fills it. The body is rendered with Razor against the request's names, and the
        /// signatory's and receiver's names become empty strings when they are null.
        /// </summary>
        private async Task<EmailTemplateModel> MailBody(ApiMasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, int? afterTrackEmailTemplateCode = null)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The employee loaded here is the logged-in user, not the signatory parameter. Their
            // level code selects the template and their name can be appended to the subject.
            var employee = empRepository.GetEmpInfoForEmailTemplate(CurrentUser.EmployeeCode.GetValueOrDefault());
            BLL.Common.EmailTemplateRepository emailTemplateRepo = new BLL.Common.EmailTemplateRepository(ConnectionString, CurrentLanguage);
            Models.Common.EmailTemplateModel emailTemplate = new Models.Common.EmailTemplateModel();

            // Approved and Rejected share one template type, and Return has its own. Any other
            // value leaves the newly built, unfilled template in place.
            switch (emptype)
            {
                case ((byte)RequestSignatureReply.Approved):
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateTypes.ApproveRejectChangeSectionDepartRequestEmp, employee.LevelCode.GetValueOrDefault());

                    break;
                case ((byte)RequestSignatureReply.Rejected):
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateTypes.ApproveRejectChangeSectionDepartRequestEmp, employee.LevelCode.GetValueOrDefault());

                    break;
                case ((byte)RequestSignatureReply.Return):
                    emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateTypes.ReturnChangeSectionDepartRequestEmp, employee.LevelCode.GetValueOrDefault());

                    break;
            }
            // A non-null after-track code replaces whatever template the switch chose.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }
            ChangeSectionDepartRequestFields templateFields = new ChangeSectionDepartRequestFields();

            if (model.ChangeSectionDepartRequest.OldDivisionCodeNavigation != null)
            {
                templateFields.OldDivisionAr = model.ChangeSectionDepartRequest.OldDivisionCodeNavigation.ArabicName;
                templateFields.OldDivisionEn = model.ChangeSectionDepartRequest.OldDivisionCodeNavigation.Name;
            }
            else
            {
                templateFields.OldDivisionAr = string.Empty;
                templateFields.OldDivisionEn = string.Empty;
            }

            if (model.ChangeSectionDepartRequest.NewDivisionCodeNavigation != null)
            {
                templateFields.NewDivisionAr = model.ChangeSectionDepartRequest.NewDivisionCodeNavigation.ArabicName;
                templateFields.NewDivisionEn = model.ChangeSectionDepartRequest.NewDivisionCodeNavigation.Name;
            }
            else
            {
                templateFields.NewDivisionAr = string.Empty;
                templateFields.NewDivisionEn = string.Empty;
            }
            
            if (model.ChangeSectionDepartRequest.OldDepartmentCodeNavigation != null)
            {
                templateFields.OldDepartmentAr = model.ChangeSectionDepartRequest.OldDepartmentCodeNavigation.Arabic_Name;
                templateFields.OldDepartmentEn = model.ChangeSectionDepartRequest.OldDepartmentCodeNavigation.Name;
            }
            else
            {
                templateFields.OldDepartmentAr = string.Empty;
                templateFields.OldDepartmentEn = string.Empty;
            }

            // The new department and section names are filled only when SectionCode is null or
            // empty and both navigations are present. In every other case all four fields are
            // blank.
            if ((string.IsNullOrEmpty(model.ChangeSectionDepartRequest.SectionCode)) &&
                (model.ChangeSectionDepartRequest.NewDepartmentCodeNavigation != null) &&
                (model.ChangeSectionDepartRequest.SectionCodeNavigation != null))
            {
                templateFields.NewDepartmentAr = model.ChangeSectionDepartRequest.NewDepartmentCodeNavigation.Arabic_Name;
                templateFields.NewDepartmentEn = model.ChangeSectionDepartRequest.NewDepartmentCodeNavigation.Name;

                templateFields.SectionNameAr = model.ChangeSectionDepartRequest.SectionCodeNavigation.ArabicName;
                templateFields.SectionNameEn = model.ChangeSectionDepartRequest.SectionCodeNavigation.Name;
            }
            else
            {
                templateFields.NewDepartmentAr = string.Empty;
                templateFields.NewDepartmentEn = string.Empty;

                templateFields.SectionNameAr = string.Empty;
                templateFields.SectionNameEn = string.Empty;
            }

            // A null request date turns into DateTime's default value, so it prints as
            // "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");



            // English and Arabic names are filled side by side so the template can use either
            // language.
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;

            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;

            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // If the append code matches neither name item, appendedText stays empty and the
            // subject only gains a trailing space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedText = string.Empty;
                switch (emailTemplate.SubjectAppendCode)
                {
                    case (int)(SubjectAppendItems.EmployeeNameAr):
                        appendedText = employee.Arabic_Name;
                        break;
                    case (int)(SubjectAppendItems.EmployeeNameEn):
                        appendedText = employee.English_Name;
                        break;
                }

                // For example, a subject of "Request" with the English-name item gives "Request "
                // followed by the user's English name.
                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }
            
            return emailTemplate;
        }
    }

}
