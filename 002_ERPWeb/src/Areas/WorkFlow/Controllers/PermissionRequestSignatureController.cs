/*
 * Serves the screens and endpoints through which a workflow signatory reviews and answers employee
 * permission requests. Index and PermissionRequest_Read fill the list grid, the GET Save loads one
 * request for review, and the POST Save records a batch of replies, each in its own transaction
 * once ValidateSaveSignature accepts it. Each committed reply adds a PermissionSendMailThread
 * entry, and after the loop that list feeds SendFirebaseNotification and SendMailInThread. Those
 * two build messages through MailBody or GetNotificationFieldForRequest, both of which use
 * GetTemplateFields, on background threads. LogDataLstSave compares audit snapshots taken before
 * the loop with the rows as saved, also on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Web.Mvc;
using Models.Common;
using Models.WorkFlow;
using System.Threading;
using System.Transactions;
using BLL.Base;
using System.Threading.Tasks;
using ERPWeb.Helper;
using Models.Base;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Relies on members it does not define here, such as CheckAuthorization, ConnectionString,
    /// CurrentUser, GetSignatureLink and the notification senders, which it calls as its own.
    /// </summary>
    public class PermissionRequestSignatureController : WorkFlowBaseController
    {
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Without the signature permission the action renders the UnAuthorized view instead of
            // the page, and no request type data is loaded.
            if (!CheckAuthorization((int)PermissionAuthorization.SignaturePermissionRequest))
                return View(UnAuthorized);

            BLL.WorkFlow.RequestTypeRepository requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel rm = requestTypeRepository.GetById((int)RequestType.PermissionRequest);

            // Both comment-mandatory flags go to the view so the form can ask for a comment before
            // posting; ValidateSaveSignature checks the same settings again on the server.
            ViewBag.SignatureRefusedComentMandatory = rm.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = rm.SignatureApprovedCommentMandatory;
            // ViewBag.RequestId is set only when a request id is supplied; otherwise it stays
            // unset.
            if (requestId != null)
                ViewBag.RequestId = requestId;
            return View();
        }

        public ActionResult PermissionRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The repository is queried only on the first page or on an explicit search, and the
            // result is cached in TempData; other paging, sorting or filtering calls reuse that
            // cached list.
            if (request.Page == 1 || isSearch == true)
            {
                // Any user filter sent by the client is overwritten, so the query always uses the
                // signed-in user's code.
                searchModel.SrchUserId = CurrentUser.UserCode;
                BLL.WorkFlow.PermissionRequestSignatureRepository permissionRequestSignatureRepository = new BLL.WorkFlow.PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["PermissionRequestSignatures"] = permissionRequestSignatureRepository.GetPermissionRequestByUser(searchModel);

            }
            // Peek reads the cached list without marking it for removal, so later grid calls still
            // find it. ToDataSourceResult then pages, sorts and filters it in memory. For example,
            // a page-3 request reuses the list stored by the page-1 call.
            List<PermissionRequestModel> permissionRequestList = TempData.Peek("PermissionRequestSignatures") as List<PermissionRequestModel>;
            return Json(permissionRequestList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Request type passed to the base notification and signature-link helpers, so every
        /// message this controller sends is tagged as a permission request.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PermissionRequest;
        private const int RequestTypeInt = (int)RequestType.PermissionRequest;
        /// <summary>
        /// Builds the review page for one signature row. Both ids arrive encrypted in the URL and
        /// are decrypted before conversion. Convert throws a FormatException if the decrypted text
        /// is not numeric.
        /// </summary>
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            if (!CheckAuthorization((int)PermissionAuthorization.SignaturePermissionRequestDetails))
                return View(UnAuthorized);

            var id = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt64(BLL.Base.EncryptionManager.DecryptUrl(strRequestId));

            BLL.WorkFlow.PermissionRequestSignatureRepository repository = new BLL.WorkFlow.PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            BLL.Personal.EmployeeRepository empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.PermissionRequestRepository permissionRequestRepository = new BLL.WorkFlow.PermissionRequestRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.TrackRepository trackRepo = new BLL.WorkFlow.TrackRepository(ConnectionString, Languages.English);
            BLL.Personal.EmployeeRepository empRepositry = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.RequestTypeRepository requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);

            // The stored signature row is read only for its StepNumber, which is copied into the
            // returned model.
            PermissionRequestSignatureModel sig = repository.GetById(Convert.ToInt64(id));
            var permissionRequest = permissionRequestRepository.GetById(requestId);
            ViewBag.permissionRequestDetails = permissionRequestRepository.GetDetailsById(requestId);
            // GetValueOrDefault passes 0 when the request id is null.
            ViewBag.TimeAttendance = repository.GetEmployeeAttendance(permissionRequest.EmployeeId, permissionRequest.PermissionsDate, permissionRequest.PermissionRequestId.GetValueOrDefault());

            // The mission permission code comes from configuration. Year and period are added to
            // the view only when the request's permission type equals that code.
            var missionNo = Convert.ToInt32(CommonHelper.GetConfigParameter("WFPermissionMissionNo").ConfigValue);
            ViewBag.TimePermissionCode = permissionRequest.TimePermissionCode;
            if (permissionRequest.TimePermissionCode == missionNo)
            {
                ViewBag.TimePermissionCode = permissionRequest.TimePermissionCode;
                ViewBag.PYear = permissionRequest.PYear;
                // Maps the numeric period to a month name through the month lookup. For example,
                // Period 3 selects the lookup entry with code 3. No match leaves ViewBag.Period
                // null.
                ViewBag.Period = (CommonHelper.GetMonths().Where(p => p.LookupCode == permissionRequest.Period).Select(p => p.LookupName).FirstOrDefault());
            }

            // This track repository is built with English instead of CurrentLanguage. Only
            // IsOrdered is read from the track.
            TrackModel track = trackRepo.GetById(permissionRequest.TrackCode);
            ViewBag.TrackIsOrdered = track.IsOrdered;
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(permissionRequest.EmployeeId);
            // The employee image is fetched asynchronously, and this is the only awaited step in
            // the action.
            employeeInfo.UserImage = await this.GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            // The configured start period value is used both for the shift type lookup and for the
            // monthly permission count below.
            var startPeriod = CommonHelper.GetConfigParameter("WFStartPeriodTransaction");
            ViewBag.ShiftType = empRepositry.GetEmployeeShiftType(permissionRequest.EmployeeId, permissionRequest.PermissionsDate, Convert.ToInt32(startPeriod.ConfigValue));

            ViewBag.PermissionCountPerMonth = repository.GetPermissionCountPerMonth(permissionRequest.EmployeeId, Convert.ToInt32(startPeriod.ConfigValue), permissionRequest.PermissionsDate);

            RequestTypeModel requestType = requestTypeRepository.GetById((int)RequestTypeEnum);

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // The view gets a new model holding only the two ids and the step, so every reply
            // field starts empty.
            return View(new PermissionRequestSignatureModel()
            {
                PermissionRequestSignatureId = id,
                PermissionRequestId = requestId,
                StepNumber = sig.StepNumber
            });
        }

        /// <summary>
        /// Checks the posted reply first and then the stored signature row. It stops at the first
        /// failing rule, sets errorMessage and returns false.
        /// </summary>
        private bool ValidateSaveSignature(PermissionRequestSignatureModel dto, ref string errorMessage)
        {
            // A rejection without a comment fails only when the request type makes refusal
            // comments mandatory. A rejection with a comment skips to the row-state checks below.
            if (dto.Approved == (byte)RequestSignatureReply.Rejected && string.IsNullOrEmpty(dto.SignatureComment))
            {
                BLL.WorkFlow.RequestTypeRepository requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool SignatureRefusedComentMandatory = requestTypeRepository.CheckSignatureRefusedComentMandatory((int)RequestType.PermissionRequest);
                if (SignatureRefusedComentMandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)RequestSignatureReply.Approved && string.IsNullOrEmpty(dto.SignatureComment))
            {
                BLL.WorkFlow.RequestTypeRepository requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool SignatureApprovedComentMandatory = requestTypeRepository.CheckSignatureApprovedComentMandatory((int)RequestType.PermissionRequest);
                if (SignatureApprovedComentMandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)RequestSignatureReply.Return && string.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == (byte)RequestSignatureReply.None)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.ApprovedActionCantBePending;
                return false;
            }

            // The row is reloaded so Turn and UserId come from the database, not from the posted
            // model.
            BLL.WorkFlow.PermissionRequestSignatureRepository permSigRepository = new BLL.WorkFlow.PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            PermissionRequestSignatureModel permRequestSigModel = permSigRepository.GetById(dto.PermissionRequestSignatureId);
            // Turn 1 is the value Save writes once a reply is recorded, so a row already answered
            // cannot be answered again.
            if (permRequestSigModel.Turn == 1)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureActionTaken;
                return false;
            }
            if (permRequestSigModel.Turn == 2)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            // Even with a valid turn, only the user assigned to the row may sign it.
            if (permRequestSigModel.UserId != CurrentUser.UserCode)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }
            return true;
        }

        /// <summary>
        /// JsonFilter binds the posted JSON array into the list parameter. Each element is one
        /// reply to one signature row.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<PermissionRequestSignatureModel>))]
        public ActionResult Save(List<PermissionRequestSignatureModel> lstRequestSignatureModel)
        {
            if (!CheckAuthorization((int)PermissionAuthorization.SaveSignaturePermissionRequest))
                return View(UnAuthorized);

            BLL.WorkFlow.RequestTypeRepository requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.TrackRepository trackRepo = new BLL.WorkFlow.TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requType = requestTypeRepository.GetById((int)RequestType.PermissionRequest);
            BLL.WorkFlow.PermissionRequestRepository permissionRequestRepository = new BLL.WorkFlow.PermissionRequestRepository(ConnectionString, CurrentLanguage);
            List<PermissionRequestSignatureModel> oldSignatures = new List<PermissionRequestSignatureModel>();
            bool hasError = false;
            string errorMessage = string.Empty;
            // One client-local timestamp is taken before the loop, so every row in the batch gets
            // the same signature date and time.
            DateTime now = GetClientDateTime(DateTime.UtcNow);
            BLL.WorkFlow.PermissionRequestSignatureRepository permissionRequestSignatureRepository = new BLL.WorkFlow.PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            BLL.Personal.EmployeeRepository empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel emp = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, CurrentUser.UserCode);
            // Signature rows are snapshotted before any change, for audit comparison. When
            // auditing is disabled the list stays empty and LogDataLstSave logs nothing.
            if (AppSettings.AuditingDataEnabled) oldSignatures.AddRange(permissionRequestSignatureRepository.GetAllByIdz(lstRequestSignatureModel.Select(x => x.PermissionRequestId).Distinct().ToList()));

            List<PermissionSendMailThread> permissionSendMailLst = new List<PermissionSendMailThread>();
            // If any row is still None, the whole batch is refused before anything is saved. This
            // path returns Errors = false.
            if (lstRequestSignatureModel.Any(p => p.Approved == (byte)RequestSignatureReply.None))
            {
                return Json(new { Errors = false, res = Models.Base.Resources.ValidationMessageRes.SelectAnotherOption });
            }

            // Each row is validated, saved and committed on its own, so a failure in one row does
            // not undo rows already committed.
            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    if (requestSignatureModel.Approved != (byte)RequestSignatureReply.None)
                    {
                        int nextUserId = 0;
                        bool status = false;
                        long nextSignId = 0;
                        // errorMessage is shared by all rows through ref, so after the loop it
                        // holds the last message any row set.
                        status = ValidateSaveSignature(requestSignatureModel, ref errorMessage);
                        if (status)
                        {
                            requestSignatureModel.SignatureDate = now;
                            requestSignatureModel.SignatureTime = now.ToString("HH:mm:ss");
                            requestSignatureModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(now);
                            // Setting Turn to 1 marks the row as answered, which is the state
                            // ValidateSaveSignature rejects on a second attempt.
                            requestSignatureModel.Turn = 1; //Action Token
                            requestSignatureModel.UserId = CurrentUser.UserCode;
                            PermissionRequestModel permissionRequest = new PermissionRequestModel();
                            // The scope is completed only when status is still true after every
                            // step. Otherwise disposal rolls back the saved signature and any
                            // mission place update.
                            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                            {
                                // Returns the next signatory's user id and, through the out
                                // parameter, the next signature row id. Both drive the
                                // notifications sent later.
                                nextUserId = permissionRequestSignatureRepository.SaveSignature(requestSignatureModel, out nextSignId);
                                // The mission place is updated only when the user holds the
                                // MissionPlace permission and a value was posted.
                                if (CommonHelper.CheckAuthorization((int)PermissionAuthorization.MissionPlace) && requestSignatureModel.MissionPlaceCode != null)
                                    permissionRequestSignatureRepository.UdatetRequestMissionPlace(requestSignatureModel.PermissionRequestId, requestSignatureModel.MissionPlaceCode.GetValueOrDefault());
                                if (permissionRequestSignatureRepository.OperationResult > 0)
                                {
                                    status = true;
                                    // The request is reloaded after the save so its signature list
                                    // reflects this reply. The step check and the notifications
                                    // both rely on that list.
                                    permissionRequest = permissionRequestRepository.GetById(requestSignatureModel.PermissionRequestId);
                                    if (requType.SendEmailNotification)
                                    {
                                        // Can set status to false and set a message, which keeps
                                        // the scope from completing and rolls this row back.
                                        CheckSendEmailAfterTrackToUserType(trackRepo, requType, ref errorMessage, empRepository, requestSignatureModel, ref status, permissionRequest);
                                    }
                                }
                                if (status)
                                {
                                    // The step number of the next signature row is stored with the
                                    // queued entry for the mobile notification.
                                    int nextStepNumber = permissionRequestSignatureRepository.GetSignatureStepNumber(nextSignId);
                                    permissionSendMailLst.Add(new PermissionSendMailThread
                                    {
                                        PermissionRequest = permissionRequest,
                                        RequestSignatureModel = requestSignatureModel,
                                        NextUserId = nextUserId,
                                        NextSignId = (int)nextSignId,
                                        StepNumber = nextStepNumber,
                                        SignatureLink = GetSignatureLink((int)RequestTypeEnum, permissionRequest.PermissionRequestId.GetValueOrDefault())
                                    });
                                    // Commits only after the row's notification entry has been
                                    // queued.
                                    scope.Complete();
                                }
                            }
                        }
                        if (!status) hasError = true;
                    }
                }
                catch (Exception ex)
                {
                    // An exception marks the row as failed and is logged. The scope is disposed
                    // without Complete, so the row's changes roll back, and the loop moves on to
                    // the next row.
                    hasError = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Permission Request Signature Error");
                }
            } // for

            // A single-row batch that fails returns its message, or SaveFailed when no message was
            // set. Multi-row batches always go to the else branch. For example, with 3 rows and 1
            // failure the partial-error message is returned.
            if (hasError && lstRequestSignatureModel.Count == 1)
            {
                return Json(new { Errors = false, res = string.IsNullOrEmpty(errorMessage) ? Models.Base.Resources.ValidationMessageRes.SaveFailed : errorMessage });
            }
            else
            {
                // Mobile push is sent only when the request type enables it, and only for rows
                // that were committed.
                if (requType.IsMobile)
                    SendFirebaseNotification(permissionSendMailLst);
                StartWorkFlowHub(RequestType.PermissionRequest);

                LogDataLstSave(oldSignatures);
                // WhatsApp is requested only when the service is available and the request type
                // asks for asynchronous WhatsApp messages.
                SendMailInThread(permissionSendMailLst, requType.SendEmailNotification, this.HasWhatsAppService && requType.AsyncWhatsAppMessage);

                // Both save outcomes return Errors = true; only the message differs.
                return hasError
                       ? Json(new { Errors = true, res = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows })
                       : Json(new { Errors = true, res = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
            }
        }

        /// <summary>
        /// Runs only when the signed row is at the highest step of the request. It fails the save
        /// if a user type listed on the track has no matching employee, unless the track is set to
        /// skip that case.
        /// </summary>
        private static void CheckSendEmailAfterTrackToUserType(BLL.WorkFlow.TrackRepository trackRepo, RequestTypeModel requestTypes, ref string message, BLL.Personal.EmployeeRepository empRepository,
                                                               PermissionRequestSignatureModel requestSignatureModel, ref bool status, PermissionRequestModel request)
        {
            // Example: with signature steps 1, 2 and 3, signing the step-3 row makes lastStep
            // equal currentStep, so the track is checked.
            int lastStep = request.PermissionRequestSignatures.Max(x => x.StepNumber);
            int currentStep = request.PermissionRequestSignatures.FirstOrDefault(x => x.PermissionRequestSignatureId == requestSignatureModel.PermissionRequestSignatureId).StepNumber;
            if (lastStep == currentStep && requestTypes.SendEmailNotification)
            {
                TrackModel trackModel = trackRepo.GetById(request.TrackCode);
                if (!string.IsNullOrEmpty(trackModel.SendEmailAfterTrackToUserTypes))
                {
                    // The track setting is a comma-separated list, such as "3,5", which becomes
                    // [3, 5]. A non-numeric entry makes int.Parse throw, and the catch in Save
                    // then fails the row.
                    List<int> userTypeLst = trackModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                    foreach (int userType in userTypeLst)
                    {
                        // Looks up the employee of the given user type for the employee on the
                        // request.
                        EmployeeModel reciverUserModel = empRepository.GetEmployeeByUserType(request.EmployeeId, (byte)userType);
                        // status is only ever set to false here, never back to true, so one
                        // missing type is enough to fail the row. The loop still checks the
                        // remaining types.
                        if (reciverUserModel == null && !trackModel.SkippSendEmailAfterTrack)
                        {
                            status = false;
                            message = Models.WorkFlow.Resources.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends every queued notification on a background thread, so the HTTP response does not
        /// wait for them. Connection, language and user data are read from a snapshot taken before
        /// the thread starts.
        /// </summary>
        private void SendMailInThread(List<PermissionSendMailThread> permissionSendMailLst, bool isSendEmailNotification, bool isSendWhatsAppMessage)
        {
            SendEmailDataThread dataThread = GetSendEmailDataThread();

            // One try wraps the whole loop, so an exception on one entry also ends the
            // notifications for all entries after it.
            Thread thread = new Thread(delegate (object t)
            {
                try
                {
                    BLL.Personal.EmployeeRepository empRepository = new BLL.Personal.EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    BLL.Common.EmailTemplateRepository emailTemplateRepo = new BLL.Common.EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    // The current signer, used as the signatory name in every template built here.
                    EmployeeModel supervisorEmployee = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, dataThread.UserCode);
                    BLL.WorkFlow.TrackRepository trackRepo = new BLL.WorkFlow.TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    BLL.WorkFlow.LookupRepository commonRepositry = new BLL.WorkFlow.LookupRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    foreach (var psm in permissionSendMailLst)
                    {
                        var req = psm.PermissionRequest;
                        var reqSig = psm.RequestSignatureModel;
                        var signatureLink = psm.SignatureLink;

                        // The user who created the request, which may differ from the employee the
                        // request is for.
                        EmployeeModel reqEmployee = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, req.AddBy);
                        // When DepartmentApproval equals 1, the track's after-track recipients are
                        // notified: each listed user type, then the fixed address.
                        if (req.DepartmentApproval == 1)
                        {
                            var track = trackRepo.GetById(req.TrackCode);

                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                List<int> userTypeLst = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (int userType in userTypeLst)
                                {
                                    var departmentEmployee = empRepository.GetEmployeeByUserType(req.EmployeeId, (byte)userType, null);
                                    if (departmentEmployee != null)
                                    {
                                        // Passing the track's after-track template code makes
                                        // MailBody use that template instead of the one chosen
                                        // from the reply.
                                        EmailTemplateModel emailTemplateofuser = MailBody(signatureLink, req, reqSig.Approved, supervisorEmployee, departmentEmployee
                                                                                   , empRepository, emailTemplateRepo, commonRepositry, track.EmailUserTypeAfterTrackTemplateCode);
                                        SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestTypeEnum, req.TrackCode, new List<EmployeeModel>() { departmentEmployee }, null, null, emailTemplateofuser, req.PermissionRequestId.GetValueOrDefault(), dataThread);
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                // The fixed address is wrapped in an EmployeeModel that holds only
                                // EMail. The WhatsApp flag is passed as false here because there
                                // is no phone to send to.
                                SendSignatureNotification(isSendEmailNotification, false, RequestTypeEnum, req.TrackCode, new List<EmployeeModel>() { new EmployeeModel { EMail = track.SendEmailAfterTrack } }, null, null, MailBody(signatureLink, req, reqSig.Approved,
                                                          supervisorEmployee, null, empRepository, emailTemplateRepo, commonRepositry), req.PermissionRequestId.GetValueOrDefault(), dataThread);
                            }
                        }

                        // The employee the request is for is notified for every committed reply.
                        EmployeeModel forEmployee = empRepository.GetEmpMiniInfo(req.EmployeeId);
                        EmailTemplateModel emailTemplate = MailBody(signatureLink, req, reqSig.Approved, supervisorEmployee, forEmployee, empRepository, emailTemplateRepo, commonRepositry);
                        SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestTypeEnum, req.TrackCode, new List<EmployeeModel>() { forEmployee }, null, null, emailTemplate, req.PermissionRequestId.GetValueOrDefault(), dataThread);


                        #region UserChoice Employee In Next Turn

                        //send mail to user chosen employee 
                        if (psm.NextUserId != 0)
                        {
                            // The next signatory is notified only when SaveSignature returned a
                            // user. The reply argument of 0 selects the approve template in
                            // MailBody.
                            EmployeeModel nextEmployee = empRepository.GetEmployeeByUserType(0, (byte)UserTypes.User, psm.NextUserId);
                            EmailTemplateModel emailTemplateNextEmployee = MailBody(signatureLink, req, 0, supervisorEmployee, nextEmployee, empRepository, emailTemplateRepo, commonRepositry);
                            SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestTypeEnum, req.TrackCode, new List<EmployeeModel>() { nextEmployee }, null, null, emailTemplateNextEmployee, req.PermissionRequestId.GetValueOrDefault(), dataThread);

                        }
                        #endregion

                        // Null when the employee has no user account. In that case the AddBy
                        // comparisons below count any creator as someone else.
                        int? userId = empRepository.GetUserIdByEmployeeCode(req.EmployeeId); //Employee has user account

                        //refuse
                        if (reqSig.Approved == (int)RequestSignatureReply.Rejected && req.AddBy != userId)
                        {
                            EmailTemplateModel refusalTemplate = MailBody(signatureLink, req, reqSig.Approved, supervisorEmployee, reqEmployee, empRepository, emailTemplateRepo,
                                                                       commonRepositry);
                            SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestTypeEnum, req.TrackCode, new List<EmployeeModel>() { reqEmployee }, null, null,
                                                     refusalTemplate, req.PermissionRequestId.GetValueOrDefault(), dataThread);
                        }

                        //approve and user employee dep
                        if (req.DepartmentApproval == 1 && reqSig.Approved == (byte)RequestSignatureReply.Approved && req.AddBy != userId)
                        {
                            EmailTemplateModel approvalTemplate = MailBody(signatureLink, req, reqSig.Approved, supervisorEmployee, reqEmployee, empRepository, emailTemplateRepo,
                                                                        commonRepositry);
                            SendSignatureNotification(isSendEmailNotification, isSendWhatsAppMessage, RequestTypeEnum, req.TrackCode, new List<EmployeeModel>() { reqEmployee }, null, null,
                                                     approvalTemplate, req.PermissionRequestId.GetValueOrDefault(), dataThread);
                        }

                        // An in-app workflow notification goes to the employee's user account when
                        // DepartmentApproval is 1 or 2 and the employee has an account.
                        if ((req.DepartmentApproval == 1 || req.DepartmentApproval == 2) && forEmployee.UserId > 0)
                        {
                            EmailTemplateModel emailTemplateForEmp = MailBody(signatureLink, req, reqSig.Approved, supervisorEmployee, reqEmployee,
                                                                       empRepository, emailTemplateRepo, commonRepositry);
                            SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)req.PermissionRequestId, emailTemplateForEmp, forEmployee.UserId.GetValueOrDefault(), dataThread);
                        }

                    }
                }
                catch (Exception ex)
                {
                    BLL.Base.LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Mail In Thread",
                                                        dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            });
            // A background thread does not keep the process alive, so pending sends can be lost if
            // the application shuts down.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The repositories are created on the request thread and then used inside the logging
        /// thread.
        /// </summary>
        private void LogDataLstSave(List<PermissionRequestSignatureModel> oldSignatures)
        {
            LogDataThread logDataThread = GetLogDataThread();

            BLL.WorkFlow.PermissionRequestRepository permissionRequestRepository = new BLL.WorkFlow.PermissionRequestRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.PermissionRequestSignatureRepository permissionRequestSignatureRepository = new BLL.WorkFlow.PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Request ids come from the pre-save snapshot, so an empty snapshot means no
            // comparisons and no log call.
            var permissionRequestIdLst = oldSignatures.Select(x => x.PermissionRequestId).Distinct().ToList();
            Thread thread = new Thread(delegate (object t)
            {
                try
                {
                    List<LoggingModel> LoggingDtl = new List<LoggingModel>();
                    // Fetches every affected request with its saved signatures in one call.
                    List<PermissionRequestModel> listPermissionRequest = permissionRequestSignatureRepository.GetListRequestWithSigByRequestIdz(permissionRequestIdLst);

                    foreach (var permissionRequestId in permissionRequestIdLst)
                    {
                        // If a request is missing from the result, objRequestResult is null. The
                        // exception is caught below, and the whole batch log is dropped.
                        PermissionRequestModel objRequestResult = listPermissionRequest.FirstOrDefault(p => p.PermissionRequestId == permissionRequestId);
                        List<PermissionRequestSignatureModel> newSignatureLst = objRequestResult.PermissionRequestSignatures;
                        foreach (var newEntity in newSignatureLst)
                        {
                            // Single throws unless exactly one snapshot row matches. That also
                            // ends logging for the whole batch.
                            var oldEntity = oldSignatures.Single(p => p.PermissionRequestSignatureId == newEntity.PermissionRequestSignatureId);
                            LoggingDtl.Add(new LoggingModel
                            {
                                Remarks = "Updating Permission request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الأذن ",
                                AuditType = AuditTypes.Updating,
                                OldEntity = oldEntity,
                                NewEntity = newEntity
                            });
                        }
                        // No old department approval value is read. The change is always logged as
                        // going from 0 to the saved value.
                        if (objRequestResult.DepartmentApproval != 0)
                        {
                            LoggingDtl.Add(new LoggingModel
                            {
                                Remarks = "Updating Permission request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الأذن ",
                                AuditType = AuditTypes.Updating,
                                OldEntity = new PermissionRequestModel { PermissionRequestId = permissionRequestId, DepartmentApproval = 0 },
                                NewEntity = new PermissionRequestModel { PermissionRequestId = permissionRequestId, DepartmentApproval = objRequestResult.DepartmentApproval }

                            });
                        }
                    }
                    // The log call runs only when at least one comparison was built.
                    if (LoggingDtl.Count > 0)
                        LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.PermissionRequestSignature,
                                       LoggingDtl, logDataThread.ConnectionString, logDataThread.LoggingConnectionString,
                                       logDataThread.AppConnectionString, logDataThread.BranchId);
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Log Data Error From Menu:PermissionRequestSignature",
                                               logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Wraps one recipient in a list and sends the template's subject and body through the base
        /// embedded-image mail sender.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long permissionRequestId,
                               SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> employeeLst = new List<EmployeeModel> { employee };

            SendMailWithEmbeddedImagesAsync(RequestTypeEnum, trackId, employeeLst, null, null, emailTemplate.Subject,
                                           emailTemplate.Body, permissionRequestId, dataThread);
        }
        /// <summary>
        /// Single-recipient wrapper that sends the template's MessageTemplate text as a WhatsApp
        /// message.
        /// </summary>
        private void SendWhatsApp(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long permissionRequestId,
                              SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> employeeLst = new List<EmployeeModel> { employee };
            SendWhatsAppMessage(RequestTypeEnum, trackId, employeeLst, emailTemplate.MessageTemplate, permissionRequestId, dataThread);
        }

        /// <summary>
        /// emptype is the reply byte. 0 selects the approve template, 1 the reject template and 2
        /// the replay template, each for the employee's level. A non-null
        /// afterTrackEmailTemplateCode replaces that choice.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, PermissionRequestModel permissionRequest, byte emptype, EmployeeModel signatoryEmployee,
            EmployeeModel receiverUser, BLL.Personal.EmployeeRepository empRepository, BLL.Common.EmailTemplateRepository emailTemplateRepo, BLL.WorkFlow.LookupRepository commonRepositry, int? afterTrackEmailTemplateCode = null)
        {
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(permissionRequest.EmployeeId);
            // First throws when no permission type matches the request's code, and the exception
            // ends the caller's loop.
            TimePermissionsTypeModel permissionType = commonRepositry.GetPermissionTypes(false).Where(a => a.TimePermissionCode == permissionRequest.TimePermissionCode).First();

            EmailTemplateModel emailTemplateModel = new EmailTemplateModel();

            switch (emptype)
            {
                case 0:
                    emailTemplateModel = emailTemplateRepo.GetEmailTemplate((byte)EmailTemplateCodes.PermissionRequestApprove, employee.LevelCode.GetValueOrDefault());
                    break;
                case 1:
                    emailTemplateModel = emailTemplateRepo.GetEmailTemplate((byte)EmailTemplateCodes.PermissionRequestReject, employee.LevelCode.GetValueOrDefault());
                    break;
                case 2:
                    emailTemplateModel = emailTemplateRepo.GetEmailTemplate((byte)EmailTemplateCodes.PermissionRequestReplay, employee.LevelCode.GetValueOrDefault());
                    break;
                default:
                    break;
            }

            // The after-track template is read by id and replaces whatever the switch selected.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplateModel = emailTemplateRepo.GetById((int)afterTrackEmailTemplateCode);
            }

            PermissionRequestFields fields = GetTemplateFields(signatureLink, permissionRequest, signatoryEmployee, receiverUser, employee, permissionType);

            // Placeholders in the body are filled from the fields by Razor parsing.
            emailTemplateModel.Body = emailTemplateModel.Body.RazorParse(fields);
            // The message template is parsed the same way and then stripped of HTML, so plain text
            // goes to WhatsApp. It is processed only when present.
            if (!string.IsNullOrEmpty(emailTemplateModel.MessageTemplate))
            {
                emailTemplateModel.MessageTemplate = emailTemplateModel.MessageTemplate.RazorParse(fields);
                emailTemplateModel.MessageTemplate = emailTemplateModel.MessageTemplate.HTMLStripper();
            }


            // One item is appended after a space. For example, a subject "Permission Request" with
            // EmployeeNameEn becomes "Permission Request" plus the employee's English name. An
            // unmatched code appends only the space.
            if (emailTemplateModel.SubjectAppendCode != null)
            {
                string appendItem = string.Empty;
                switch ((SubjectAppendItems)emailTemplateModel.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendItem = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendItem = employee.English_Name;
                        break;
                    case SubjectAppendItems.PermissionTypeNameAr:
                        appendItem = fields.PermissionTypeNameAr;
                        break;
                    case SubjectAppendItems.PermissionTypeNameEn:
                        appendItem = fields.PermissionTypeName;
                        break;
                    default:
                        break;
                }
                emailTemplateModel.Subject = emailTemplateModel.Subject + " " + appendItem;
            }


            return emailTemplateModel;
        }

        /// <summary>
        /// A null signatory or receiver gives empty name fields instead of an exception. Both dates
        /// are formatted as four-digit year, month and day joined by hyphens. Shared by the email
        /// and mobile template builders.
        /// </summary>
        private static PermissionRequestFields GetTemplateFields(string signatureLink, PermissionRequestModel permissionRequest, EmployeeModel signatoryEmployee,
                                               EmployeeModel receiverUser, EmployeeModel employee, TimePermissionsTypeModel permissionType)
        {
            PermissionRequestFields fields = new PermissionRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                PermissionTypeName = permissionType.Name,
                PermissionTypeNameAr = permissionType.Arabic_Name,
                RequestDate = permissionRequest.AddDate.ToString("yyyy-MM-dd"),
                PermissionDate = permissionRequest.PermissionsDate.ToString("yyyy-MM-dd"),
                FromTime = permissionRequest.TimeFromFormatted,
                ToTime = permissionRequest.TimeToFormatted,
                TotalMinutes = permissionRequest.TotalMinutes.ToString(),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                SignatureLink = signatureLink,
            };
            return fields;
        }



        #region Notification
        /// <summary>
        /// Pushes one mobile notification per queued entry on a background thread. A single
        /// notification model is created once and overwritten field by field for each entry.
        /// </summary>
        private void SendFirebaseNotification(List<PermissionSendMailThread> fingerPrintSendMailLst)
        {
            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = (int)RequestType.PermissionRequest;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;
            SendEmailDataThread dataThread = GetSendEmailDataThread();

            Thread thread = new Thread(delegate (object t)
            {
                try
                {
                // templCode carries over between entries. When no branch below matches, for
                // example a Return reply that has a next user, the entry reuses the previous
                // entry's code, or 0 for the first entry.
                int templCode = 0;
                foreach (PermissionSendMailThread psm in fingerPrintSendMailLst)
                {
                    firebaseNotification.NextUserId = psm.NextUserId;
                    firebaseNotification.AddBy = psm.PermissionRequest.AddBy;
                    firebaseNotification.EmployeeCode = psm.PermissionRequest.EmployeeId;
                    firebaseNotification.RequestDate = psm.PermissionRequest.PermissionsDate;
                    firebaseNotification.TrackCode = psm.PermissionRequest.TrackCode;

                    firebaseNotification.NotificationTemplateCode = templCode;
                    //==stage
                    if (psm.NextUserId == 0 && psm.RequestSignatureModel.Approved != (byte)RequestSignatureReply.Rejected) //=====end
                        firebaseNotification.NotificationTemplateCode = templCode = (int)RequestSignatureEmailTemplate.RequestSignatureEndTrackForEmployee;
                    else if (psm.RequestSignatureModel.Approved == (byte)RequestSignatureReply.Approved)
                        firebaseNotification.NotificationTemplateCode = templCode = (int)RequestSignatureEmailTemplate.RequestSignatureApproved;
                    else if (psm.RequestSignatureModel.Approved == (byte)RequestSignatureReply.Rejected)
                        firebaseNotification.NotificationTemplateCode = templCode = (int)RequestSignatureEmailTemplate.RequestSignatureReject; //Reject

                    firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel
                    {
                        RequestId = psm.RequestSignatureModel.PermissionRequestId,
                        SignatureId = psm.NextSignId,
                        StepNumber = psm.StepNumber,
                        RequestStatus = psm.NextUserId > 0 ? (byte)0 : psm.RequestSignatureModel.Approved,
                        RequestType = (int)RequestType.PermissionRequest
                    };
                    firebaseNotification.SignatureLink = psm.SignatureLink;
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(psm.PermissionRequest, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification);

                }
                }
                catch (Exception ex)
                {
                    BLL.Base.LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Firebase Notification Thread ",
                                                        dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }

            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Fills the mobile template for a request. The receiver name is the next signatory when
        /// there is one, otherwise the employee on the request. The signatory is the user whose
        /// code was captured when the notification model was built.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(PermissionRequestModel permissionRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            BLL.Personal.EmployeeRepository emp = new BLL.Personal.EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employee = emp.GetEmpInfoForEmailTemplate(permissionRequest.EmployeeId);
            EmployeeModel SignatoryEmployeeModel = emp.GetEmployeeByUserType(0, (byte)UserTypes.User, firebaseNotification.CurrentUserCode);
            EmployeeModel EmployeeModel = emp.GetEmpMiniInfo(permissionRequest.EmployeeId);

            BLL.Common.MobileNotificationTemplateRepository mobileNotificationTemplate = new BLL.Common.MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            MobileNotificationTemplateModel notificationTemplateModel = mobileNotificationTemplate.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            BLL.WorkFlow.LookupRepository commonRepositry = new BLL.WorkFlow.LookupRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            // First throws when the permission type code has no match.
            TimePermissionsTypeModel permissionType = commonRepositry.GetPermissionTypes(false).Where(a => a.TimePermissionCode == permissionRequest.TimePermissionCode).First();
            EmployeeModel nextEmail;
            if (firebaseNotification.NextUserId != 0)
            {
                nextEmail = emp.GetEmployeeByUserType(0, (byte)UserTypes.User, firebaseNotification.NextUserId);
            }
            else
            {
                nextEmail = employee;
            }
            PermissionRequestFields fields = GetTemplateFields(firebaseNotification.SignatureLink, permissionRequest, SignatoryEmployeeModel, nextEmail, employee, permissionType);

            // The English and Arabic bodies are both parsed with the same fields.
            notificationTemplateModel.Body = notificationTemplateModel.Body.RazorParse(fields);
            notificationTemplateModel.Arabic_Body = notificationTemplateModel.Arabic_Body.RazorParse(fields);
            return notificationTemplateModel;
        }
        #endregion
    }
}
