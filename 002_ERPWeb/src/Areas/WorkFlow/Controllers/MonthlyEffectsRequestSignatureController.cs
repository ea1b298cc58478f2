/*
 * Handles the signing step of monthly effects requests. It lists the signed-in user's signatures
 * for this request type, shows one signature form, and saves a batch of decisions. Each decision
 * is checked against the request type's comment rules and against the stored signature's turn and
 * owner. It is then saved in its own transaction, together with an optional change update and a
 * check of the track's after-track user types. Items that reach Complete are collected into one
 * list, which then drives mobile notifications, the workflow hub, audit logging and e-mail; audit
 * logging and e-mail run on background threads.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.Base;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using BLL.WorkFlow;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using System.Threading;
using ERPWeb.Helper;
using Models.Common;
using Models.Personal;
using BLL.Common;
using ERPWeb.Areas.Personal.Controllers;
using System.Threading.Tasks;
using Models.WorkFlow.Resources;
using BLL.Personal;
using System.Transactions;
#endregion
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Every action works on the single request type fixed by the constants below. Connection
    /// string, language, current user, client time and the mail, hub and notification helpers come
    /// from the inherited base controller.
    /// </summary>
    public class MonthlyEffectsRequestSignatureController : WorkFlowBaseController
    {
        #region Private Fields
        /// <summary>
        /// The enum and its int form are used side by side. Repositories and search models take the
        /// int, while the save, hub and notification calls take the int cast back to the enum.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.MonthlyEffectsRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        #endregion
        #region Methods
        /// <summary>
        /// Shows the signature list page. The two ViewBag flags come from the request type settings
        /// and tell the view whether refusing or approving needs a comment. RequestId is put in
        /// ViewBag only when one is supplied.
        /// </summary>
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Permission 3479 gates the page; without it the unauthorized view is returned
            // instead.
            if (ERPWeb.Helper.CommonHelper.CheckAuthorization(3479))//الاعتمادات	
            {
                RequestTypeRepository requestTypeRepo = new RequestTypeRepository(this.ConnectionString, this.CurrentLanguage);
                RequestTypeModel requestType = requestTypeRepo.GetById(RequestTypeInt);
                ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
                ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
                if (requestId != null)
                {
                    ViewBag.RequestId = requestId;
                }
                return View();
            }
            else
            {
                return View(this.UnAuthorized);
            }
        }
        /// <summary>
        /// Serves grid data for the list. The user's signatures are loaded from the repository only
        /// on page 1 or when isSearch is true, and are kept in TempData. Any other paging, sorting
        /// or filtering request is applied by ToDataSourceResult to that stored list.
        /// </summary>
        public ActionResult MonthlyEffectsRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            //load datasource if this page is called for the 1st time or search button is clicked
            if (request.Page == 1 || true == isSearch)
            {
                // These two search fields are overwritten on the server, so whatever the client
                // sent for user and request type is replaced by the signed-in user and this
                // request type.
                searchModel.SrchUserId = CurrentUser.UserCode;
                searchModel.SrchRequestType = RequestTypeInt;
                MonthlyEffectsRequestRepository MonthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(this.ConnectionString, this.CurrentLanguage);
                TempData["MonthlyEffectsRequestSignatures"] = MonthlyEffectsRequestRepository.GetRequestSignaturesByUser(searchModel);
            }

            // Peek reads the entry without marking it for removal, so it stays available for later
            // requests. For example, a page 3 request without isSearch reuses the list stored when
            // page 1 was loaded.
            var model = TempData.Peek("MonthlyEffectsRequestSignatures") as List<MasterRequestsModel>;
            DataSourceResult result = model.ToDataSourceResult(request);

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Builds the form for one signature. Both ids arrive encrypted for a URL and are decrypted
        /// first. The view model carries only the two codes; request details, step number, track
        /// ordering, employee info with photo and the comment rules travel in ViewBag. Ajax callers
        /// get a partial view, and other callers get the full view.
        /// </summary>
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            if (ERPWeb.Helper.CommonHelper.CheckAuthorization(3480))//الاعتمادات	
            {
                // Convert.ToInt32 throws if the decrypted text is not an integer; this action does
                // not catch that.
                int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
                int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
                MasterRequestsModel model = new MasterRequestsModel()
                {
                    MasterRequestCode = requestId,
                    MasterRequestSignatureCode = id
                };
                MonthlyEffectsRequestRepository repository = new MonthlyEffectsRequestRepository(this.ConnectionString, this.CurrentLanguage);
                MasterRequestsModel requestModel = repository.GetDetails(requestId);
                MasterRequestsSignatureRepository signatureRepository = new MasterRequestsSignatureRepository(this.ConnectionString, this.CurrentLanguage);
                MasterRequestsSignatureModel signature = signatureRepository.GetSignaturesById(id);
                ViewBag.StepNumber = signature.StepNumber;
                TrackRepository trackRepo = new TrackRepository(this.ConnectionString, this.CurrentLanguage);
                // The track is found from the request's TrackCode, so GetDetails must have
                // returned a request for the decrypted id.
                TrackModel track = trackRepo.GetById(requestModel.TrackCode);
                ViewBag.TrackIsOrdered = track.IsOrdered;
                ViewBag.RequestModel = requestModel;
                EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // A request with no employee code looks up employee 0 through GetValueOrDefault.
                EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(requestModel.EmployeeCode.GetValueOrDefault());
                // The photo is the only awaited step, and the repositories above run
                // synchronously.
                employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
                ViewBag.EmployeeModel = employeeInfo;
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
                ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
                ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
                if (Request.IsAjaxRequest())
                {
                    return PartialView(model);
                }
                return View(model);
            }
            else
            {
                return View(this.UnAuthorized);
            }
        }
        /// <summary>
        /// Saves a batch of signature decisions posted as JSON; the filter binds the named
        /// parameter to the list. The reply is a Tuple of a success flag and a message. When
        /// fromSaveIndex is true, both the closing-period check and the change update are skipped
        /// for every item.
        /// </summary>
        [HttpPost, JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<MonthlyEffectsRequestSignatureSaveModel>))]
        public ActionResult Save(List<MonthlyEffectsRequestSignatureSaveModel> lstRequestSignatureModel, bool fromSaveIndex)
        {
            if (ERPWeb.Helper.CommonHelper.CheckAuthorization(3481))//الاعتمادات	
            {
                // FullErrors is set when any item fails. ErrorMessage keeps only the message of
                // the last item that set one.
                bool FullErrors = false;
                string ErrorMessage = string.Empty;
                // One client time is taken for the whole batch, so every signature saved in this
                // call gets the same date, time and Hijri date.
                DateTime clientDate = GetClientDateTime(DateTime.UtcNow);
                MasterRequestsModel monthlyEffectsRequest = null;
                List<MasterRequestSendMailThread> MasterRequestSendMailLst = new List<MasterRequestSendMailThread>();
                List<MasterRequestsSignatureModel> oldSignatures = new List<MasterRequestsSignatureModel>();
                RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                RequestTypeModel requestType = requestTypeRepo.GetById(RequestTypeInt);
                var masterRequestsSignatureRepository = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
                // Permission 3994 is read once. Together with fromSaveIndex being false, it turns
                // on both the closing-period check and the change update for each item.
                bool isUpdateAfterClosing = ERPWeb.Helper.CommonHelper.CheckAuthorization(3994) ? true : false;
                // A single item still at Approved 0 rejects the whole batch before anything is
                // written.
                if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                {
                    return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));
                }
                else
                {
                    // Signatures are read before any save so LogData can pair each old one with
                    // its state after the batch. The list stays empty when auditing is off.
                    if (AppSettings.AuditingDataEnabled)
                        oldSignatures.AddRange(masterRequestsSignatureRepository.GetAllByIdz(lstRequestSignatureModel.Select(x => x.MasterRequestCode).ToList()));
                    // Items are saved one by one, each in its own transaction. A failing item sets
                    // FullErrors and the loop goes on with the next item.
                    foreach (MonthlyEffectsRequestSignatureSaveModel dtoItem in lstRequestSignatureModel)
                    {
                        try
                        {
                            MasterRequestsSignatureModel saveModel = new MasterRequestsSignatureModel
                            {
                                MasterRequestSignatureCode = dtoItem.MasterRequestSignatureCode,
                                MasterRequestCode = dtoItem.MasterRequestCode,
                                Approved = dtoItem.Approved,
                                SignatureComment = dtoItem.SignatureComment
                            };
                            if (!fromSaveIndex)
                            {
                                if (isUpdateAfterClosing)//بعد الاقفال
                                {
                                    CommonRepository commonRepository = new CommonRepository(ConnectionString, CurrentLanguage);
                                    ClosingModel maxClosingYearMonth = commonRepository.GetMaxClosingYearMonth();
                                    // The item's year and period must not be before the last
                                    // closing. With a last closing of year Y, period 5, an item in
                                    // year Y period 4, or in any earlier year, is refused, while
                                    // year Y period 5 passes.
                                    if (dtoItem.PYear < maxClosingYearMonth.PYear || (dtoItem.PYear == maxClosingYearMonth.PYear && dtoItem.Period < maxClosingYearMonth.Period))
                                    {
                                        // This return ends the action for the whole batch at the
                                        // first item that fails the check. Items handled earlier
                                        // in the loop keep their committed transactions and get no
                                        // notification, hub call, audit or mail.
                                        return Json(new Tuple<bool, string>(false, WFCommonRes.MsgCantSelectYearAndPeriodLessThanLastClosing));
                                    }
                                }
                            }
                            saveModel.SignatureDate = clientDate;
                            saveModel.SignatureTime = clientDate.ToString("HH:mm:ss");
                            saveModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDate, 0);
                            saveModel.UserCode = CurrentUser.UserCode;
                            // Turn 1 is written with the signature. ValidateSaveSignature refuses
                            // any signature whose stored Turn is 1, so the same signature is not
                            // signed twice.
                            saveModel.Turn = 1;
                            int nextUserId = 0;
                            bool saveResult = false;
                            int nextSignId = 0;
                            // Validation runs before the transaction opens. When it fails,
                            // ErrorMessage holds the reason and the item counts as failed without
                            // any database write.
                            saveResult = ValidateSaveSignature(dtoItem, ref ErrorMessage);

                            if (saveResult)
                            {
                                // The scope covers the signature save, the change update and the
                                // after-track check. Unless Complete is reached, disposing the
                                // scope rolls all of them back; for example, when the after-track
                                // check sets saveResult to false, the saved signature is undone.
                                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
                                {
                                    // saveResult is reset so that only a positive OperationResult
                                    // from the save can make it true again.
                                    saveResult = false;
                                    // SaveSignature returns the next signer's user id (0 when
                                    // there is none) and outputs the next signature id. Both feed
                                    // the mail and notification entry built below.
                                    nextUserId = masterRequestsSignatureRepository.SaveSignature(saveModel, (RequestType)RequestTypeInt, out nextSignId);
                                    if (masterRequestsSignatureRepository.OperationResult > 0)
                                    {
                                        //get only info of specific signature id to avoid getting all request signatures that may effect on next signatures turns
                                        saveResult = true;
                                        monthlyEffectsRequest = masterRequestsSignatureRepository.GetMasterRequestWithSigOnly(saveModel.MasterRequestCode);
                                    }
                                    if (saveResult && isUpdateAfterClosing && !fromSaveIndex)
                                    {
                                        MonthlyEffectsRequestRepository monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(this.ConnectionString, this.CurrentLanguage);
                                        dtoItem.CreatedBy = saveModel.UserCode;
                                        dtoItem.CreationDate = saveModel.SignatureDate.GetValueOrDefault();
                                        // The item is stamped with the signer and signature date
                                        // before the change is recorded, inside the same
                                        // transaction as the signature.
                                        monthlyEffectsRequestRepository.UpdateMonthlyEffectsRequestChange(dtoItem);
                                    }
                                    if (saveResult && requestType.SendEmailNotification)
                                    {
                                        // This check can turn saveResult to false and set
                                        // ErrorMessage, which keeps the transaction from
                                        // completing.
                                        CheckSendEmailAfterTrackToUserType(monthlyEffectsRequest, saveModel, ref saveResult, ref ErrorMessage);
                                    }
                                    if (saveResult)
                                    {
                                        // The step number read here belongs to the next signature,
                                        // not to the one just saved.
                                        int stepNumber = masterRequestsSignatureRepository.GetSignatureStepNumber(nextSignId);
                                        MasterRequestSendMailThread masterRequestSendMail = new MasterRequestSendMailThread();
                                        masterRequestSendMail.MasterRequests = monthlyEffectsRequest;
                                        masterRequestSendMail.MasterRequestsSignatureModel = saveModel;
                                        masterRequestSendMail.NextUserId = nextUserId;
                                        masterRequestSendMail.NextSignId = nextSignId;
                                        masterRequestSendMail.StepNumber = stepNumber;
                                        masterRequestSendMail.SignatureLink = GetSignatureLink(RequestTypeInt, monthlyEffectsRequest.MasterRequestCode.GetValueOrDefault());
                                        MasterRequestSendMailLst.Add(masterRequestSendMail);
                                        // An entry is added to the mail list only in the branch
                                        // that calls Complete. Items that fail therefore never
                                        // reach notifications or mail.
                                        ts.Complete();
                                    }
                                }
                            }
                            if (!saveResult)
                                FullErrors = true;
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from any step, including those inside the scope, are
                            // logged and the item counts as failed. Because the scope is left
                            // without Complete, that item's writes are rolled back.
                            FullErrors = true;
                            LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save MonthlyEffects Request Signature Error");
                        }
                    }
                    // A single failing item returns its own error, or a generic failure when no
                    // message was set. With two or more items the reply is a success flag even if
                    // some failed; for example, 3 items with 1 failure return true with the
                    // partial-error message, and the 2 saved items are still notified.
                    if (FullErrors && lstRequestSignatureModel.Count == 1)
                        return Json(new Tuple<bool, string>(false, String.IsNullOrEmpty(ErrorMessage) ? ValidationMessageRes.SaveFailed : ErrorMessage));
                    else
                    {
                        if (requestType.IsMobile)
                        {
                            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
                            // notificationTemplateCode carries over between items. An item
                            // matching none of the three cases, such as Approved 3 with a next
                            // user, is sent with the code chosen for the previous item, or 0 for
                            // the first item.
                            int notificationTemplateCode = 0;
                            foreach (var item in MasterRequestSendMailLst)
                            {
                                firebaseNotification = new FirebaseNotificationCommenModel();
                                firebaseNotification.RequestType = RequestTypeInt;
                                firebaseNotification.NextUserId = item.NextUserId;
                                firebaseNotification.AddBy = item.MasterRequests.CreatedBy;
                                firebaseNotification.EmployeeCode = item.MasterRequests.EmployeeCode;
                                firebaseNotification.RequestDate = item.MasterRequests.RequestDate;
                                firebaseNotification.TrackCode = item.MasterRequests.TrackCode;
                                firebaseNotification.NotificationTemplateCode = notificationTemplateCode;
                                // The cases are checked in order: no next user first, then
                                // Approved 1, then Approved 2. So an approval at the last step,
                                // where NextUserId is 0, gets 101 rather than 102.
                                if (item.NextUserId == 0)
                                {
                                    notificationTemplateCode = firebaseNotification.NotificationTemplateCode = 101;
                                }
                                else if (item.MasterRequestsSignatureModel.Approved == 1)
                                {
                                    notificationTemplateCode = firebaseNotification.NotificationTemplateCode = 102;
                                }
                                else if (item.MasterRequestsSignatureModel.Approved == 2)
                                {
                                    notificationTemplateCode = firebaseNotification.NotificationTemplateCode = 103;
                                }
                                firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel()
                                {
                                    RequestId = item.MasterRequests.MasterRequestCode.GetValueOrDefault(),
                                    SignatureId = item.NextSignId,
                                    StepNumber = item.StepNumber,
                                    RequestStatus = firebaseNotification.NextUserId > 0 ? (byte)0 : item.MasterRequestsSignatureModel.Approved,
                                    RequestType = RequestTypeInt
                                };
                                SendFirebaseNotificationSig(firebaseNotification);
                            }
                        }
                        // The hub call, audit log and mail run once for the whole batch after the
                        // loop, not once per item.
                        StartWorkFlowHub((RequestType)RequestTypeInt);
                        if (AppSettings.AuditingDataEnabled)
                            LogData(oldSignatures);
                        if (requestType.SendEmailNotification)
                            SendMailInThread(MasterRequestSendMailLst);
                        if (FullErrors)
                        {
                            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
                        }
                        else
                        {
                            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
                        }
                    }
                }
            }
            else
            {
                return View(this.UnAuthorized);
            }
        }
        #endregion
        #region Services
        /// <summary>
        /// Checks one decision in two stages: comment rules for its Approved value, then the stored
        /// signature's turn and owner. The first rule that fails sets errorMessage and returns
        /// false. For example, Approved 2 with a comment skips the comment rules and goes straight
        /// to the turn check, while Approved 3 without a comment always fails whatever the request
        /// type settings say.
        /// </summary>
        private bool ValidateSaveSignature(MonthlyEffectsRequestSignatureSaveModel dto, ref string errorMessage)
        {
            // For values 2 and 1, an empty comment fails only when the matching request type
            // setting, read from the database here, requires it.
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository signatureRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool checkOptionResult = signatureRepository.CheckSignatureRefusedComentMandatory(RequestTypeInt);
                if (checkOptionResult)
                {
                    errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == 1 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository signatureRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool checkOptionResult = signatureRepository.CheckSignatureApprovedComentMandatory(RequestTypeInt);
                if (checkOptionResult)
                {
                    errorMessage = WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == 0)
            {
                errorMessage = WFCommonRes.ApprovedActionCantBePending;
                return false;
            }
            // The signature is read again so the turn and owner checks use its stored state, not
            // what the client posted.
            var signatureRepositoryForIsMyTurn = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
            MasterRequestsSignatureModel signatureModel = signatureRepositoryForIsMyTurn.GetSignaturesById(dto.MasterRequestSignatureCode);
            // Turn 1 and Turn 2 are refused with separate messages. Any other turn value goes on
            // to the owner check.
            if (signatureModel.Turn == 1)
            {
                errorMessage = WFCommonRes.SignatureActionTaken;
                return false;
            }
            else if (signatureModel.Turn == 2)
            {
                errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            else if (signatureModel.UserCode != CurrentUser.UserCode || signatureModel.MasterRequestCode != dto.MasterRequestCode)
            {
                errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs only when the saved signature has the highest step number of the request. It then
        /// requires each user type listed on the track to resolve to an employee for the request's
        /// employee, unless the track allows skipping. A missing one sets status to false and sets
        /// the message, so the caller rolls the item back.
        /// </summary>
        private void CheckSendEmailAfterTrackToUserType(MasterRequestsModel monthlyEffectsRequest, MasterRequestsSignatureModel model, ref bool status, ref string message)
        {
            MasterRequestsSignatureRepository repository;
            repository = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
            // The request must carry at least one signature and must include the saved one, since
            // Max and the StepNumber read both depend on them.
            int maxStepNumber = monthlyEffectsRequest.WF_MasterRequestsSignature.Select(x => x.StepNumber).Max();
            int currentStepNumber = monthlyEffectsRequest.WF_MasterRequestsSignature.Where(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).FirstOrDefault().StepNumber;
            // For example, with signatures at steps 1, 2 and 3, saving the step 3 signature runs
            // the check, while saving step 2 checks nothing.
            if (maxStepNumber == currentStepNumber)
            {
                TrackRepository repositoryTrack = new TrackRepository(ConnectionString, CurrentLanguage);
                TrackModel track = repositoryTrack.GetById(monthlyEffectsRequest.TrackCode);
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {
                    EmployeeRepository empRepository;
                    empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, this.CurrentUser.UserCode);
                    // The track stores user types as a comma-separated list, so "4,9" becomes [4,
                    // 9]. An entry that is not an integer makes int.Parse throw, and the caller
                    // counts that item as failed.
                    var sendEmailAfterTrackToUserTypeLst = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                    foreach (var sendEmailAfterTrackToUserTypeCode in sendEmailAfterTrackToUserTypeLst)
                    {
                        EmployeeModel sendEmailAfterTrackToUserTypeUser = empRepository.GetEmployeeByUserType(monthlyEffectsRequest.EmployeeCode.GetValueOrDefault(), sendEmailAfterTrackToUserTypeCode);
                        // The loop goes through every type and does not stop at the first missing
                        // one. Status only ever turns false here and is never set back to true.
                        if (sendEmailAfterTrackToUserTypeUser == null && !track.SkippSendEmailAfterTrack)
                        {
                            message = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                            status = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sends all mails for the saved items on one background thread, so the response does not
        /// wait for them. Connection data is read into dataThread before the thread starts, and the
        /// worker builds its repositories only from that. An exception ends the remaining mails for
        /// the batch and is written through the thread logger.
        /// </summary>
        private void SendMailInThread(List<MasterRequestSendMailThread> MasterRequestSendMailList)
        {
            SendEmailDataThread dataThread = GetSendEmailDataThread();
            Thread loggingThread = new Thread(t =>
            {
                try
                {
                    EmployeeRepository empRepository;
                    EmailTemplateRepository emailTemplateRepo;
                    EmployeeModel currentEmployee;
                    empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    // The signer, looked up once, is the signatory in every template of the batch.
                    currentEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, dataThread.UserCode);
                    TrackRepository trackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    RequestTypeRepository requestTypeRepo = new RequestTypeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    RequestTypeModel requestType = requestTypeRepo.GetById(RequestTypeInt);
                    foreach (MasterRequestSendMailThread item in MasterRequestSendMailList)
                    {
                        EmailTemplateModel template;
                        MasterRequestsSignatureModel model = item.MasterRequestsSignatureModel;
                        MasterRequestsModel monthlyRequest = item.MasterRequests;
                        string signatureLink = item.SignatureLink;

                        //To Request Creator
                        EmployeeModel creatorEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, monthlyRequest.CreatedBy);
                        // Track mails go out only when the request's DepartmentApproval is 1.
                        if (monthlyRequest.DepartmentApproval == 1 && requestType.SendEmailNotification)
                        {
                            TrackModel track = trackRepo.GetById(monthlyRequest.TrackCode);
                            //EmailAfterTrackTemplateCode
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                var sendEmailAfterTrackToUserTypeLst = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var sendEmailAfterTrackToUserTypeCode in sendEmailAfterTrackToUserTypeLst)
                                {
                                    // Each listed user type is resolved against the request's
                                    // employee. Types with no matching employee are skipped here,
                                    // while the check at save time can refuse them.
                                    EmployeeModel sendEmailAfterTrackToUserTypeUser = empRepository.GetEmployeeByUserType(monthlyRequest.EmployeeCode.GetValueOrDefault(), sendEmailAfterTrackToUserTypeCode);
                                    if (sendEmailAfterTrackToUserTypeUser != null)
                                    {
                                        EmailTemplateModel afterTrackTemplate = MailBody(signatureLink, monthlyRequest, model.Approved, currentEmployee, null, empRepository, emailTemplateRepo, track.EmailAfterTrackTemplateCode);
                                        SendMail(sendEmailAfterTrackToUserTypeUser, afterTrackTemplate, monthlyRequest, dataThread);
                                    }
                                }
                            }
                            // A fixed address stored on the track gets the same after-track
                            // template. The new EmployeeModel carries only that e-mail.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                EmployeeModel empTmp = new EmployeeModel();
                                EmailTemplateModel templateTmp = MailBody(signatureLink, monthlyRequest, model.Approved, currentEmployee, null, empRepository, emailTemplateRepo, track.EmailAfterTrackTemplateCode);
                                empTmp.EMail = track.SendEmailAfterTrack;
                                SendMail(empTmp, templateTmp, monthlyRequest, dataThread);
                            }
                        }
                        // The request's employee is mailed for every item, with the template
                        // chosen by the saved Approved value.
                        EmployeeModel userEmployee = empRepository.GetEmpMiniInfo(monthlyRequest.EmployeeCode.GetValueOrDefault());
                        template = MailBody(signatureLink, monthlyRequest, model.Approved, currentEmployee, userEmployee, empRepository, emailTemplateRepo);
                        SendMail(userEmployee, template, monthlyRequest, dataThread);
                        if (item.NextUserId != 0)
                        {
                            EmployeeModel nextEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, item.NextUserId);
                            // The next signer, when there is one, always gets the template for
                            // value 0, whatever decision was just saved.
                            template = MailBody(signatureLink, monthlyRequest, 0, currentEmployee, nextEmployee, empRepository, emailTemplateRepo);
                            SendMail(nextEmployee, template, monthlyRequest, dataThread);
                        }
                        // creatorUserCode is the user linked to the request's employee. The
                        // creator gets a separate mail only when no such user exists or someone
                        // else created the request.
                        int? creatorUserCode = empRepository.GetUserIdByEmployeeCode(monthlyRequest.EmployeeCode.GetValueOrDefault());
                        if (model.Approved == 2 && (creatorUserCode == null || monthlyRequest.CreatedBy != creatorUserCode))
                        {
                            template = MailBody(signatureLink, monthlyRequest, model.Approved, currentEmployee, creatorEmployee, empRepository, emailTemplateRepo, null);
                            SendMail(creatorEmployee, template, monthlyRequest, dataThread);
                        }
                        //To Request Creator
                        if (monthlyRequest.DepartmentApproval == 1 && (creatorUserCode == null || monthlyRequest.CreatedBy != creatorUserCode))
                        {
                            template = MailBody(signatureLink, monthlyRequest, model.Approved, currentEmployee, creatorEmployee, empRepository, emailTemplateRepo, null);
                            SendMail(creatorEmployee, template, monthlyRequest, dataThread);
                        }
                        // The in-app notification goes to the request employee's user when
                        // DepartmentApproval is 1 or 2. An employee without a user id sends to 0
                        // through GetValueOrDefault.
                        if (monthlyRequest.DepartmentApproval == 1 || monthlyRequest.DepartmentApproval == 2)
                        {
                            template = MailBody(signatureLink, monthlyRequest, model.Approved, currentEmployee, creatorEmployee, empRepository, emailTemplateRepo, null);
                            DateTime date = GetClientDateTime(DateTime.UtcNow);
                            SendWorkFlowNotificationToUser(date, monthlyRequest.MasterRequestCode.Value, template, userEmployee.UserId.GetValueOrDefault(), dataThread);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, " Error in Sending Mail Thread " + "", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            });
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }
        /// <summary>
        /// Writes audit entries on a background thread by pairing each signature as read before the
        /// batch with the same signature read after it. Request codes come from the old list, so
        /// only requests that had signatures before the save are logged. The repository and log
        /// context are created on the request thread and then used inside the worker.
        /// </summary>
        private void LogData(List<MasterRequestsSignatureModel> oldSignatures)
        {
            LogDataThread logDataThread = this.GetLogDataThread();
            MasterRequestsSignatureRepository repository = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
            List<int> masterRequestCodeIdLst = oldSignatures.Select(x => x.MasterRequestCode).Distinct().ToList();
            Thread loggingThread = new Thread(t =>
            {
                try
                {
                    List<MasterRequestsModel> newMasterRequestsLst;
                    List<MasterRequestsSignatureModel> newSignatures;
                    List<LoggingModel> logLst = new List<LoggingModel>();
                    newMasterRequestsLst = repository.GetMasterRequestWithSigOnlyByListIds(masterRequestCodeIdLst);
                    foreach (int masterRequestCode in masterRequestCodeIdLst)
                    {
                        // Single needs exactly one reloaded request per code and exactly one old
                        // signature per reloaded signature. Any other count throws; the exception
                        // is only logged, and no entries are written for the batch.
                        MasterRequestsModel activeMasterRequestModel = newMasterRequestsLst.Single(p => p.MasterRequestCode == masterRequestCode);
                        newSignatures = activeMasterRequestModel.WF_MasterRequestsSignature;
                        foreach (MasterRequestsSignatureModel newEntity in newSignatures)
                        {
                            MasterRequestsSignatureModel oldEntity = oldSignatures.Single(p => p.MasterRequestSignatureCode == newEntity.MasterRequestSignatureCode);
                            logLst.Add(new LoggingModel()
                            {
                                Remarks = "Updating Monthly Effects request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب موثرات شهرية",
                                AuditType = AuditTypes.Edit,
                                OldEntity = oldEntity,
                                NewEntity = newEntity
                            });
                        }
                        // A non-zero DepartmentApproval adds one more entry showing a change from
                        // 0 to the current value. The old value is written as 0, not read from
                        // anywhere.
                        if (activeMasterRequestModel.DepartmentApproval != 0)
                        {
                            logLst.Add(new LoggingModel()
                            {
                                Remarks = "Updating Monthly Effects request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب موثرات شهرية",
                                AuditType = AuditTypes.Edit,
                                OldEntity = new MasterRequestsModel() { MasterRequestCode = masterRequestCode, DepartmentApproval = 0 },
                                NewEntity = new MasterRequestsModel() { MasterRequestCode = masterRequestCode, DepartmentApproval = activeMasterRequestModel.DepartmentApproval }
                            });
                        }
                    }
                    if (logLst.Count > 0)
                        LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.MonthlyEffectsRequestSignature, logLst,
                            logDataThread.ConnectionString, logDataThread.LoggingConnectionString, logDataThread.AppConnectionString, logDataThread.BranchId);
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, " Log DataError From Menu :MonthlyEffectsRequestSignature " + "", logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
                }
            });
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }
        /// <summary>
        /// Picks a template from the value passed as emptype: 1 gives the manager template, 2 the
        /// rejected one, and 0 or any other value the user template, so Approved 3 gets the user
        /// template. That template is loaded for the request employee's level and filled with Razor
        /// fields. A non-null afterTrackEmailTemplateCode replaces it after the level lookup, which
        /// still runs.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, MasterRequestsModel request, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeRepository employeeRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = null)
        {
            EmailTemplateModel mailTemplate;

            EmployeeModel employee = employeeRepository.GetEmpInfoForEmailTemplate(request.EmployeeCode.GetValueOrDefault());
            EmailTemplateCodes template;
            switch (emptype)
            {
                //موظف
                case 0:
                    template = EmailTemplateCodes.MonthlyEffectsRequestSignatureUser;
                    break;
                case 1:
                    //مدير
                    template = EmailTemplateCodes.MonthlyEffectsRequestSignatureManager;
                    break;
                case 2:
                    //موظف
                    template = EmailTemplateCodes.MonthlyEffectsRequestSignatureRejected;
                    break;
                default:
                    template = EmailTemplateCodes.MonthlyEffectsRequestSignatureUser;
                    break;
            }
            mailTemplate = emailTemplateRepo.GetEmailTemplate((int)template, employee.LevelCode.GetValueOrDefault(), null);
            if (afterTrackEmailTemplateCode != null)
            {
                mailTemplate = emailTemplateRepo.GetById((int)afterTrackEmailTemplateCode);
            }

            MonthlyEffectsRequestFields fields = GetTemplateFields(signatureLink, signatoryEmployee, receiverUser, employee);
            mailTemplate.Body = mailTemplate.Body.RazorParse(fields);
            // A SubjectAppendCode adds the employee's Arabic or English name after a space. Any
            // other code appends only the space.
            if (mailTemplate.SubjectAppendCode != null)
            {
                string useSubject = string.Empty;
                switch ((SubjectAppendItems)mailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        useSubject = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        useSubject = employee.English_Name;
                        break;

                    default:
                        break;

                }
                mailTemplate.Subject = mailTemplate.Subject + " " + useSubject;
            }
            return mailTemplate;
        }
        /// <summary>
        /// Fills the template fields from the request employee's names, department and section. A
        /// null signatory or receiver gives empty strings, but employee must not be null.
        /// </summary>
        private static MonthlyEffectsRequestFields GetTemplateFields(string signatureLink, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeModel employee)
        {
            MonthlyEffectsRequestFields fields = new MonthlyEffectsRequestFields();
            fields.EmployeeName = employee.English_Name;
            fields.EmployeeNameAr = employee.Arabic_Name;
            fields.DepartmentName = employee.DepartmentName;
            fields.DepartmentNameAr = employee.DepartmentNameAr;
            fields.SectionName = employee.SectionName;
            fields.SectionNameAr = employee.SectionNameAr;
            fields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            fields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            fields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            fields.SignatureLink = signatureLink;
            return fields;
        }
        /// <summary>
        /// Wraps the single recipient in a list and passes null for the two other recipient
        /// arguments. The request code identifies the mail for the base sender.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, MasterRequestsModel model, SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> toemps = new List<EmployeeModel>
            {
                employee
            };
            SendMailWithEmbeddedImagesAsync((RequestType)RequestTypeInt, model.TrackCode, toemps, null, null, emailTemplate.Subject, emailTemplate.Body, model.MasterRequestCode.GetValueOrDefault(), dataThread);
        }
        /// <summary>
        /// Sends one Firebase notification per item on a background thread. One notification object
        /// is filled before the thread starts and then overwritten for each item, using template
        /// 101 when a next user exists and 102 otherwise.
        /// </summary>
        private void SendFirebaseNotification(List<MasterRequestSendMailThread> masterRequestSendMailLst)
        {
            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = this.ConnectionString;
            firebaseNotification.CurrentLanguage = this.CurrentLanguage;
            firebaseNotification.CurrentUserCode = this.CurrentUser.UserCode;
            Thread loggingThread = new Thread(t =>
            {
                foreach (var item in masterRequestSendMailLst)
                {
                    firebaseNotification.NextUserId = item.NextUserId;
                    firebaseNotification.AddBy = item.MasterRequests.CreatedBy;
                    firebaseNotification.EmployeeCode = item.MasterRequests.EmployeeCode;
                    firebaseNotification.RequestDate = item.MasterRequests.RequestDate;
                    firebaseNotification.TrackCode = item.MasterRequests.TrackCode;
                    firebaseNotification.NotificationTemplateCode = item.NextUserId != 0 ? 101 : 102;
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.MasterRequests, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification);
                }
            });
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }
        /// <summary>
        /// Builds the mobile template text for a request. The template is chosen by notification
        /// code and request type, the signatory is the current user, and the receiver is the next
        /// signer or, when there is none, the request employee. Both the English and Arabic bodies
        /// are parsed with the same fields.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(MasterRequestsModel masterRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(masterRequest.EmployeeCode.GetValueOrDefault());
            EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, firebaseNotification.CurrentUserCode);
            EmployeeModel userEmployee = empRepository.GetEmpMiniInfo(masterRequest.EmployeeCode.GetValueOrDefault());
            MobileNotificationTemplateRepository emailTemplateRepo = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            MobileNotificationTemplateModel notificationTemplateModel = emailTemplateRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            EmployeeModel nextEmployee;
            if (firebaseNotification.NextUserId != 0)
            {
                nextEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.All, (int)UserTypes.Employee, firebaseNotification.NextUserId);
            }
            else
            {
                nextEmployee = employee;
            }
            MonthlyEffectsRequestFields fields = GetTemplateFields(firebaseNotification.SignatureLink, currentEmployee, nextEmployee, employee);
            notificationTemplateModel.Body = notificationTemplateModel.Body.RazorParse(fields);
            notificationTemplateModel.Arabic_Body = notificationTemplateModel.Arabic_Body.RazorParse(fields);
            return notificationTemplateModel;
        }
        #endregion
    }
}
