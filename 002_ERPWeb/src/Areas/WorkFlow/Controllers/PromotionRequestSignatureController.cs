/*
 * Handles the signing step of promotion requests: listing the requests waiting for the current
 * user, rendering the signing form, and saving a batch of signature replies. The POST Save
 * validates each row, stores it inside its own transaction and, for every committed row, queues a
 * PromotionSendMailThread. That queued list then feeds the background threads for Firebase push
 * and email. The audit thread reloads the stored signatures afterwards and compares them with the
 * copy taken before the loop, so that copy must be captured before any row is saved. The grid read
 * action keeps the search result in TempData so that later pages reuse it without querying again.
 */
using Models.Base;
using Models.WorkFlow;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.WorkFlow;
using BLL.Base;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Helper;
using Models.Common;
using Models.Base.Resources;
using System;
using System.Threading;
using BLL.Common;
using BLL.Personal;
using System.Threading.Tasks;
using System.Transactions;
using Models.Personal;
using Models.WorkFlow.Resources;
using RequestType = Models.Base.RequestType;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class PromotionRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Both constants tie every lookup in this controller to the promotion request type. The
        /// enum form goes where a RequestType is expected, and the int form goes to repositories
        /// and notification models.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PromotionRequest;
        private const int RequestTypeInt = (int)RequestType.PromotionRequest;

        // GET: WorkFlow/PromotionRequestSignature
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Authorization is checked before any repository work, so an unauthorized user
            // triggers no database reads.
            if (!CheckAuthorization((int)MenuCodes.PromotionRequestSignature))
                return View(UnAuthorized);

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestModel = requestTypeRepository.GetById(RequestTypeInt);

            // These flags let the view require a comment before posting, and validateSaveSignature
            // checks the same rules again on the server. This action spells the approved key with
            // "Coment", while the GET Save action spells it "Comment", so a view must read the
            // spelling used by the action that rendered it.
            ViewBag.SignatureRefusedComentMandatory = requestModel.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestModel.SignatureApprovedCommentMandatory;
            // RequestId is set only when a value was passed, so a page opened without a request id
            // has no ViewBag.RequestId entry.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }

        /// <summary>
        /// Serves the Kendo grid. The repository is queried only for the first page or an explicit
        /// search, and every other page is cut from the list cached in TempData.
        /// </summary>
        public ActionResult PromotionRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // For example, opening the grid loads page 1 from the repository, and moving to page 3
            // without isSearch reuses that cached list. A new search with isSearch true reloads
            // the list even when the grid is not on page 1.
            if (request.Page == 1 || isSearch == true)
            {
                // The user filter is overwritten with the signed-in user's code, so the client
                // cannot list signatures that belong to another user.
                searchModel.SrchUserId = CurrentUser.UserCode;
                PromotionRequestSignatureRepository repository = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["PromotionRequestSignatures"] = repository.GetPromotionRequestsByUser(searchModel);
            }

            // Peek reads the cached list without marking it for removal, so it survives for the
            // next page request.
            var myRequests = TempData.Peek("PromotionRequestSignatures") as List<PromotionRequestModel>;

            // ToDataSourceResult applies the grid's paging, sorting and filtering to the in-memory
            // list, not in the database.
            var data = myRequests.ToDataSourceResult(request);

            return Json(data, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the signing form for one signature. The model carries only the ids and the step
        /// number, and the reply and comment are left for the user to fill in.
        /// </summary>
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            if (!CheckAuthorization((int)MenuCodes.AddPromotionRequestSignature))
                return View(UnAuthorized);

            // Both ids arrive encrypted in the URL and are decrypted before conversion.
            // Convert.ToInt32 throws FormatException if the decrypted text is not a number.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            PromotionRequestSignatureRepository repositorySig = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // The stored signature is read only to copy its StepNumber into the new form model.
            PromotionRequestSignatureModel sig = repositorySig.GetById(id);
            PromotionRequestSignatureModel model = new PromotionRequestSignatureModel()
            {
                PromotionRequestSignatureCode = id,
                PromotionRequestCode = requestId,
                StepNumber = sig.StepNumber,
            };

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            PromotionRequestRepository repository = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
            PromotionRequestModel requestModel = repository.GetDetails(requestId);
            // GetDetails supplies the position and hiring dates, which are copied onto the request
            // model so the view can show them with the request.
            EmployeeModel employee = new EmployeeRepository(ConnectionString, CurrentLanguage).GetDetails(requestModel.EmployeeCode);
            requestModel.PositionName = employee.PositionName;
            requestModel.HiringDate = employee.HiringDate;
            requestModel.HiringDateHijri = employee.HiringDateHijri;

            // GetEmployeeInfo fills the employee card separately from GetDetails. The photo is
            // loaded asynchronously and attached before the card is placed in ViewBag.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(requestModel.EmployeeCode);
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = requestModel;

            //Position
            PositionRepository positionRepository = new PositionRepository(ConnectionString, CurrentLanguage);
            // The position is found through the PositionCode returned by GetDetails, and its
            // salary range is handed to the view.
            PositionModel position = positionRepository.GetById(employee.PositionCode);

            ViewBag.MinimumSalary = position.MinimumSalary;
            ViewBag.MaximumSalary = position.MaximumSalary;

            //Request Type
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Ajax callers get only the partial view to embed in an existing page, while a direct
            // request gets the full page with layout.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Returns false with a message at the first rule that fails: first the reply and comment
        /// rules, then the stored state of the signature. For example, a Rejected reply with an
        /// empty comment fails only when the refused-comment flag is set; otherwise it goes on to
        /// the Turn checks.
        /// </summary>
        private bool validateSaveSignature(PromotionRequestSignatureModel dto, ref string errorMessage)
        {
            //mandatory comment
            if (dto.Approved == (byte)RequestSignatureReply.Rejected && string.IsNullOrEmpty(dto.SignatureComment))
            {
                // The mandatory flag is read from the repository on each call rather than taken
                // from a model already loaded by the caller.
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool isMandatory = requestTypeRepository.CheckSignatureRefusedComentMandatory(RequestTypeInt);
                if (isMandatory)
                {
                    errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)RequestSignatureReply.Approved && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool isMandatory = requestTypeRepository.CheckSignatureApprovedComentMandatory(RequestTypeInt);
                if (isMandatory)
                {
                    errorMessage = WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)RequestSignatureReply.Return && string.IsNullOrEmpty(dto.SignatureComment))
            {
                // A Return reply with an empty comment fails whatever the request type's settings,
                // unlike Approved and Rejected.
                errorMessage = WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == (byte)RequestSignatureReply.None)
            {
                // A pending reply is not a decision, so saving it is refused.
                errorMessage = WFCommonRes.ApprovedActionCantBePending;
                return false;
            }

            PromotionRequestSignatureRepository repo = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // The signature state is read from the database rather than from the posted dto. Save
            // sets dto.Turn to 1 before calling this, and that value plays no part in these
            // checks.
            PromotionRequestSignatureModel sigInfo = repo.GetById(dto.PromotionRequestSignatureCode);
            // A stored Turn of 1 is reported as already acted on, and 2 as not yet reached. Any
            // other value passes on to the owner check, which rejects a signature assigned to
            // another user.
            if (sigInfo.Turn == 1)
            {
                errorMessage = WFCommonRes.SignatureActionTaken;
                return false;
            }
            else if (sigInfo.Turn == 2)
            {
                errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            else if (sigInfo.UserCode != CurrentUser.UserCode)
            {
                errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;
        }

        /// <summary>
        /// JsonFilter binds the posted JSON array to the list parameter. Each row is saved on its
        /// own, so one failing row does not undo the others.
        /// </summary>
        [HttpPost, JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<PromotionRequestSignatureModel>))]
        public ActionResult Save(List<PromotionRequestSignatureModel> lstRequestSignatureModel)
        {
            if (!CheckAuthorization(3183))
                return View(UnAuthorized);

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById((int)RequestTypeEnum);
            PromotionRequestRepository requestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
            PromotionRequestSignatureRepository sigRepo = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            List<PromotionRequestSignatureModel> oldSignatures = new List<PromotionRequestSignatureModel>();
            List<PromotionSendMailThread> promotionSendMailLst = new List<PromotionSendMailThread>();
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var currentUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, CurrentUser.UserCode);

            // When auditing is on, the signatures of all posted requests are loaded by request
            // code before any save. LogDataLstSave later pairs them with the saved state.
            if (AppSettings.AuditingDataEnabled)
                oldSignatures.AddRange(sigRepo.GetAllByIdz(lstRequestSignatureModel.Select(x => x.PromotionRequestCode).ToList()));

            // isError records whether any row failed. errorMsg collects the validation and
            // recipient messages, but the responses below use fixed ValidationMessageRes texts.
            bool isError = false;
            string errorMsg = string.Empty;
            // request holds the request loaded in the current iteration, and each queued mail item
            // captures the one from its own row.
            PromotionRequestModel request = null;

            // An exception in one row is caught and logged inside the loop, so the remaining rows
            // are still processed.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Rows left pending are skipped and do not count as errors. For example, if
                    // three rows are posted and one is None, two are saved and isError stays
                    // false.
                    if (model.Approved != (byte)RequestSignatureReply.None)
                    {
                        // Date, time and Hijri date all come from the same client-local instant,
                        // so the three stored values agree. The time uses the 24-hour HH:mm:ss
                        // format.
                        DateTime todayDate = GetClientDateTime(DateTime.UtcNow);
                        model.SignatureDate = todayDate;
                        model.SignatureTime = todayDate.ToString("HH:mm:ss");
                        model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(todayDate, 0);
                        // The signer and Turn are set on the server whatever the client posted.
                        model.UserCode = CurrentUser.UserCode;
                        model.Turn = 1;

                        int nextUserId = 0;
                        bool res = false;
                        int nextSignId = 0;

                        // Validation runs after the stamping, but it reads the stored signature
                        // for its turn and owner checks, so the stamped values do not affect the
                        // result.
                        res = validateSaveSignature(model, ref errorMsg);

                        if (res)
                        {
                            // The signature save and the reads that follow enlist in one ambient
                            // transaction. If Complete is not reached, disposing the scope rolls
                            // back the saved signature.
                            using (var ts = new TransactionScope(TransactionScopeOption.Required))
                            {
                                // SaveSignature returns the next signer's user id, which the
                                // notification code treats as finished when it is 0, and outputs
                                // the next signature's id. Both values are used for the queued
                                // notifications.
                                nextUserId = sigRepo.SaveSignature(model, out nextSignId);

                                // The repository reports the outcome of the save through
                                // OperationResult rather than through its return value.
                                if (sigRepo.OperationResult > 0)
                                {
                                    res = true;
                                    request = requestRepo.GetPromotionRequestWithSigById(model.PromotionRequestCode);

                                    // The highest step number among all the request's signatures
                                    // identifies the final step. For example, with steps 1, 2 and
                                    // 3, signing step 3 triggers the after-track recipient check.
                                    var maxStepNumber = request.PromotionRequestSignatures.Select(x => x.StepNumber).Max();

                                    var currentStepNumber = request.PromotionRequestSignatures.FirstOrDefault(x => x.PromotionRequestSignatureCode
                                    == model.PromotionRequestSignatureCode).StepNumber;

                                    // Recipient checks run only at the final step and only when
                                    // the request type sends email notifications.
                                    if (maxStepNumber == currentStepNumber && requestType.SendEmailNotification)
                                    {
                                        var track = trackRepo.GetById(request.TrackCode);
                                        if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                                        {
                                            // The track stores user types as comma-separated
                                            // integers, so "3,5" becomes [3, 5]. An entry that is
                                            // not a number makes int.Parse throw, which lands in
                                            // the row's catch and leaves the transaction
                                            // uncommitted.
                                            List<int> userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                                            foreach (var ut in userTypes)
                                            {
                                                var otherEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode, ut);
                                                // Each listed user type must resolve to an employee
                                                // for this request's employee unless the track's
                                                // skip flag is set. The loop keeps going after a
                                                // miss, so several misses leave one message.
                                                if (otherEmployee == null && !track.SkippSendEmailAfterTrack)
                                                {
                                                    errorMsg = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                                                    res = false;
                                                }
                                            }
                                        }
                                    }
                                }

                                // When a listed recipient is missing, res is false here, the row
                                // is not queued and Complete is skipped, so the saved signature is
                                // rolled back.
                                if (res)
                                {
                                    // The step number of the next signature is sent in the
                                    // Firebase payload.
                                    int stepNumber = sigRepo.GetSignatureStepNumber(nextSignId);

                                    // Only rows that reach this point are queued, so push, email
                                    // and workflow notifications cover committed signatures only.
                                    // A null request code gives a signature link built with 0.
                                    promotionSendMailLst.Add(new PromotionSendMailThread()
                                    {
                                        PromotionRequest = request,
                                        RequestSignatureModel = model,
                                        NextUserId = nextUserId,
                                        NextSignId = nextSignId,
                                        StepNumber = stepNumber,
                                        SignatureLink = GetSignatureLink((int)RequestTypeEnum, request.PromotionRequestCode.GetValueOrDefault())
                                    });
                                    // Complete is called inside the using block; without it the
                                    // scope's disposal would roll back this row.
                                    ts.Complete();
                                }

                            }
                        }

                        // A row counts as failed when validation, the save result check or the
                        // recipient check leaves res false.
                        if (res == false)
                        {
                            isError = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // When an exception is caught here, the transaction was not completed, so
                    // anything the row wrote before the exception is rolled back.
                    isError = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Promotion Request Signature Error");
                }
            }

            // A single-row post that failed returns at once, skipping push, hub, audit and email.
            // Posts with several rows carry on and report partial success further down.
            if (isError == true && lstRequestSignatureModel.Count == 1)
            {
                return Json(new JsonResultMessage<bool, string>(false, ValidationMessageRes.SaveFailed));
            }

            // Push messages go out only for request types enabled for mobile. The queued list may
            // be empty when every row failed or was skipped.
            if (requestType.IsMobile)
                SendFirebaseNotification(promotionSendMailLst);

            //Send Notification SignalR
            StartWorkFlowHub(RequestTypeEnum);

            // The audit thread starts after all saves, so when it reloads the requests it sees the
            // new state.
            if (AppSettings.AuditingDataEnabled)
                LogDataLstSave(oldSignatures);

            //Send Email
            if (requestType.SendEmailNotification)
                SendMailInThread(promotionSendMailLst);

            // With several rows, partial failure still counts as success but gets a different
            // message. For example, if two of three rows save, the client receives true with the
            // error-in-some-rows text.
            if (isError)
            {
                return Json(new JsonResultMessage<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            }
            else
            {
                return Json(new JsonResultMessage<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
            }
        }

        /// <summary>
        /// One notification model is created and then mutated for each queued item. Connection
        /// string, language and user code are copied on the request thread before the worker thread
        /// starts.
        /// </summary>
        private void SendFirebaseNotification(List<PromotionSendMailThread> promotionSendMailLst)
        {
            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;

            // dataThread is used only for logging errors from the worker thread.
            SendEmailDataThread dataThread = GetSendEmailDataThread();

            // Items are sent one after another. An exception stops the remaining items and is
            // logged once.
            Thread t = new Thread((object obj) =>
            {
                try
                {
                // tempTemplateCode carries the last chosen template into the next item when no
                // branch below matches. For example, an Approved item followed by a Return item
                // that has a next signer sends both with the SignApproved template.
                int tempTemplateCode = 0;
                foreach (PromotionSendMailThread item in promotionSendMailLst)
                {
                    firebaseNotification.NextUserId = item.NextUserId;
                    firebaseNotification.AddBy = item.PromotionRequest.CreatedBy;
                    firebaseNotification.EmployeeCode = item.PromotionRequest.EmployeeCode;
                    firebaseNotification.RequestDate = item.PromotionRequest.CreationDate;
                    firebaseNotification.TrackCode = item.PromotionRequest.TrackCode;

                    firebaseNotification.NotificationTemplateCode = tempTemplateCode;
                    // NextUserId 0 means the workflow has finished, so the employee is sent the
                    // final approval template unless this signature refused the request.
                    if (item.NextUserId == 0 && item.RequestSignatureModel.Approved != (byte)RequestSignatureReply.Rejected)
                    {
                        firebaseNotification.NotificationTemplateCode = tempTemplateCode = (int)NotificationTypes.FirebasePromotionRequestApproveSignature;
                    }
                    else if (item.RequestSignatureModel.Approved == (byte)RequestSignatureReply.Approved)
                    {
                        firebaseNotification.NotificationTemplateCode = tempTemplateCode = (int)NotificationTypes.FirebasePromotionRequestSignApproved;
                    }
                    else if (item.RequestSignatureModel.Approved == (byte)RequestSignatureReply.Rejected)
                    {
                        firebaseNotification.NotificationTemplateCode = tempTemplateCode = (int)NotificationTypes.FirebasePromotionRequestSignRefused;
                    }

                    // While a next signer exists, the status sent is None; otherwise it is the
                    // reply. For example, NextUserId 12 gives None, and NextUserId 0 with Approved
                    // gives Approved.
                    firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel()
                    {
                        RequestId = item.PromotionRequest.PromotionRequestCode.GetValueOrDefault(),
                        SignatureId = item.NextSignId,
                        StepNumber = item.StepNumber,
                        RequestStatus = item.NextUserId > 0 ? (byte)RequestSignatureReply.None : item.RequestSignatureModel.Approved,
                        RequestType = RequestTypeInt,
                    };
                    firebaseNotification.SignatureLink = item.SignatureLink;
                    // The message bodies are filled from the current values of the shared model,
                    // so NotificationTemplateCode and NextUserId must be set before this call.
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.PromotionRequest, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification);
                }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            });

            // As a background thread it does not keep the process alive, and the HTTP response
            // returns without waiting for the sends.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Takes its connection string and language from the notification model instead of the
        /// controller, so it can run on the worker thread. The English and Arabic bodies are both
        /// rendered with the same fields.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(PromotionRequestModel promotionRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            //Repositories
            EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(promotionRequest.EmployeeCode);
            // The signatory named in the message is the user who saved the signatures, found by
            // their user code.
            EmployeeModel currentUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, firebaseNotification.CurrentUserCode);
            EmployeeModel employeeStg = empRepository.GetEmpMiniInfo(promotionRequest.EmployeeCode);
            MobileNotificationTemplateRepository templateRepo = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);

            MobileNotificationTemplateModel mobileTemplate = templateRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode,
                firebaseNotification.RequestType);

            EmployeeModel receiverUser;
            // A next signer receives the message while the workflow is still running. Once
            // NextUserId is 0, the requesting employee is named as the receiver.
            if (firebaseNotification.NextUserId != 0)
            {
                receiverUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, firebaseNotification.NextUserId);
            }
            else
            {
                receiverUser = employee;
            }

            //Fill Template
            PromotionRequestFields templateFields = GetTemplateFields(firebaseNotification.SignatureLink, promotionRequest, currentUser, receiverUser, employee);
            mobileTemplate.Body = mobileTemplate.Body.RazorParse(templateFields);
            mobileTemplate.Arabic_Body = mobileTemplate.Arabic_Body.RazorParse(templateFields);

            return mobileTemplate;
        }

        /// <summary>
        /// A null signatory or receiver gives empty names, but employee must not be null. The
        /// effect date is written as four-digit year, month and day separated by hyphens.
        /// </summary>
        private static PromotionRequestFields GetTemplateFields(string signatureLink, PromotionRequestModel promotionRequest, EmployeeModel signatoryEmployee,
                    EmployeeModel receiverUser, EmployeeModel employee)
        {
            PromotionRequestFields templateFields = new PromotionRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                PromotionDate = promotionRequest.EffectDate.ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                SignatureLink = signatureLink
            };

            return templateFields;
        }

        /// <summary>
        /// Works out the recipients for each queued item on a background thread. The repositories
        /// are created inside the thread from values copied in dataThread.
        /// </summary>
        private void SendMailInThread(List<PromotionSendMailThread> promotionSendMailLst)
        {
            SendEmailDataThread dataThread = GetSendEmailDataThread();

            Thread t = new Thread((object obj) =>
            {
                try
                {
                    EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    EmployeeModel currentUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, dataThread.UserCode);
                    TrackRepository trackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                    foreach (var item in promotionSendMailLst)
                    {
                        #region Send-Email
                        var promotionRequest = item.PromotionRequest;
                        var sig = item.RequestSignatureModel;
                        var signatureLink = item.SignatureLink;
                        // The request creator is looked up from CreatedBy as a user, and later
                        // receives reject or approve mail when they are not the employee's own
                        // user.
                        var requestCreator = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, promotionRequest.CreatedBy);

                        // The after-track recipients, by user type and by fixed address, are
                        // mailed only when DepartmentApproval is 1.
                        if (promotionRequest.DepartmentApproval == 1)
                        {
                            var track = trackRepo.GetById(promotionRequest.TrackCode);
                            //Last Track send mail to department and users of track(employee is optional)
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                List<int> userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                                foreach (var ut in userTypes)
                                {
                                    var otherEmployee = empRepository.GetEmployeeByUserType(promotionRequest.EmployeeCode, (int)ut);
                                    // Unlike Save, missing employees are skipped here without any
                                    // error.
                                    if (otherEmployee != null)
                                    {
                                        // The track's own template code replaces the reply-based
                                        // template in MailBody.
                                        var emailTemplateSendEmailAfterTrack = MailBody(signatureLink, promotionRequest, sig.Approved, currentUser, otherEmployee, empRepository, emailTemplateRepo,
                                            track.EmailUserTypeAfterTrackTemplateCode);
                                        SendMail(otherEmployee, emailTemplateSendEmailAfterTrack, promotionRequest.TrackCode, promotionRequest.PromotionRequestCode.GetValueOrDefault(), dataThread);
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                // A bare EmployeeModel carries only the configured address.
                                // MailBody receives a null receiver, so the receiver names in that
                                // mail are empty.
                                EmployeeModel others = new EmployeeModel();
                                others.EMail = track.SendEmailAfterTrack;
                                var emailTemplateSendEmailAfterTrack = MailBody(signatureLink, promotionRequest, sig.Approved, currentUser, null, empRepository, emailTemplateRepo);
                                SendMail(others, emailTemplateSendEmailAfterTrack, promotionRequest.TrackCode, promotionRequest.PromotionRequestCode.GetValueOrDefault(), dataThread);
                            }
                        }

                        //Send Email To Employee
                        EmployeeModel empRequest = empRepository.GetEmpMiniInfo(promotionRequest.EmployeeCode);
                        // The employee is mailed about the reply for every queued item, whatever
                        // the track state.
                        var emailTemplateEmpReq = MailBody(signatureLink, promotionRequest, sig.Approved, currentUser, empRequest, empRepository, emailTemplateRepo);
                        SendMail(empRequest, emailTemplateEmpReq, promotionRequest.TrackCode, promotionRequest.PromotionRequestCode.GetValueOrDefault(), dataThread);

                        //Next Step User
                        if (item.NextUserId != 0)
                        {
                            // The next signer gets the template chosen for a None reply, not the
                            // template for the saved reply.
                            var receiver = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, item.NextUserId);
                            var emailTemplateNextUser = MailBody(signatureLink, promotionRequest, (byte)RequestSignatureReply.None, currentUser, receiver, empRepository, emailTemplateRepo);
                            SendMail(receiver, emailTemplateNextUser, promotionRequest.TrackCode, promotionRequest.PromotionRequestCode.GetValueOrDefault(), dataThread);
                        }

                        //Application Creator User
                        var creatorUserId = empRepository.GetUserIdByEmployeeCode(promotionRequest.EmployeeCode);
                        // The creator is mailed on rejection only if they are not the employee's
                        // own user. For example, a request created by user 7 for an employee whose
                        // user is 9 sends this mail, but one created by user 9 does not.
                        if (sig.Approved == (byte)RequestSignatureReply.Rejected && promotionRequest.CreatedBy != creatorUserId)
                        {
                            var emailTemplateNextUser = MailBody(signatureLink, promotionRequest, sig.Approved, currentUser, requestCreator, empRepository, emailTemplateRepo);
                            SendMail(requestCreator, emailTemplateNextUser, promotionRequest.TrackCode, promotionRequest.PromotionRequestCode.GetValueOrDefault(), dataThread);
                        }
                        // The creator gets an approval mail only under the same DepartmentApproval
                        // value that triggers the after-track mails.
                        if (promotionRequest.DepartmentApproval == 1 && sig.Approved == (byte)RequestSignatureReply.Approved && promotionRequest.CreatedBy != creatorUserId)
                        {
                            var emailTemplateNextUser = MailBody(signatureLink, promotionRequest, sig.Approved, currentUser, requestCreator, empRepository, emailTemplateRepo);
                            SendMail(requestCreator, emailTemplateNextUser, promotionRequest.TrackCode, promotionRequest.PromotionRequestCode.GetValueOrDefault(), dataThread);
                        }
                        #endregion

                        #region WorkFlowNot
                        // An in-app workflow notification goes to the employee's user only when
                        // the employee has a user account and DepartmentApproval is 1 or 2.
                        if ((promotionRequest.DepartmentApproval == 1 || promotionRequest.DepartmentApproval == 2) && empRequest.UserId > 0)//Work flow Not for Employee
                        {
                            var emailTemplateNextUser = MailBody(signatureLink, promotionRequest, sig.Approved, currentUser, requestCreator, empRepository, emailTemplateRepo);
                            DateTime todayDate = GetClientDateTime(DateTime.UtcNow);
                            SendWorkFlowNotificationToUser(todayDate, promotionRequest.PromotionRequestCode.Value, emailTemplateNextUser, empRequest.UserId.GetValueOrDefault(), dataThread);
                        }
                        #endregion
                    }

                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error send Mail Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Request ids are taken distinct from the old signatures, so each request is reloaded
        /// once. Each reloaded signature is paired with its old copy by signature code.
        /// </summary>
        private void LogDataLstSave(List<PromotionRequestSignatureModel> oldSignatures)
        {
            LogDataThread logDataThread = GetLogDataThread();
            PromotionRequestRepository requestRepo = new PromotionRequestRepository(ConnectionString, CurrentLanguage);
            PromotionRequestSignatureRepository sigRepo = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);

            List<int> promtionRequestIdLst = oldSignatures.Select(x => x.PromotionRequestCode).Distinct().ToList();

            Thread t = new Thread((object obj) =>
            {
                try
                {
                    foreach (var promtionRequestId in promtionRequestIdLst)
                    {
                        PromotionRequestModel newRequest = requestRepo.GetPromotionRequestWithSigById(promtionRequestId);

                        List<PromotionRequestSignatureModel> newSignatures = newRequest.PromotionRequestSignatures;

                        List<LoggingModel> logLst = new List<LoggingModel>();

                        foreach (var newEntity in newSignatures)
                        {
                            // Single throws when no old copy, or more than one, matches a
                            // signature code. The catch below then logs the error, and the
                            // remaining requests are not logged.
                            PromotionRequestSignatureModel oldEntity =
                                oldSignatures.Single(p => p.PromotionRequestSignatureCode == newEntity.PromotionRequestSignatureCode);
                            logLst.Add(new LoggingModel()
                            {
                                Remarks = "Updating Promotion request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الترقية",
                                AuditType = AuditTypes.Modified,
                                OldEntity = oldEntity,
                                NewEntity = newEntity
                            });
                        }

                        // The old status is built as Draft rather than read from the database, so
                        // any non-Draft request logs a change from Draft to its current value.
                        if (newRequest.DepartmentApproval != (int)DepartmentApproval.Draft)
                        {
                            logLst.Add(new LoggingModel()
                            {
                                Remarks = "Updating Promotion request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الترقية",
                                AuditType = AuditTypes.Modified,
                                OldEntity = new PromotionRequestModel()
                                {
                                    PromotionRequestCode = promtionRequestId,
                                    DepartmentApproval = (int)DepartmentApproval.Draft
                                },
                                NewEntity = new PromotionRequestModel()
                                {
                                    PromotionRequestCode = promtionRequestId,
                                    DepartmentApproval = newRequest.DepartmentApproval
                                }
                            });
                        }

                        // Entries are written once per request, after all of that request's
                        // signatures have been compared.
                        if (logLst.Count > 0)
                            LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.PromotionRequestSignature, logLst, logDataThread.ConnectionString,
                    logDataThread.LoggingConnectionString, logDataThread.AppConnectionString, logDataThread.BranchId);
                    }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Log Data Error From Menu :PromotionRequestSignature ", logDataThread.AppConnectionString,
                        logDataThread.BranchId, logDataThread.UserCode);
                }
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// The template is picked by reply type and the employee's level code, with a null level
        /// read as 0. A reply with no case here, such as Return, keeps the empty new model unless
        /// an after-track template code replaces it.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, PromotionRequestModel promotionRequest, byte emptype, EmployeeModel signatoryEmployee,
                    EmployeeModel receiverUser, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = null)
        {
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(promotionRequest.EmployeeCode);

            EmailTemplateModel emailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case (byte)RequestSignatureReply.None:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(60, (byte?)employee.LevelCode.GetValueOrDefault());
                    break;

                case (byte)RequestSignatureReply.Rejected:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(62, (byte?)employee.LevelCode.GetValueOrDefault());
                    break;

                case (byte)RequestSignatureReply.Approved:
                    emailTemplate = emailTemplateRepo.GetEmailTemplate(61, (byte?)employee.LevelCode.GetValueOrDefault());
                    break;
            }

            // An after-track template code overrides the reply-based choice, but the reply-based
            // lookup above has still run.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.Value);
            }

            //Fill Template
            PromotionRequestFields templateFields = GetTemplateFields(signatureLink, promotionRequest, signatoryEmployee, receiverUser, employee);
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // With an append code, the subject gains a space and the employee's name in the chosen
            // language. Any other code leaves the separator empty, so the subject gains only a
            // trailing space.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string separator = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        separator = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        separator = employee.English_Name;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + separator;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Wraps the single recipient in a list and passes this request type, the track id and the
        /// request id to the shared sender.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long promotionRequestId, SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> emailTo = new List<EmployeeModel>() { employee };
            SendMailWithEmbeddedImagesAsync((Models.Base.RequestType)RequestTypeInt, trackId, emailTo, null, null,
                emailTemplate.Subject, emailTemplate.Body, promotionRequestId, dataThread);
        }
    }
}
