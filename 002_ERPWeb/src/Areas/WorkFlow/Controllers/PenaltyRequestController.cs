/*
 * Handles penalty requests in a workflow: it lists them, adds and edits them, deletes and cancels
 * them, and shows their signatures and details. A save checks privileges, the edit lock, the
 * allowed date window and overlapping requests. It then writes the request row, its attachments
 * and its approval signature rows in one transaction, and sends email, push notifications and
 * audit logs only after that transaction commits. A cancel inserts a new request that points to
 * the original and builds its signatures with the same track logic. Audit and push work runs on
 * background threads, which get their own copies of request-bound values before they start.
 */
using AutoMapper;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using SSTArchitectureBase.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using static BLL.Base.BaseRepository;
using Models.Personal;
using Models.Common.Resources;
using BLL.Personal;
using NodaTime;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Every action creates its own repositories, so the controller holds no state between calls
    /// except the request-type constants.
    /// </summary>
    public class PenaltyRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// This request type is passed to the delegation, attachment, email and hub calls, so every
        /// record this controller writes is tagged with it.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.PenaltyRequests;
        /// <summary>
        /// Integer form of the same type, for repository and notification APIs that take an int.
        /// </summary>
        const int RequestTypeInt = (int)RequestTypeEnum;

        [Audit]
        public ActionResult Index()
        {
            // Users without the view privilege get the unauthorized view before any repository is
            // touched.
            if (!CheckAuthorization((int)WorkFlowPrivileges.PenaltyRequestView))
                return View(UnAuthorized);

            var requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The print settings for this request type go to the index view through ViewBag.
            ViewBag.RequestTypeRepoPrint = requestTypeRepo.GetRequestTypeRepoPrint(RequestTypeInt);

            return View();
        }

        public ActionResult PenaltyRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The grid's user filter is always replaced with the logged-in user's code, so any
            // value the client sends for it is ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;

            var repository = new PenaltyRequestRepository(ConnectionString, CurrentLanguage);
            // The Kendo grid request is converted to the paging request the repository expects,
            // and the result goes back as Data plus Total for server-side paging.
            var model = repository.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));
            DataSourceResult result = new DataSourceResult { Data = model.Items, Total = model.Count };
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        public ActionResult Save(int? id)
        {
            // A missing id means a new request, which needs the add privilege; an existing id
            // needs the edit privilege.
            var privilge = id == null ? WorkFlowPrivileges.PenaltyRequestAdd : WorkFlowPrivileges.PenaltyRequestEdit;

            if (!CheckAuthorization((int)privilge))
                return View(UnAuthorized);

            PenaltyRequestModel model;
            // Client-local time is used for every default date and its Hijri conversion on this
            // form.
            var today = GetClientDateTime(DateTime.UtcNow);
            // Defaults to false and becomes true only when the user may pick the skippable main
            // track for themselves.
            ViewBag.SkippableMainTrack = false;

            if (id != null)
            {
                var repository = new PenaltyRequestRepository(ConnectionString, CurrentLanguage);
                // The loaded model is returned with modifier fields filled in; the edit lock
                // itself is decided from the details below.
                model = repository.GetById(id.GetValueOrDefault());

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = today;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(today, 0);

                var details = repository.GetDetails(id.GetValueOrDefault());
                // The form is locked when any approval exists, when the request is not an ordinary
                // one (MainType is not 0, as with the cancellation requests that Cancel inserts
                // with MainType 1), or when someone other than the creator opens it. The POST Save
                // repeats the same test.
                if (details.HaveAnyApproval || details.MainType != 0 || details.CreatedBy != CurrentUser.UserCode)
                    model.CantEdit = true;
            }
            else
            {
                model = new PenaltyRequestModel();
                // MainType 0 marks an ordinary request; Cancel uses 1.
                model.MainType = 0;

                model.DepartmentApproval = 0;
                model.HRApproval = 0;

                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = today;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(today, 0);
                model.PenaltyDate = today;
                model.PenaltyDateHijri = DateUtilities.ConvertDateToHijri(today, 0);
                // Defaults the subject employee to the current user's employee record, or 0 when
                // the user has no employee code.
                model.EmployeeCode = CurrentUser.EmployeeCode ?? 0;
                // getting track
                var repository = new TrackRepository(ConnectionString, CurrentLanguage);
                // Returns null when this request type has no skippable main track.
                var skippableTrack = repository.GetSkippableMainTrack(RequestTypeInt);
                if (CurrentUser.EmployeeCode != null)
                {
                    // With the self-select privilege and a skippable track available, that track
                    // is preselected and the view is told about it. Otherwise the employee's
                    // assigned track is used.
                    if (CheckAuthorization((int)EmployeeProfilePrivileges.AllowSelectTrackForSelf) && skippableTrack != null)
                    {
                        var track = repository.GetById(skippableTrack.GetValueOrDefault());
                        model.TrackName = track.TrackName;
                        model.TrackCode = track.TrackId;
                        ViewBag.SkippableMainTrack = true;
                    }
                    else
                    {
                        // The track is resolved for the current user's employee code and this
                        // request type; the false flag is passed unchanged to the repository.
                        var employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);
                        model.TrackName = employeeTrack.TrackName;
                        // A track with no id is stored as 0.
                        model.TrackCode = employeeTrack.TrackId ?? 0;
                    }
                }
            }
            // Ajax callers get the partial form for a popup; normal navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        public ActionResult Save(PenaltyRequestModel model)
        {
            // Saving needs its own privilege, separate from the add and edit privileges checked
            // when the form opens.
            if (!CheckAuthorization((int)WorkFlowPrivileges.PenaltyRequestSave))
                return View(UnAuthorized);
            var requestType = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The request-type record is loaded once. It later decides whether email is sent and
            // whether push notifications apply.
            var requestTypeModel = requestType.GetById(RequestTypeInt);
            // SaveRequestSignatures replaces this list with the user ids that receive the push
            // notification.
            var userIdz = new List<int> { };
            // The edit lock is checked again on the server, so a posted edit is refused under the
            // same conditions that locked the form.
            if (model.PenaltyRequestCode != null)
            {
                PenaltyRequestRepository repository = new PenaltyRequestRepository(ConnectionString, CurrentLanguage);
                var oldModel = repository.GetDetails(model.PenaltyRequestCode ?? 0);
                if (oldModel.HaveAnyApproval || oldModel.MainType != 0 || oldModel.CreatedBy != CurrentUser.UserCode)
                    return Json(new { Result = false, Message = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            // Every uploaded file is stamped with this request type before validation and saving.
            if (model.RequestsFiles != null && model.RequestsFiles.Count > 0)
                model.RequestsFiles.ForEach(p => p.RequestTypeCode = RequestTypeInt);
            if (!ModelState.IsValid)
            {
                return Json(new { Result = false, Message = GetModelError() });
            }

            #region valid request date

            // Users without the privilege for older requests may only use penalty dates that the
            // request type's date rule accepts, measured against the server's current date.
            if (!CheckAuthorization((int)WorkFlowPrivileges.AllowAddMoreThanMonthRequests))
            {
                var myValue = model.PenaltyDate.Date;
                var validatedDate = DateTime.Now.Date;
                var reqType = RequestTypeInt;

                var valid = requestType.RequestDateIsValid(myValue, validatedDate, reqType);
                if (!valid)
                {
                    string dateMessage = WFCommonRes.MsgRequestDateNotValid;
                    return Json(new { Result = false, Message = dateMessage });
                }
            }

            #endregion

            #region validate request

            var repo = new PenaltyRequestRepository(ConnectionString, CurrentLanguage);
            // A result of -1 means the employee already has an overlapping request; any other
            // value lets the save go on.
            var hasAnyOverlappedRequest = repo.ValidatePenaltyRequest(model);

            if (hasAnyOverlappedRequest == -1)
            {
                return Json(new { Result = false, Message = PenaltyRequestRes.MsgEmployeeHaveOverlappedRequests });
            }

            #endregion

            var result = false;
            var message = string.Empty;
            var lstMailAddresses = new List<EmployeeModel>();
            // Must be read before SavePenaltyRequest runs, because an add writes the new code into
            // model.PenaltyRequestCode and this test would then say edit.
            var addRequestApproval = model.PenaltyRequestCode == null;

            PenaltyRequestModel oldEntity = null;
            // The pre-save snapshot is taken outside the transaction so the audit log can compare
            // old and new values.
            if (!addRequestApproval && AppSettings.AuditingDataEnabled)
            {
                oldEntity = repo.GetByIdForLogData(model.PenaltyRequestCode.GetValueOrDefault());
            }

            // The request row, attachments and signature rows commit together. Complete is called
            // only when all succeed; leaving the block any other way, including the early return
            // on an attachment failure, disposes the scope without completing it.
            using (var scope = new TransactionScope(TransactionScopeOption.Required))
            {
                result = SavePenaltyRequest(model, ref message);
                if (result)
                {
                    // This runs after the request is saved because attachments are keyed by the
                    // request code.
                    var isSave = this.SaveListAttachment(model);
                    if (!isSave)
                    {
                        return Json(new { Result = false, Message = ValidationMessageRes.FileNotSaved });
                    }
                    // For a new request, model.PenaltyRequestCode already holds the generated code
                    // here, so the signature rows point to the new record.
                    result = SaveRequestSignatures(model, addRequestApproval, ref message, ref lstMailAddresses, ref userIdz);
                    
                }
                if (result)
                {
                    scope.Complete();
                }
            }
            // Email, the success message and auditing happen only after the transaction block has
            // completed.
            if (result)
            {
                if (requestTypeModel.SendEmailNotification)
                {
                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(model, EmailTemplateCodes.SendPenaltyRequestNotification, lstMailAddresses);
                    // The email template is filled with the recipients collected while the
                    // signatures were built, then sent asynchronously with the track and request
                    // code.
                    SendMailWithEmbeddedImagesAsync(RequestTypeEnum, model.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, model.PenaltyRequestCode.GetValueOrDefault());
                }

                // On success the message from the save steps is replaced with the generic
                // success-with-email text.
                message = ValidationMessageRes.SaveSuccessWithSendingEmail;
                if (AppSettings.AuditingDataEnabled)
                {
                    // When auditing is on, the log takes the old snapshot; oldEntity is still null
                    // for an add.
                    LogDataSave(model.PenaltyRequestCode.GetValueOrDefault(), oldEntity);
                }
            }

            // Push notifications and the workflow hub refresh run only for newly added requests,
            // not for edits.
            if (result && addRequestApproval)
            {
                 if (requestTypeModel.IsMobile)
                {
                    var repositorysignature = new PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    // The first pending signature id lets the notification open the step-1
                    // approval directly.
                    var signId = repositorysignature.GetSignatureIdForNotificationFirstSign(model.PenaltyRequestCode.GetValueOrDefault());

                    FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel
                    {
                        UserIdz = userIdz,
                        RequestType = RequestTypeInt,
                        TrackCode = model.TrackCode,
                        MailingList = lstMailAddresses,
                        NotificationTemplateCode = (int)WorkFlowPrivileges.NotificationTemplateAddRequest,
                        SignatureLink = GetSignatureLink(RequestTypeInt, model.PenaltyRequestCode.GetValueOrDefault()),
                        FirebaseRequestDataModel = new FirebaseRequestDataModel
                        {
                            RequestId = model.PenaltyRequestCode.GetValueOrDefault(),
                            SignatureId = signId,
                            RequestType = RequestTypeInt,
                            StepNumber = 1
                        }
                    };
                    SendFirebaseNotification(model, firebaseNotification);
                }
                // Tells connected workflow clients that requests of this type changed.
                StartWorkFlowHub((RequestType)RequestTypeInt);
            }

            return Json(new { Result = result, Message = message });
        }

        /// <summary>
        /// Request, user code and connection strings are copied into locals before the thread
        /// starts, so the thread reads no per-request state for them. The new entity is read again
        /// on the thread, so the log shows what was stored. A null oldEntity gives insert remarks
        /// and an Add audit type; otherwise it gives update remarks and an Update audit type.
        /// </summary>
        private void LogDataSave(int penaltyRequestId, PenaltyRequestModel oldEntity)
        {
            var request = base.HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var conStr = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                var penaltyRequestRepository = new PenaltyRequestRepository(conStr, CurrentLanguage);
                var newEntity = penaltyRequestRepository.GetByIdForLogData(penaltyRequestId);

                var logInfo = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting Penalty request for Employee {0}", newEntity.EmployeeCode) : string.Format("Updating Penalty request for Employee {0}", newEntity.EmployeeCode),
                    RemarksAr = oldEntity == null ? string.Format("إضافة طلب جزاء للموظف {0}", newEntity.EmployeeCode) : string.Format("تعديل طلب جزاء للموظف {0}", newEntity.EmployeeCode),
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update
                };
                LogAsync(request, userCode, SystemMenus.PenaltyRequest, new List<LoggingModel> { logInfo }, conStr, loggingConnectionString);
            }));
            // Background threads do not keep the process alive once the response has been sent.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// An existing code means Edit; otherwise Add returns the new code, which is written back
        /// into the model for the later steps. An OperationResult of zero or less means nothing was
        /// written and gives SaveFailed. Exceptions are logged and give GeneralError, so the caller
        /// never completes the transaction.
        /// </summary>
        private bool SavePenaltyRequest(PenaltyRequestModel model, ref string errorMessage)
        {
            try
            {
                using (var repository = new PenaltyRequestRepository(ConnectionString, CurrentLanguage))
                {
                    if (model.PenaltyRequestCode != null)
                    {
                        repository.Edit(model);
                    }
                    else
                    {
                        model.PenaltyRequestCode = repository.Add(model);
                    }

                    if (repository.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }

                    return true;

                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Penalty Request Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// A null id becomes 0 before the lookup.
        /// </summary>
        private string GetUserName(int? userId)
        {
            var repo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            return repo.GetById(userId.GetValueOrDefault()).UserName;
        }

        /// <summary>
        /// Builds the approval signature rows for a request from its track and collects everyone to
        /// notify. It returns false with a message when a required step has no usable approver.
        /// Signature rows are built on add, or on every save when the config flag is set. The mail
        /// list is filled in every case. userIdz gets the step-1 approvers of an ordered track, or
        /// all approvers of an unordered one.
        /// </summary>
        private bool SaveRequestSignatures(PenaltyRequestModel model, bool isAdd, ref string errorMessage,
            ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                // Convert.ToBoolean throws on text that is not a boolean; the catch below then
                // turns that into GeneralError.
                var deleteSignatureAndAddInRequestModified = Convert.ToBoolean(ERPWeb.Helper.CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);

                #region handle track

                // The track chosen on the form decides which steps and approvers the request
                // needs.
                var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                var track = trackRepo.GetById(model.TrackCode);
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

                #region check ordered or not

                var skippableSteps = 0;
                var penaltyRequestSignatures = new List<PenaltyRequestSignatureModel> { };
                // Ordered track: only the first step's approver goes through delegation and active
                // checks and is mailed. Later steps get signature rows but are not mailed.
                if (track.IsOrdered)
                {

                    #region save first step user

                    // The lowest step number is the first step; First throws when the track has no
                    // details, which ends in the catch.
                    TrackDetailModel trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();

                    // The approver for a step is resolved from the requester's employee code, the
                    // step's user type and its fixed user id.
                    var user = employeeRepository.GetEmployeeByUserType(model.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId);

                    if (user == null || user.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    #region delegation

                    var repositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                    // Delegation is looked up for the request's creation date, the approver and
                    // this request type.
                    var delegator = repositry.GetDelegatorId(model.CreationDate, user.EmployeeCode, RequestTypeEnum, model.EmployeeCode);

                    #endregion

                    // A delegation record without a user cannot receive the request, so it is
                    // treated the same as a missing approver.
                    if (delegator != null && delegator.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    if (delegator != null && delegator.Active == false)
                    {
                        // The user name in this message comes from the delegator's user id.
                        errorMessage = string.Format(ValidationMessageRes.MsgUserDelegatorNotActive, user.UserId != 0 ? GetUserName(delegator.UserId) : "", trackDetail.UserTypeName);
                        return false;
                    }
                    if (user.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(user.UserId), trackDetail.UserTypeName);
                        return false;
                    }
                    // Mail goes to the delegate when there is one, otherwise to the approver.
                    lstMailAddresses.Add(delegator ?? user);

                    if (isAdd || deleteSignatureAndAddInRequestModified)
                    {
                        // The delegate's user id is used only when present and non-zero; otherwise
                        // the approver's.
                        var currentUserId = delegator?.UserId != null && delegator.UserId != 0 ? delegator.UserId : user.UserId;

                        // The first step's row is written with Turn 0 and later steps' rows with
                        // Turn 2; every row starts as not approved.
                        penaltyRequestSignatures.Add(new PenaltyRequestSignatureModel
                        {
                            UserCode = currentUserId.GetValueOrDefault(),
                            StepNumber = trackDetail.StepNumber,
                            Turn = 0,
                            Approved = (byte)Common.ApprovedStatus.NotApprovedYet,
                            PenaltyRequestCode = model.PenaltyRequestCode ?? 0,
                            UserTypeCode = trackDetail.UserTypeId,
                        });

                        #region save other users with total step number

                        // Steps after the first are resolved without a delegation lookup.
                        foreach (var td in track.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            var otherUser = employeeRepository.GetEmployeeByUserType(model.EmployeeCode, td.UserTypeId, td.UserId);

                            if (otherUser == null || otherUser.UserId == 0)
                            {
                                // A skippable step with no approver is dropped, and each drop
                                // moves later step numbers down by one so they stay contiguous.
                                // For example, with steps 1 to 4 and step 2 dropped, step 3 is
                                // stored as 2 and step 4 as 3.
                                if (td.Skippable)
                                {
                                    skippableSteps++;
                                    continue;
                                }

                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, td.UserTypeName);
                                return false;
                            }

                            if (otherUser != null && otherUser.Active == false)
                            {
                                if (td.Skippable)
                                {
                                    skippableSteps++;
                                    continue;
                                }

                                errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(otherUser.UserId), td.UserTypeName);
                                return false;
                            }

                            // When the track ignores duplicate users, a user who already has a row
                            // gets no second row; otherwise repeated users get one row per step.
                            if (otherUser != null && (!track.IgnoreDuplicateUser || !penaltyRequestSignatures.Any(x => x.UserCode == otherUser.UserId)))
                            {
                                penaltyRequestSignatures.Add(new PenaltyRequestSignatureModel
                                {
                                    UserCode = otherUser.UserId.GetValueOrDefault(),
                                    StepNumber = td.StepNumber - skippableSteps,
                                    Approved = (byte)Common.ApprovedStatus.NotApprovedYet,
                                    PenaltyRequestCode = model.PenaltyRequestCode ?? 0,
                                    UserTypeCode = td.UserTypeId,
                                    Turn = 2
                                });
                            }
                        }

                        #endregion
                    }

                    #endregion
                }
                else
                {
                    // Unordered track: every step goes through delegation and every resolved
                    // approver is mailed. Skipped steps also shift later step numbers here.
                    foreach (var td in track.WF_TrackDetail)
                    {
                        var user = employeeRepository.GetEmployeeByUserType(model.EmployeeCode, td.UserTypeId, td.UserId);

                        if (user == null || user.UserId == 0)
                        {
                            if (td.Skippable)
                            {
                                skippableSteps++;
                                continue;
                            }

                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, td.UserTypeName);
                            return false;
                        }

                        #region delegation

                        var repositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                        var delegator = repositry.GetDelegatorId(model.CreationDate, user.EmployeeCode, RequestTypeEnum, model.EmployeeCode);

                        // Here a delegation record without a user is skipped when the step is
                        // skippable, and otherwise fails.
                        if (delegator != null && delegator.UserId == 0)
                        {
                            if (td.Skippable)
                            {
                                skippableSteps++;
                                continue;
                            }

                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, td.UserTypeName);
                            return false;
                        }

                        #endregion
                        lstMailAddresses.Add(delegator ?? user);


                        // As in the ordered branch, rows are created only on add or when the
                        // config flag is set; every row gets Turn 0.
                        if (isAdd || deleteSignatureAndAddInRequestModified)
                        {
                            var currentUserId = delegator?.UserId != null && delegator.UserId != 0 ? delegator.UserId : user.UserId;

                            penaltyRequestSignatures.Add(new PenaltyRequestSignatureModel
                            {
                                UserCode = currentUserId.GetValueOrDefault(),
                                StepNumber = td.StepNumber - skippableSteps,
                                Approved = (byte)Common.ApprovedStatus.NotApprovedYet,
                                PenaltyRequestCode = model.PenaltyRequestCode ?? 0,
                                UserTypeCode = td.UserTypeId,
                                Turn = 0,
                            });
                        }
                    }
                }

                #endregion

                // With no rows built (for example an edit with the flag off, or every step
                // skipped), nothing is written, existing rows stay as they are and the method
                // reports success.
                if (penaltyRequestSignatures.Any())
                {
                    var repository = new PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    repository.AddRange(penaltyRequestSignatures);
                    // WhereIf applies the step filter only for ordered tracks. Ordered users 5, 8,
                    // 5 on steps 1, 2, 3 give [5]; the same users unordered give [5, 8].
                    userIdz = penaltyRequestSignatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserCode).Distinct().ToList();
                    // Success depends on the bulk insert reporting affected rows.
                    return repository.OperationResult > 0;

                }

                #endregion

                // no signatures in that track
                return true;
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Request Signatures Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// The template is chosen by template code and the requester's level, and its body is
        /// Razor-parsed with the request fields. When the template asks for it, the requester's
        /// Arabic or English name is added to the subject.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(PenaltyRequestModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            var signatrueLink = GetSignatureLink(RequestTypeInt, model.PenaltyRequestCode ?? 0);
            var employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);

            var requester = employeeRepo.GetEmpInfoForEmailTemplate(model.EmployeeCode);
            var currentEmployee = employeeRepo.GetEmployeeName(CurrentUser.EmployeeCode ?? 0);
            var templateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // A requester without a level code uses level 0.
            var emailTemplate = templateRepo.GetEmailTemplate((int)emailTemplateCodes, requester.LevelCode.GetValueOrDefault());
            var templateFields = GetTemplateFields(signatrueLink, model, lstMailAddresses, currentEmployee, requester);
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
            if (emailTemplate.SubjectAppendCode != null)
            {
                var subjectAppendText = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeArabicName:
                        subjectAppendText = requester.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeEnglishName:
                        subjectAppendText = requester.English_Name;
                        break;
                }
                // For any other append code the text stays empty, so the subject ends with a
                // single added space.
                emailTemplate.Subject = emailTemplate.Subject + " " + subjectAppendText;
            }
            return emailTemplate;
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Deletion needs its own privilege, separate from add and edit.
            if (!CheckAuthorization((int)WorkFlowPrivileges.PenaltyRequestDelete))
                return View(UnAuthorized);

            bool success;
            string message;
            try
            {
                PenaltyRequestRepository repository = new PenaltyRequestRepository(ConnectionString, CurrentLanguage);
                var oldModel = repository.GetDetails(id);
                // Unlike edit, this test does not look at MainType, so a creator can delete their
                // own cancellation request while it has no approvals.
                if (oldModel.HaveAnyApproval || oldModel.CreatedBy != CurrentUser.UserCode)
                    return Json(new { Result = false, Message = WFCommonRes.MsgCantDeleteRequestHaveAction });

                PenaltyRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The snapshot is taken before the row disappears, because afterwards there is
                    // nothing to read.
                    oldEntity = repository.GetByIdForLogData(id);
                }

                repository.Delete(id);

                if (repository.OperationResult > 0)
                {
                    // Attachment files are removed only after the row delete succeeds, using the
                    // file list read before the delete.
                    if (oldModel.RequestsFiles != null && oldModel.RequestsFiles.Count > 0)
                        DeleteAttachments(oldModel);
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (success && AppSettings.AuditingDataEnabled)
                {
                    // Audit logging runs only for a successful delete with auditing on.
                    LogDataDelete(oldEntity);
                }
            }
            catch (Exception ex)
            {
                success = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Penalty Request Error");
            }

            // The hub is refreshed only after a successful delete.
            if (success)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { Result = success, Message = message });
        }

        private void DeleteAttachments(PenaltyRequestModel model)
        {
            // The attachment folder key is the workflow module, the fixed code padded to three
            // digits and the request code padded to seven digits, so request 42 gives "0000042".
            DeleteRequestFile(CommonHelper.WorkFlowModuel, 9.ToString("000"), model.PenaltyRequestCode.GetValueOrDefault().ToString("0000000"));
        }

        /// <summary>
        /// Logs a Delete entry for the removed row. When the removed row was a cancellation
        /// (CancelRequestNumber set), it adds an Update entry that records the referenced request's
        /// Closed value going from true to false. Values are captured before the thread starts, as
        /// in LogDataSave.
        /// </summary>
        private void LogDataDelete(PenaltyRequestModel oldEntity)
        {
            var request = base.HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var conStr = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                var deleteMsg = string.Format("Removing Penalty request for Employee {0}", oldEntity.EmployeeCode);
                var deleteMsgAr = string.Format("حذف طلب جزاء للموظف {0}", oldEntity.EmployeeCode);
                var logInfoList = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = deleteMsg,
                        RemarksAr = deleteMsgAr,
                        AuditType = AuditTypes.Delete
                    }
                };

                if (oldEntity.CancelRequestNumber != null)
                {
                    logInfoList.Add(new LoggingModel
                    {
                        OldEntity = new PenaltyRequestModel
                        {
                            PenaltyRequestCode = oldEntity.CancelRequestNumber,
                            Closed = true
                        },
                        Remarks = deleteMsg,
                        RemarksAr = deleteMsgAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new PenaltyRequestModel
                        {
                            PenaltyRequestCode = oldEntity.CancelRequestNumber,
                            Closed = false
                        }
                    });
                }

                LogAsync(request, userCode, SystemMenus.PenaltyRequest, logInfoList, conStr, loggingConnectionString);
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult Cancel(int id)
        {
            // Cancelling needs its own privilege, separate from delete.
            if (!CheckAuthorization((int)WorkFlowPrivileges.PenaltyRequestCancel))
                return View(UnAuthorized);

            bool success;
            List<int> userIdz = new List<int> { };
            string message = string.Empty;
            var today = GetClientDateTime(DateTime.UtcNow);

            try
            {
                PenaltyRequestRepository repository = new PenaltyRequestRepository(ConnectionString, CurrentLanguage);

                // A cancel is a new request copied from the original: its code is cleared so it is
                // inserted, MainType 1 marks it as a cancellation, CancelRequestNumber points
                // back, and approvals and creator are reset to the current user.
                var penaltyRequest = repository.GetById(id);
                penaltyRequest.PenaltyRequestCode = null;
                penaltyRequest.MainType = 1;
                penaltyRequest.Closed = false;
                penaltyRequest.CancelRequestNumber = id;
                penaltyRequest.CreatedBy = CurrentUser.UserCode;
                penaltyRequest.CreationDate = today;
                penaltyRequest.CreationDateHijri = DateUtilities.ConvertDateToHijri(today, 0);
                penaltyRequest.DepartmentApproval = 0;
                penaltyRequest.HRApproval = 0;

                var lstMailAddresses = new List<EmployeeModel>();
                using (var scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // The repository returns the code of the inserted cancellation request;
                    // OperationResult then tells whether it worked.
                    penaltyRequest.PenaltyRequestCode = repository.CancelPenaltyRequest(penaltyRequest);

                    if (repository.OperationResult > 0)
                    {
                        // isAdd is always true here, so signature rows are always built, using the
                        // track copied from the original request.
                        success = SaveRequestSignatures(penaltyRequest, true, ref message, ref lstMailAddresses, ref userIdz);
                    }
                    else
                    {
                        success = false;
                        message = PenaltyRequestRes.CancelPenaltyFailed;
                    }

                    if (success)
                    {
                        scope.Complete();
                    }
                }

                if (success)
                {
                    // Email is sent after commit without checking the request type's email
                    // setting, unlike Save.
                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(penaltyRequest, EmailTemplateCodes.CancelPenaltyRequestNotification, lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestTypeEnum, penaltyRequest.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, penaltyRequest.PenaltyRequestCode ?? 0);
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;

                    var requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    var request = requestTypeRepo.GetById(RequestTypeInt);
                    if (request.IsMobile)
                    {
                        var repositorysignature = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
                        // The first pending signature id for the push notification comes from the
                        // master signature repository here, not the penalty signature repository
                        // used in Save.
                        var signId = repositorysignature.GetSignatureIdForNotificationFirstSign(penaltyRequest.PenaltyRequestCode ?? 0);

                        FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel
                        {
                            UserIdz = userIdz,
                            RequestType = RequestTypeInt,
                            TrackCode = penaltyRequest.TrackCode,
                            MailingList = lstMailAddresses,
                            NotificationTemplateCode = (int)WorkFlowPrivileges.NotificationTemplateCancelRequest,
                            SignatureLink = GetSignatureLink(RequestTypeInt, penaltyRequest.PenaltyRequestCode ?? 0),
                            FirebaseRequestDataModel = new FirebaseRequestDataModel
                            {
                                RequestId = penaltyRequest.PenaltyRequestCode ?? 0,
                                SignatureId = signId,
                                RequestType = RequestTypeInt,
                                StepNumber = 1
                            }
                        };
                        SendFirebaseNotification(penaltyRequest, firebaseNotification);
                    }

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Both the original id and the new cancellation id go to the audit log.
                        LogDataCancel(id, penaltyRequest.PenaltyRequestCode ?? 0);
                    }
                }
            }
            catch (Exception ex)
            {
                success = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Penalty Request Error");
            }

            return Json(new { Result = success, Message = message });
        }

        /// <summary>
        /// Writes two audit entries: an Update that records the original request's Closed value
        /// going from false to true, and an Add for the new cancellation request, which is read
        /// again on the thread.
        /// </summary>
        private void LogDataCancel(int penaltyRequestId, int penaltyRequestIdCancelled)
        {
            var request = base.HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var conStr = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                var penaltyRequestRepository = new PenaltyRequestRepository(conStr, CurrentLanguage);
                var newEntity = penaltyRequestRepository.GetByIdForLogData(penaltyRequestIdCancelled);

                var cancelMsg = string.Format("Cancelling Penalty request for Employee {0}", newEntity.EmployeeCode);
                var cancelMsgAr = string.Format("إلغاء طلب جزاء للموظف {0}", newEntity.EmployeeCode);
                var logInfoList = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = new PenaltyRequestModel
                        {
                            PenaltyRequestCode = penaltyRequestId,
                            Closed = false
                        },
                        Remarks = cancelMsg,
                        RemarksAr = cancelMsgAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new PenaltyRequestModel
                        {
                            PenaltyRequestCode = penaltyRequestId,
                            Closed = true
                        }
                    },
                    new LoggingModel
                    {
                        Remarks = cancelMsg,
                        RemarksAr = cancelMsgAr,
                        AuditType = AuditTypes.Add,
                        NewEntity = newEntity
                    }
                };

                LogAsync(request, userCode, SystemMenus.PenaltyRequest, logInfoList, conStr, loggingConnectionString);
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        public ActionResult PenaltyRequestSignatures(int id)
        {
            PenaltyRequestSignatureRepository repository = new PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Returns the signature rows for one request, as a partial for ajax callers or a full
            // page otherwise.
            var model = repository.GetPenaltyRequestSignatures(id);

            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        public ActionResult Details(int id)
        {
            PenaltyRequestRepository repository = new PenaltyRequestRepository(ConnectionString, CurrentLanguage);
            // Shows the same details record that the edit and delete locks are based on.
            var model = repository.GetDetails(id);

            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        public ActionResult PenaltyRequestReportDetails(long id)
        {
            // The report view gets the request id only through ViewBag and uses the shared
            // "Report" view name.
            ViewBag.PenaltyRequestId = id;
            if (Request.IsAjaxRequest())
                return PartialView("Report");
            else
                return View("Report");
        }

        #region Firebase Notification

        /// <summary>
        /// Connection string, language and employee code are copied into the notification model
        /// before the thread starts, so the template is built and sent on a background thread
        /// without controller state. The overload called inside does the actual send.
        /// </summary>
        private void SendFirebaseNotification(PenaltyRequestModel penaltyRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            var thread = new Thread(new ParameterizedThreadStart(t =>
            {
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(penaltyRequest, firebaseNotification);
                SendFirebaseNotification(firebaseNotification);

            }));
            thread.IsBackground = true;
            thread.Start();
        }

        private MobileNotificationTemplateModel GetNotificationFieldForRequest(PenaltyRequestModel penaltyRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            var employeeRepo = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var requester = employeeRepo.GetEmpInfoForEmailTemplate(penaltyRequest.EmployeeCode);
            var templateRepo = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            // The template is chosen by notification code and request type; both the English and
            // the Arabic bodies are parsed with the same fields.
            var templateReq = templateRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var currentEmployee = employeeRepo.GetEmployeeName(firebaseNotification.CurrentEmployeeCode ?? 0);
            var templateFields = GetTemplateFields(firebaseNotification.SignatureLink, penaltyRequest, firebaseNotification.MailingList, currentEmployee, requester);

            //Parse the body of template data
            templateReq.Body = templateReq.Body.RazorParse(templateFields);
            templateReq.Arabic_Body = templateReq.Arabic_Body.RazorParse(templateFields);

            return templateReq;
        }

        #endregion
        /// <summary>
        /// Builds the field set shared by the email and push templates. When there are several
        /// receivers, the receiver name is a placeholder for everyone in Arabic and "All" in
        /// English; one receiver gives that person's names; none gives empty strings. A null
        /// currentEmployee gives an empty signatory, while a null employee would throw.
        /// </summary>
        private PenaltyRequestFields GetTemplateFields(string signatureLink, PenaltyRequestModel penaltyRequest, List<EmployeeModel> lstReceiverUser,
            EmployeeModel currentEmployee, EmployeeModel employee)
        {
            string receiverUserArName;
            string receiverUserEnName;

            if (lstReceiverUser.Count > 1)
            {
                receiverUserArName = "جميعاً";
                receiverUserEnName = "All";
            }
            else if (lstReceiverUser.Count == 1)
            {
                receiverUserArName = lstReceiverUser[0].Arabic_Name;
                receiverUserEnName = lstReceiverUser[0].English_Name;
            }
            else
            {
                receiverUserArName = string.Empty;
                receiverUserEnName = string.Empty;
            }

            return new PenaltyRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                PenaltyDate = penaltyRequest.PenaltyDate.ToString("yyyy-MM-dd"),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = receiverUserArName,
                ReceiverUserNameEn = receiverUserEnName,
                SignatureLink = signatureLink,
            };
        }

        /// <summary>
        /// The output cache serves the same penalty list for up to 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetPenalitiesRequest()
        {
            var repository = new PenaltiesListRepository(ConnectionString, CurrentLanguage);
            List<PenaltiesListModel> model = repository.GetPenalitiesRequest();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Any exception while saving attachments becomes false, and Save then answers with the
        /// file-not-saved message.
        /// </summary>
        private bool SaveListAttachment(PenaltyRequestModel model)
        {
            try
            {
                SaveRequestsAttachments(model.RequestsFiles, model.PenaltyRequestCode.GetValueOrDefault(), RequestTypeEnum);
            }
            catch (Exception)
            {
                 return false;
            }
            return true;
        }
    }
}
