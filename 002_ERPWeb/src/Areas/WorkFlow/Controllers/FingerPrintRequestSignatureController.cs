/*
 * Serves the signature step of fingerprint workflow requests: a grid of requests waiting on the
 * current user, a page for one signature, and a batch post that records signature decisions. Each
 * posted row is validated and then saved in its own transaction. Rows that succeed are gathered
 * into a list of notification items. After the loop, that list feeds one background thread for
 * mobile push messages and another for emails. A third background thread writes audit entries by
 * comparing signatures read before the save with the same signatures read again afterwards.
 */
#region Using Directives

using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Mvc;

using F = BLL.WorkFlow;
using FR = Models.WorkFlow.Resources;
using FM = Models.WorkFlow;

#endregion

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Controller for the fingerprint request signature pages. Index and both Save actions check a
    /// permission code first and return the unauthorized view when the check fails; the grid read
    /// does not.
    /// </summary>
    [SuppressMessage("ReSharper", "Mvc.ViewNotResolved", Justification = "BaseController and UnAuthorized contains implicitly _UnAuthorized View")]
    [SuppressMessage("ReSharper", "Mvc.ControllerNotResolved", Justification = "BaseController and UnAuthorized contains implicitly _UnAuthorized View")]
    [SuppressMessage("ReSharper", "CheckNamespace", Justification = "This naming (Areas.ERPWeb.Controllers) convention for controllers is required by ASP.NET MVC Framework.")]
    public class FingerPrintRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Fixes the request type this controller works on; RequestTypeInt is its integer value for
        /// repositories that take an int.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.FingerPrintRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        #region Index

        /// <summary>
        /// Index of action Returns Index View
        /// </summary>
        /// <returns>Action Result</returns>
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // The code passed to CheckAuthorization guards the page; without it the unauthorized
            // view is returned and no settings are read.
            if (!CheckAuthorization(3085))
            { return View(UnAuthorized); }

            // The request type settings say whether a comment is mandatory when refusing or
            // approving. They reach the view through ViewBag, and ValidateSaveSignature re-reads
            // the same settings on the server when saving.
            F.RequestTypeRepository requestTypeRepository = new F.RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            // ViewBag.RequestId is set only when a request id is supplied; otherwise it stays
            // unset.
            if (requestId.HasValue)
            {
                ViewBag.RequestId = requestId;
            }

            return View();
        }

        /// <summary>
        /// Fill Grid Data
        /// </summary>
        /// <param name="request">DataSourceRequest</param>
        /// <param name="searchModel">Search Model</param>
        /// <param name="isSearch"> isSearch </param>
        /// <returns>Grid</returns>
        [SuppressMessage("ReSharper", "RedundantAssignment", Justification = "")]
        [SuppressMessage("ReSharper", "Mvc.ActionNotResolved", Justification = "")]
        public ActionResult FingerPrintRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The query runs only on the first page or on an explicit search; later pages reuse
            // the list stored in TempData. Example: opening the grid (Page 1) queries and stores
            // the list, while moving to page 3 with isSearch null skips the query and pages the
            // stored list.
            if (request.Page == 1 || isSearch == true)
            {
                // The search is always scoped to the signed-in user's code, replacing whatever the
                // client sent in SrchUserId.
                searchModel.SrchUserId = CurrentUser.UserCode;

                FingerPrintRequestSignatureRepository repository = new FingerPrintRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["FingerPrintRequestSignatures"] = repository.GetFingerPrintRequestByUser(searchModel);
            }

            // Peek reads the cached list without marking it for removal, so it stays available for
            // the next page request of the grid.
            List<FM.FingerPrintRequestModel> modelList = TempData.Peek("FingerPrintRequestSignatures") as List<FM.FingerPrintRequestModel>;

            // ToDataSourceResult pages, sorts and filters the cached list in memory according to
            // the grid request.
            return Json(modelList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save

        /// <summary>
        /// Returns the signature view of a single Fingerprint request signature.
        /// </summary>
        /// <param name="strId">Encrypted signature id</param>
        /// <param name="strRequestId">Encrypted request id</param>
        /// <returns>Signature View</returns>
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Opening one signature is guarded by its own permission code, separate from the one
            // for posting decisions.
            if (!CheckAuthorization(3086))
            { return View(UnAuthorized); }

            // Both ids arrive encrypted in the URL and are decrypted before conversion; the
            // signature id becomes an int while the request id becomes a long.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));

            FingerPrintRequestSignatureRepository repository = new FingerPrintRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // The request is loaded first because its fingerprint type code, track code and
            // employee id drive every lookup that follows.
            FingerPrintRequestModel fingerPrintRequest = repository.GetFingerPrintRequestById(requestId);

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            FingerPrintTypeRepository repositoryFingerPrintType = new FingerPrintTypeRepository(ConnectionString, CurrentLanguage);
            // A missing type code falls back to 0 through GetValueOrDefault; the display name is
            // then taken in Arabic or English to match the current language.
            FingerPrintTypeModel fingerPrintType = repositoryFingerPrintType.GetById(fingerPrintRequest.FingerPrintTypeCode.GetValueOrDefault());
            fingerPrintRequest.FingerPrintTypeName = CurrentLanguage == Languages.Arabic ? fingerPrintType.Arabic_Name : fingerPrintType.Name;

            // The step number of the signature being opened is handed to the view, together with
            // whether the request's track is ordered.
            FingerPrintRequestSignatureModel signature = repository.GetById(id);
            ViewBag.StepNumber = signature.StepNumber;

            // This track lookup is built with Arabic as its language whatever the current language
            // is; only IsOrdered is read from it.
            TrackRepository trackRepo = new TrackRepository(ConnectionString, Languages.Arabic);
            TrackModel track = trackRepo.GetById(fingerPrintRequest.TrackCode);
            ViewBag.TrackIsOrdered = track.IsOrdered;

            // The employee's photo is fetched asynchronously by employee code and attached before
            // the model goes to the view; this is the only awaited call in the action.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(fingerPrintRequest.EmployeeId);
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.FingerPrintRequest = fingerPrintRequest;

            F.RequestTypeRepository requestTypeRepository = new F.RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            // The view model carries only the two decrypted ids; everything else reaches the view
            // through ViewBag.
            return View(new FingerPrintRequestSignatureModel
            {
                FingerPrintRequestSignatureId = id,
                FingerPrintRequestId = requestId
            });
        }

        /// <summary>
        /// save Fingerprint request Signature Only to Create (Get: when load data from Grid).
        /// </summary>
        /// <param name="lstRequestSignatureModel">List Fingerprint Request Signature Model</param>
        /// <returns>Return success result if added/updated, otherwiseAction fail</returns>
        [SuppressMessage("ReSharper", "Mvc.ActionNotResolved", Justification = "")]
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<FingerPrintRequestSignatureModel>))]
        public ActionResult Save(List<FingerPrintRequestSignatureModel> lstRequestSignatureModel)
        {
            // Posting decisions is guarded by its own permission code, separate from the one for
            // opening a signature.
            if (!CheckAuthorization(3087))
            { return View(UnAuthorized); }

            FingerPrintRequestSignatureRepository signatureRepository = new FingerPrintRequestSignatureRepository(ConnectionString, CurrentLanguage);
            FingerPrintRequestRepository fingerPrintRequestRepo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);

            // oldSignatures is filled only when auditing is enabled and stays empty otherwise.
            List<FingerPrintRequestSignatureModel> oldSignatures = new List<FingerPrintRequestSignatureModel>();
            F.RequestTypeRepository requestTypeRepository = new F.RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);

            // One client-local timestamp is taken for the whole batch, so every row saved in this
            // call gets the same date, time text and Hijri date.
            DateTime dateTimeNow = GetClientDateTime(DateTime.UtcNow);
            // The pre-save signatures of every request in the batch are read before the loop;
            // LogDataLstSave later compares them with fresh reads, so this must happen before any
            // row is saved.
            if (AppSettings.AuditingDataEnabled)
                oldSignatures.AddRange(signatureRepository.GetAllByIdz(lstRequestSignatureModel.Select(x => x.FingerPrintRequestId).Distinct().ToList()));

            // isPartialSuccess turns true when any row fails validation, saving or the after-track
            // check, or throws. messageValidate keeps the last message set by those checks and is
            // shown only when a single row was posted.
            bool isPartialSuccess = false;
            string messageValidate = string.Empty;
            // Holds one item per row that saved successfully while email or mobile notifications
            // are enabled; both notification threads read this list after the loop.
            List<FingerPrintSendMailThread> fingerPrintSendMailLst = new List<FingerPrintSendMailThread>();
            FingerPrintRequestModel request = null;


            // An Approved value of 0 in any row rejects the whole batch before any row is
            // validated or saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });

            foreach (FingerPrintRequestSignatureModel dto in lstRequestSignatureModel)
            {
                try
                {
                    // nextUserId and nextSignatureId are filled by SaveSignature and identify who
                    // signs next; the push thread reads a nextUserId of 0 as no further signatory.
                    int nextUserId = 0;
                    bool result = false;
                    long nextSignatureId = 0;
                    // Validation runs outside the transaction; a row that fails it is not saved
                    // and only marks the batch as partial.
                    result = ValidateSaveSignature(dto, ref messageValidate);
                    if (result)
                    {
                        // The stamp fields are written onto the posted model itself, so the same
                        // object later carries them into the notifications. The signature is
                        // recorded against the current user, not against any user id sent by the
                        // client.
                        dto.SignatureDate = dateTimeNow;
                        dto.SignatureTime = dateTimeNow.ToString("HH:mm:ss");
                        dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dateTimeNow);
                        // Turn is set to Seen on the posted row; ValidateSaveSignature, for its
                        // part, refuses a signature whose stored Turn is already Seen.
                        dto.Turn = (byte)TurnState.Seen;
                        dto.UserId = CurrentUser.UserCode;

                        // Each row has its own transaction, shared by the save, the request reload
                        // and the after-track check. It commits only when result is still true at
                        // the end, so a row that fails any step is rolled back without touching
                        // rows already committed.
                        using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                        {
                            // SaveSignature returns the next signatory's user id and outputs the
                            // next signature id; an OperationResult above 0 is what marks the save
                            // as done.
                            nextUserId = signatureRepository.SaveSignature(dto, out nextSignatureId);
                            result = signatureRepository.OperationResult > 0;
                            if (signatureRepository.OperationResult > 0)
                            {
                                result = true;
                                if (requestType.SendEmailNotification || requestType.IsMobile)
                                    request = fingerPrintRequestRepo.GetFingerPrintRequestWithSigById(dto.FingerPrintRequestId);

                                if (requestType.SendEmailNotification)
                                    CheckSendEmailAfterTrackToUserType(request, dto, ref result, ref messageValidate);
                            }

                            if (result && (requestType.SendEmailNotification || requestType.IsMobile))
                            {
                                // Step number of the next signature, sent later in the mobile
                                // payload.
                                int nextStepNumber = signatureRepository.GetSignatureStepNumber(nextSignatureId);
                                FingerPrintSendMailThread requestSendMailModel = new FingerPrintSendMailThread();

                                //Mail
                                requestSendMailModel.FingerPrintRequest = request;
                                requestSendMailModel.RequestSignatureModel = dto;
                                requestSendMailModel.NextUserId = nextUserId;
                                requestSendMailModel.NextSignId = nextSignatureId;
                                requestSendMailModel.StepNumber = nextStepNumber;
                                // The link is built from the request type and the request id, with
                                // a missing id becoming 0.
                                requestSendMailModel.SignatureLink = GetSignatureLink((int)RequestTypeEnum, request.FingerPrintRequestId.GetValueOrDefault());

                                fingerPrintSendMailLst.Add(requestSendMailModel);
                            }

                            // Completing the scope commits the row; skipping it rolls back
                            // everything done inside.
                            if (result)
                                scope.Complete();
                        }
                    }

                    // A row that failed validation, saving or the after-track check flags the
                    // batch as partial, and the loop continues with the next row.
                    if (result == false)
                        isPartialSuccess = true;
                }
                catch (Exception ex)
                {
                    // An exception in one row is logged and treated as a failed row. The
                    // transaction scope is disposed uncompleted, so that row's changes are rolled
                    // back.
                    isPartialSuccess = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Fingerprint Request Signature Error");

                }
            }

            // With one row, any failure returns status false with the validation message, or a
            // generic save-failed message when none was set, and the later steps are skipped. With
            // several rows, processing goes on to those steps even if some rows failed.
            if (isPartialSuccess && lstRequestSignatureModel.Count == 1)
                return Json(new
                {
                    status = false,
                    message = string.IsNullOrEmpty(messageValidate)
                                  ? ValidationMessageRes.SaveFailed
                                  : messageValidate
                });

            // Push messages, the workflow hub, audit logging and emails follow in this order. The
            // push, audit and email steps each start a background thread and return at once.
            if (requestType.IsMobile)
                SendFirebaseNotification(fingerPrintSendMailLst);

            StartWorkFlowHub(RequestType.FingerPrintRequest);

            if (AppSettings.AuditingDataEnabled)
                LogDataLstSave(oldSignatures);

            if (requestType.SendEmailNotification)
                SendMailInThread(fingerPrintSendMailLst);

            // Partial success still reports status true, with a message saying that some rows had
            // errors.
            if (isPartialSuccess)
                return Json(new
                {
                    status = true,
                    message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows
                });
            return Json(new
            {
                status = true,
                message = ValidationMessageRes.SaveSuccessWithSendingEmail
            });
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns error message when Save Signature if there validation problem
        /// </summary>
        /// <param name="dto">FingerPrintRequestSignatureModel dto</param>
        /// <param name="errorMessage">errorMessage to return to frontEnd validation</param>
        /// <returns>True if the Signature Model is valid</returns>
        private bool ValidateSaveSignature(FingerPrintRequestSignatureModel dto, ref string errorMessage)
        {
            // Comment rules come first, keyed on Approved. Values 2 or 1 with an empty comment
            // fail only if the request type makes the comment mandatory for that value; 3 with an
            // empty comment always fails; 0 always fails. When a rule does not reject the row,
            // control falls through to the stored-signature checks. Example: Approved 2, empty
            // comment, not mandatory goes on to the turn checks.
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                // The mandatory flag is read from the repository for each row, not taken from the
                // settings Save already loaded.
                F.RequestTypeRepository commonRepository = new F.RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool signatureRefusedComentMandatory = commonRepository.CheckSignatureRefusedComentMandatory((int)RequestType.FingerPrintRequest);

                if (signatureRefusedComentMandatory)
                {
                    errorMessage = FR.WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == 1 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                F.RequestTypeRepository commonRepository = new F.RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool signatureApprovedComentMandatory = commonRepository.CheckSignatureApprovedComentMandatory((int)RequestType.FingerPrintRequest);

                if (signatureApprovedComentMandatory)
                {
                    errorMessage = FR.WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = FR.WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == 0)
            {
                errorMessage = FR.WFCommonRes.ApprovedActionCantBePending;
                return false;
            }

            // The stored signature, not the posted one, decides turn and ownership. A stored Turn
            // of Seen or NotYourTurn is refused, and so is a signature whose stored UserId is not
            // the current user's code. Example: a row posted for another user's signature fails
            // the third check with SignatureNotPendingInThisUser.
            FingerPrintRequestSignatureRepository signatureRepo = new FingerPrintRequestSignatureRepository(ConnectionString, CurrentLanguage);
            FingerPrintRequestSignatureModel signatureModel = signatureRepo.GetById(dto.FingerPrintRequestSignatureId);
            if (signatureModel.Turn == (byte)TurnState.Seen)
            {
                errorMessage = FR.WFCommonRes.SignatureActionTaken;
                return false;
            }
            if (signatureModel.Turn == (byte)TurnState.NotYourTurn)
            {
                errorMessage = FR.WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            if (signatureModel.UserId != CurrentUser.UserCode)
            {
                errorMessage = FR.WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;
        }

        private void CheckSendEmailAfterTrackToUserType(FingerPrintRequestModel request, FingerPrintRequestSignatureModel requestSignatureModel, ref bool status, ref string message)
        {
            // The check applies only at the last step: the highest StepNumber among the request's
            // signatures is compared with the step of the signature just saved. Example: with
            // steps 1, 2 and 3, a save on step 3 goes on to the check, while a save on step 2
            // returns without change.
            int lastStepNumber = request.FingerPrintRequestSignatures.Select(x => x.StepNumber).Max();
            int stepNumber = request.FingerPrintRequestSignatures.FirstOrDefault(x => x.FingerPrintRequestSignatureId == requestSignatureModel.FingerPrintRequestSignatureId).StepNumber;

            if (lastStepNumber == stepNumber)
            {
                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                TrackRepository TrackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                TrackModel track = TrackRepo.GetById(request.TrackCode);
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {
                    // The setting is a comma list of user type numbers; for example "3,5" gives
                    // [3, 5]. An entry that is not an integer makes int.Parse throw, which Save
                    // catches as a failed row.
                    List<int> sendEmailAfterTrackToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                    foreach (int userType in sendEmailAfterTrackToUserTypes)
                    {
                        // Each listed user type must resolve to an employee related to the
                        // requester; a missing one fails the save unless the track allows
                        // skipping.
                        EmployeeModel employeeModel = employeeRepository.GetEmployeeByUserType(request.EmployeeId, userType);
                        if (employeeModel == null && !track.SkippSendEmailAfterTrack)
                        {
                            // status is the caller's result flag; setting it false here makes Save
                            // leave the row's transaction uncompleted.
                            status = false;
                            message = FR.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        }
                    }
                }
            }
        }

        private void SendFirebaseNotification(List<FingerPrintSendMailThread> fingerPrintSendMailLst)
        {
            // One notification model is filled with request-wide values on the request thread and
            // then reused for every item, with each iteration overwriting the per-item fields
            // before sending.
            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = (int)RequestType.FingerPrintRequest;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;
            // Logging details are captured before the thread starts so the catch block can log
            // with them from the background thread.
            SendEmailDataThread dataThread = GetSendEmailDataThread();

            Thread thread = new Thread(objData =>
            {
              try
              {
                // lastNotificationTypeCode carries the previous item's template code into the next
                // item. It stays in effect when a next signatory exists and Approved is neither 1
                // nor 2.
                int lastNotificationTypeCode = 0;
                foreach (var item in fingerPrintSendMailLst)
                {
                    firebaseNotification.NextUserId = item.NextUserId;
                    firebaseNotification.AddBy = item.FingerPrintRequest.RecordAddBy;
                    firebaseNotification.EmployeeCode = item.FingerPrintRequest.EmployeeId;
                    firebaseNotification.RequestDate = item.FingerPrintRequest.RequestDate;
                    firebaseNotification.TrackCode = item.FingerPrintRequest.TrackCode;
                    firebaseNotification.NotificationTemplateCode = firebaseNotification.NotificationTemplateCode = lastNotificationTypeCode;
                    // NextUserId 0 means no further signatory, so the request is finished and the
                    // final-decision template is used, unless this signature refused the request.
                    if (item.NextUserId == 0 && item.RequestSignatureModel.Approved != 2)
                    {
                        firebaseNotification.NotificationTemplateCode = lastNotificationTypeCode = 17;
                    }
                    else
                    {
                        // With a next signatory, or on a refusal, Approved 1 selects template 18
                        // and Approved 2 selects 19. Example: NextUserId 0 with Approved 2 skips
                        // the final template and gets 19.
                        if (item.RequestSignatureModel.Approved == 1)
                        {
                            firebaseNotification.NotificationTemplateCode = lastNotificationTypeCode = 18;
                        }
                        if (item.RequestSignatureModel.Approved == 2)
                        {
                            firebaseNotification.NotificationTemplateCode = lastNotificationTypeCode = 19;
                        }
                    }
                    // RequestStatus in the payload is 0 while another signatory remains, and
                    // otherwise the signature's own Approved value. Example: NextUserId 12 gives
                    // 0, while NextUserId 0 with Approved 1 gives 1.
                    firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel()
                    {
                        RequestId = item.RequestSignatureModel.FingerPrintRequestId,
                        SignatureId = item.NextSignId,
                        StepNumber = item.StepNumber,
                        RequestStatus = item.NextUserId > 0 ? (byte)0 : item.RequestSignatureModel.Approved,
                        RequestType = (int)RequestType.FingerPrintRequest
                    };

                    firebaseNotification.SignatureLink = item.SignatureLink;
                    // The template is rendered for each item because the receiver and the request
                    // differ between items.
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.FingerPrintRequest, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification);
                }
              }
              catch (Exception ex)
              {
                  LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, " Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
              }
            });
            // Background threads do not keep the process alive, so sending can be cut short if the
            // application stops.
            thread.IsBackground = true;
            thread.Start();
        }

        private MobileNotificationTemplateModel GetNotificationFieldForRequest(FingerPrintRequestModel fingerPrintRequest, FirebaseNotificationCommenModel firebaseNotification)
        {

            // Uses the connection and language stored in the notification model because it runs on
            // the push thread. The sender is the current user's personnel record, and the
            // requesting employee supplies the request fields.
            EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employeeInfo = empRepository.GetEmpInfoForEmailTemplate(fingerPrintRequest.EmployeeId);
            EmployeeModel currentUser = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Personnel, firebaseNotification.CurrentUserCode);
            MobileNotificationTemplateRepository templateRepo = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            // The template is picked by the code chosen in SendFirebaseNotification together with
            // the request type.
            MobileNotificationTemplateModel template = templateRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            EmployeeModel Receiver;
            // The receiver is the next signatory when NextUserId is not 0, and otherwise the
            // requesting employee, who gets the final-decision message.
            if (firebaseNotification.NextUserId != 0)
            {
                Receiver = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Personnel, firebaseNotification.NextUserId);
            }
            else
            {
                Receiver = employeeInfo;
            }

            FingerPrintRequestFields defFields = GetTemplateFields(firebaseNotification.SignatureLink, fingerPrintRequest, currentUser, Receiver, employeeInfo);
            // The English and Arabic bodies are both rendered from the same field set.
            template.Body = template.Body.RazorParse(defFields);
            template.Arabic_Body = template.Arabic_Body.RazorParse(defFields);

            return template;
        }

        private void SendMailInThread(List<FingerPrintSendMailThread> fingerPrintSendMailLst)
        {

            // Request context is captured before the thread starts; inside, the repositories are
            // created from the captured connection and language and shared by every item.
            SendEmailDataThread dataThread = GetSendEmailDataThread();
            Thread thread = new Thread(objData =>
            {
                try
                {

                    EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);


                    EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                    // The signing user's personnel record fills the signatory name in every email
                    // sent by this thread.
                    EmployeeModel empPersonnel = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Personnel, dataThread.UserCode);

                    TrackRepository TrackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    LookupRepository commonRepositry = new LookupRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                    foreach (var item in fingerPrintSendMailLst)
                    {
                        FingerPrintRequestModel request = item.FingerPrintRequest;
                        FingerPrintRequestSignatureModel requestSignatureModel = item.RequestSignatureModel;

                        string signatureLink = item.SignatureLink;

                        // RecordAddBy is used as a user code to find who created the request.
                        EmployeeModel empRequestCreator = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Personnel, request.RecordAddBy);
                        // after track
                        if (request.DepartmentApproval == (byte)RequestStatus.Approved)
                        {
                            // Runs when the request's DepartmentApproval is Approved. Each
                            // configured user type related to the requester gets the track's own
                            // after-track template, and types with no matching employee are
                            // skipped here.
                            TrackModel track = TrackRepo.GetById(request.TrackCode);
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                List<int> sendEmailAfterTrackToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (int userType in sendEmailAfterTrackToUserTypes)
                                {
                                    EmployeeModel afterTrackEmployee = empRepository.GetEmployeeByUserType(request.EmployeeId, userType);
                                    if (afterTrackEmployee != null)
                                    {
                                        var afterTrackEmailTemplate = MailBody(signatureLink, request, requestSignatureModel.Approved,
                                                                                        empPersonnel, afterTrackEmployee, empRepository, emailTemplateRepo, commonRepositry, track.EmailUserTypeAfterTrackTemplateCode);
                                        SendMail(afterTrackEmployee, afterTrackEmailTemplate, request.TrackCode, request.FingerPrintRequestId.GetValueOrDefault(), dataThread);
                                    }

                                }
                            }

                            // SendEmailAfterTrack is used as a plain address: a bare EmployeeModel
                            // carries only that EMail, and the receiver passed to the template is
                            // null, so receiver names render empty.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                EmployeeModel afterTrackEmployee = new EmployeeModel();
                                var afterTrackEmailTemplate = MailBody(signatureLink, request, requestSignatureModel.Approved,
                                                                                empPersonnel, null, empRepository, emailTemplateRepo, commonRepositry);
                                afterTrackEmployee.EMail = track.SendEmailAfterTrack;
                                SendMail(afterTrackEmployee, afterTrackEmailTemplate, request.TrackCode, request.FingerPrintRequestId.GetValueOrDefault(), dataThread);
                            }
                        }

                        // The requesting employee always gets an email with the template for this
                        // signature's decision.
                        EmployeeModel EmpMiniInfo = empRepository.GetEmpMiniInfo(request.EmployeeId);
                        //Mail Creator
                        var employeeMailTemplate = MailBody(signatureLink, request, requestSignatureModel.Approved,
                                                                            empPersonnel, EmpMiniInfo, empRepository, emailTemplateRepo, commonRepositry);

                        SendMail(EmpMiniInfo, employeeMailTemplate, request.TrackCode, request.FingerPrintRequestId.GetValueOrDefault(), dataThread);

                        //Mail next Signatory
                        if (item.NextUserId != 0)
                        {
                            EmployeeModel signatoryEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Personnel, item.NextUserId);

                            // The next signatory's email uses the Pending status, which selects
                            // the signatures template rather than the approved or rejected one.
                            var signatoryMailTemplate = MailBody(signatureLink, request, (byte)RequestStatus.Pending,
                                                                                empPersonnel, signatoryEmployee, empRepository, emailTemplateRepo, commonRepositry);

                            SendMail(signatoryEmployee, signatoryMailTemplate, request.TrackCode, request.FingerPrintRequestId.GetValueOrDefault(), dataThread);
                        }

                        //Mail userId
                        var userId = empRepository.GetUserIdByEmployeeCode(request.EmployeeId);

                        // The creator is emailed on rejection only when the creator's user is not
                        // the employee's own user, since the employee already received the
                        // decision email above.
                        if (requestSignatureModel.Approved == (byte)RequestStatus.Rejected && request.RecordAddBy != userId)
                        {
                            var rejectedEmailTemplate = MailBody(signatureLink, request, requestSignatureModel.Approved,
                                                                                   empPersonnel, empRequestCreator, empRepository, emailTemplateRepo, commonRepositry);

                            SendMail(empRequestCreator, rejectedEmailTemplate, request.TrackCode, request.FingerPrintRequestId.GetValueOrDefault(), dataThread);

                        }
                        //GM After Approve
                        if (request.DepartmentApproval == (byte)RequestStatus.Approved && requestSignatureModel.Approved == (byte)RequestStatus.Approved && request.RecordAddBy != userId)
                        {
                            // On final approval with an approving signature, the creator is
                            // emailed under the same guard against duplicating the employee's
                            // email.
                            var approvalEmailTemplate = MailBody(signatureLink, request, requestSignatureModel.Approved,
                                                                                   empPersonnel, empRequestCreator, empRepository, emailTemplateRepo, commonRepositry);

                            SendMail(empRequestCreator, approvalEmailTemplate, request.TrackCode, request.FingerPrintRequestId.GetValueOrDefault(), dataThread);

                        }

                        // When the request is decided either way and the employee has a UserId
                        // above 0, an in-app workflow notification is also sent to that user.
                        if ((request.DepartmentApproval == (byte)RequestStatus.Approved || request.DepartmentApproval == (byte)RequestStatus.Rejected) && EmpMiniInfo.UserId > 0)
                        {
                            var RequestTypeEmailTemplate = MailBody(signatureLink, request, requestSignatureModel.Approved,
                                                                                  empPersonnel, empRequestCreator, empRepository, emailTemplateRepo, commonRepositry);
                            SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)request.FingerPrintRequestId, RequestTypeEmailTemplate, EmpMiniInfo.UserId.GetValueOrDefault(), dataThread);
                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure stops the remaining items of this thread and is logged with the
                    // captured branch and user.
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, " Error Send Mail Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void LogDataLstSave(List<FingerPrintRequestSignatureModel> oldSignatures)
        {
            // The log context and the request id list are captured on the request thread. The
            // thread then reads the requests again, so the new values reflect what was stored
            // after Save's loop.
            LogDataThread logDataThread = GetLogDataThread();

            FingerPrintRequestRepository requestRepo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);

            // Get All Data before Loop
            List<long> fingerPrintRequestIdLst = oldSignatures.Select(x => x.FingerPrintRequestId).Distinct().ToList();
            Thread thread = new Thread(objData =>
            {
                try
                {
                    List<LoggingModel> loggingList = new List<LoggingModel>();

                    // One query loads every request in the batch with its signatures, instead of
                    // one query per request.
                    List<FingerPrintRequestModel> requestModelList = requestRepo.GetListRequestWithSigByRequestIdz(fingerPrintRequestIdLst);

                    foreach (long fingerPrintRequestId in fingerPrintRequestIdLst)
                    {
                        // ReSharper disable once PossibleInvalidOperationException
                        var newFingerPrintRequest = requestModelList.FirstOrDefault(p => p.FingerPrintRequestId == fingerPrintRequestId);
                        List<FingerPrintRequestSignatureModel> newModel = newFingerPrintRequest.FingerPrintRequestSignatures;

                        foreach (var newEntity in newModel)
                        {
                            // Single needs exactly one pre-save snapshot per signature. A
                            // signature missing from oldSignatures, or present twice, throws, and
                            // the catch below logs it, so the whole audit batch is skipped.
                            FingerPrintRequestSignatureModel oldEntity = oldSignatures.Single(p => p.FingerPrintRequestSignatureId == newEntity.FingerPrintRequestSignatureId);
                            // Every signature of every request in the batch is logged as an
                            // update, including signatures this batch did not change.
                            loggingList.Add(new LoggingModel
                            {
                                Remarks = "Updating FingerPrint request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب البصمة  ",
                                AuditType = AuditTypes.Update,
                                OldEntity = oldEntity,
                                NewEntity = newEntity
                            });
                        }

                        // A non-zero DepartmentApproval is logged as a change from 0, so a decided
                        // request records its final status; the old value is written as 0, not
                        // read from the pre-save data.
                        if (newFingerPrintRequest.DepartmentApproval != 0)
                        {
                            loggingList.Add(new LoggingModel
                            {
                                Remarks = "Updating FingerPrint request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب البصمة  ",
                                AuditType = AuditTypes.Update,
                                OldEntity = new FingerPrintRequestModel { FingerPrintRequestId = fingerPrintRequestId, DepartmentApproval = 0 },
                                NewEntity = new FingerPrintRequestModel { FingerPrintRequestId = fingerPrintRequestId, DepartmentApproval = newFingerPrintRequest.DepartmentApproval }
                            });
                        }
                    }

                    // Nothing is written when no request produced an entry.
                    if (loggingList.Count > 0)
                        LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.FingerPrintRequest_Signature, loggingList, logDataThread.ConnectionString,
                            logDataThread.LoggingConnectionString, logDataThread.AppConnectionString, logDataThread.BranchId);
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "log Data Error From Menu:FingerPrintRequestSignature ", logDataThread.AppConnectionString, logDataThread.BranchId,
                        logDataThread.UserCode);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private EmailTemplateModel MailBody(string signatureLink, FingerPrintRequestModel fingerPrintRequest, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser,
                                                                 EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, LookupRepository commonRepositry, int? afterTrackEmailTemplateCode = null)
        {
            // The requester's details drive the template choice. The status selects the pending,
            // approved or rejected fingerprint template at the employee's LevelCode, with a
            // missing level becoming 0. A status outside those three leaves the new, unfilled
            // model.
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(fingerPrintRequest.EmployeeId);
            EmailTemplateModel mailModel = new EmailTemplateModel();

            switch (emptype)
            {
                case (byte)RequestStatus.Pending:
                    mailModel = emailTemplateRepo.GetEmailTemplate((int)EmailTemplatesCodes.FingerPrintRequestSignatures, employee.LevelCode.GetValueOrDefault());
                    break;
                case (byte)RequestStatus.Approved:
                    mailModel = emailTemplateRepo.GetEmailTemplate((int)EmailTemplatesCodes.FingerPrintRequestApproved, employee.LevelCode.GetValueOrDefault());
                    break;
                case (byte)RequestStatus.Rejected:
                    mailModel = emailTemplateRepo.GetEmailTemplate((int)EmailTemplatesCodes.FingerPrintRequestRejected, employee.LevelCode.GetValueOrDefault());
                    break;
            }

            // An after-track template code, when given, replaces whatever template the status
            // chose.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                mailModel = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }

            FingerPrintRequestFields defFields = GetTemplateFields(signatureLink, fingerPrintRequest, signatoryEmployee, receiverUser, employee);

            // Only the body is rendered with the fields; the subject is used as stored, with at
            // most one name appended.
            mailModel.Body = mailModel.Body.RazorParse(defFields);
            if (mailModel.SubjectAppendCode.HasValue)
            {
                string appendSubject = string.Empty;
                // Employee appends the requester's Arabic name and Applicant the English name,
                // each after a space. Example: with Employee, a stored subject "Request" becomes
                // "Request " followed by the Arabic name. Any other code appends an empty string,
                // leaving a trailing space.
                switch ((SubjectAppendItems)mailModel.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.Employee:
                        appendSubject = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.Applicant:
                        appendSubject = employee.English_Name;
                        break;
                }
                mailModel.Subject = mailModel.Subject + " " + appendSubject;
            }

            return mailModel;
        }

        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long FingerPrintRequestId, SendEmailDataThread dataThread = null)
        {
            // Wraps the single recipient in a list for the shared sender, passing the request
            // type, track, request id and the thread's captured data.
            List<EmployeeModel> sendTo = new List<EmployeeModel> { employee };
            SendMailWithEmbeddedImagesAsync(RequestType.FingerPrintRequest, trackId, sendTo, null, null, emailTemplate.Subject, emailTemplate.Body, FingerPrintRequestId, dataThread);
        }

        private static FingerPrintRequestFields GetTemplateFields(string signatureLink, FingerPrintRequestModel fingerPrintRequest, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeModel employee)
        {

            // Takes employee data from the requester and the date and time from the request, with
            // the date formatted as yyyy-MM-dd. Signatory and receiver may be null, which gives
            // empty names, but employee is read without a null check.
            FingerPrintRequestFields defFields = new FingerPrintRequestFields();
            defFields.EmployeeName = employee.English_Name;
            defFields.EmployeeNameAr = employee.Arabic_Name;
            defFields.DepartmentName = employee.DepartmentName;
            defFields.DepartmentNameAr = employee.DepartmentNameAr;
            defFields.SectionName = employee.SectionName;
            defFields.SectionNameAr = employee.SectionNameAr;
            defFields.RequestDate = fingerPrintRequest.RequestDate.ToString("yyyy-MM-dd");
            defFields.RequestTime = fingerPrintRequest.RequestTimeFormatted;
            defFields.PositionName = employee.PositionName;
            defFields.PositionNameAr = employee.PositionNameAr;
            defFields.EmployeeCode = employee.EmployeeCode.ToString();
            defFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            defFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            defFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            defFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            defFields.SignatureLink = signatureLink;
            return defFields;
        }

        #endregion
    }
}
