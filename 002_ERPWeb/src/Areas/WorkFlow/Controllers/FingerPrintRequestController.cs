/*
 * Handles fingerprint requests in the workflow area: it lists, shows, validates, saves, deletes
 * and cancels them, and each action first checks a workflow privilege. Saving and cancelling both
 * write the request and then build its approval signatures from the request's track. Both writes
 * share one TransactionScope, which commits only when both succeed. After a commit, several side
 * effects run outside the transaction: attachment storage, emails built from Razor-parsed
 * templates, mobile push notifications, a workflow hub refresh and audit logging on background
 * threads. Save repeats none of the date, conflict and count checks in ValidateFingerPrintRequest,
 * so those rules hold only when that action runs before the post. Closing-period dates come from
 * the repository's closing year and month plus the day held in the WFStartPeriodTransaction config
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.ExtensionMethods;
using SSTArchitectureBase.Classes;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FingerPrintRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The request type as an enum and as an int. The int form keys the signature links, the
        /// notification payloads and the zero-padded attachment folder names.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.FingerPrintRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;


        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.ShowFingerPrintRequest))
            {
                return View(UnAuthorized);
            }

            return View();
        }
        public ActionResult FingerPrintRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Replaces whatever user id the client sent, so the grid always searches with the
            // signed-in user's code.
            searchModel.SrchUserId = CurrentUser.UserCode;
            var repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);

            // Kendo's paging and sorting request is converted into the repository's paging
            // request. The result's Items and Count become the grid's Data and Total.
            var result = repo.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));

            var dsResult = new DataSourceResult()
            {
                Data = result.Items,
                Total = result.Count
            };

            return Json(dsResult, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Details(long id)
        {
            var repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);
            FingerPrintRequestModel fingerprintrequestmodel = repo.GetDetailsById(id);
            // The request is loaded before the check because IsOthersRequest needs its owner and
            // employee. A null result is not treated as someone else's, so only the privilege
            // decides, and the view then receives null.
            if (!CheckAuthorization((int)WorkFlowPrivileges.ShowFingerPrintRequest) || IsOthersRequest(fingerprintrequestmodel))
            {
                return View(UnAuthorized);
            }
            // Ajax calls get a partial view without layout. Direct navigation gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(fingerprintrequestmodel);
            return View(fingerprintrequestmodel);
        }
        public ActionResult FingerPrintRequestSignatures(long id)
        {
            // Ownership is checked on the request itself. Only after that is its signature list
            // loaded from the signature repository.
            if (!CheckAuthorization((int)WorkFlowPrivileges.ShowFingerPrintRequest) || IsOthersRequest(new FingerPrintRequestRepository(ConnectionString, CurrentLanguage).GetById(id)))
            {
                return View(UnAuthorized);
            }
            var repo = new FingerPrintRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var data = repo.GetAllByFingerPrintRequest(id);
            if (Request.IsAjaxRequest())
                return PartialView(data);
            return View(data);
        }

        /// <summary>A request neither added by the user nor made for his own employee or one of his employees.</summary>
        private bool IsOthersRequest(FingerPrintRequestModel request) => request != null && request.RecordAddBy != CurrentUser.UserCode
            && request.EmployeeId != CurrentUser.EmployeeCode && !CurrentUser.UserEmployeesFullOption.Contains(request.EmployeeId);

        public ActionResult Save(long? id)
        {
            // Opening an existing id needs the edit privilege. Opening an empty form needs the add
            // privilege.
            var privilegeNumber = id.HasValue ? (int)WorkFlowPrivileges.EditFingerPrintRequest : (int)WorkFlowPrivileges.AddFingerPrintRequest;
            if (!CheckAuthorization(privilegeNumber))
            {
                return View(UnAuthorized);
            }

            // Derives the first open date after the closing period, with the config value used as
            // a day of the month. For closing month 5 and day 1: month 5 day 1 plus a month gives
            // month 6 day 1. For day 20: month 6 day 20, then back one month, gives month 5 day
            // 20. A day beyond the month's length makes the DateTime constructor throw.
            var WFStartPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);

            var ClosingYear = repo.GetClosingYear();
            var ClosingMonth = repo.GetClosingMonth(ClosingYear);
            var monthStartDate = new DateTime(ClosingYear, ClosingMonth, WFStartPeriodTransaction).AddMonths(1);
            if (WFStartPeriodTransaction > 1)
            {
                monthStartDate = monthStartDate.AddMonths(-1);
            }
            ViewBag.MonthStartDate = monthStartDate;
            var currentDate = GetClientDateTime(DateTime.UtcNow);

            // When the open period has not started yet on the client's local date, the form is
            // refused with a JSON error instead of a view.
            if (monthStartDate > currentDate)
            {
                return Json(new { status = false, error = FingerPrintRequestRes.MsgFingerPrintRequestNotAvailable }, JsonRequestBehavior.AllowGet);
            }
            repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);
            FingerPrintRequestModel model;
            // An existing request is locked for editing unless three things hold: it has no
            // approval, its MainType is 0, and the current user added it. If any one fails,
            // CantEdit is set for the view.
            if (id.HasValue)
            {
                model = repo.GetById(id.Value);
                var dataModel = repo.GetDetailsById(id.Value);
                if (!(!dataModel.HaveAnyApproval && dataModel.MainType == 0) ||
                    dataModel.RecordAddBy != CurrentUser.UserCode)
                {
                    model.CantEdit = true;
                }
            }
            else
            {
                // Defaults for a new request. The dates come from the client's local time, with
                // Hijri copies of the same date, and MainType is 0. The current user is both the
                // adder and the requested employee, and the employee is 0 when the user has no
                // employee code. RequestTime is parsed from the server clock's hour and minute.
                string currentDateTime = DateTime.Now.ToString("HH:mm");
                model = new FingerPrintRequestModel()
                {
                    RequestDate = currentDate.Date,
                    MainType = 0,
                    RequestDateHijri = currentDate.ConvertDateToHijri(),
                    DepartmentApproval = 0,
                    RecordAddBy = CurrentUser.UserCode,
                    RecordAddDate = currentDate,
                    AddDateHijri = currentDate.ConvertDateToHijri(),
                    EmployeeId = CurrentUser.EmployeeCode.GetValueOrDefault(),
                    RequestTime = TimeSpan.Parse(currentDateTime)
                };
                // The employee's track for this request type is looked up only when the user has
                // an employee code. Otherwise TrackName and TrackCode keep their defaults.
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    var EmployeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    EmployeeTrackModel EmployeeTrack = EmployeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);
                    model.TrackName = EmployeeTrack.TrackName;
                    model.TrackCode = EmployeeTrack.TrackId.GetValueOrDefault();
                }
            }
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult CheckFingerPrint()
        {
            // Here the period start is the closing month's configured day with no month added, and
            // both the start and the end go to ViewBag. Example: closing month 5, day 20 gives a
            // start of month 5 day 20 and an end of month 6 day 19. Status is false only when that
            // start lies after the client's current date.
            var WFStartPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);

            var ClosingYear = repo.GetClosingYear();
            var ClosingMonth = repo.GetClosingMonth(ClosingYear);
            var monthStartDate = new DateTime(ClosingYear, ClosingMonth, WFStartPeriodTransaction);
            ViewBag.MonthStartDate = monthStartDate;
            ViewBag.MonthEndDate = new DateTime(ClosingYear, ClosingMonth, WFStartPeriodTransaction).AddMonths(1).AddDays(-1);
            var currentDate = GetClientDateTime(DateTime.UtcNow);

            if (monthStartDate > currentDate)
            {
                return Json(new { status = false, error = FingerPrintRequestRes.MsgFingerPrintRequestNotAvailable });
            }

            return Json(new { status = true, error = string.Empty });
        }

        [HttpPost]
        public ActionResult ValidateFingerPrintRequest(FingerPrintRequestModel fingerPrintRequest)
        {
            // Users holding this back-date privilege skip the RequestDateIsValid check below.
            var privelegeNumber = (int)WorkFlowPrivileges.LeaveRequestToBackDate;
            if (!CheckAuthorization((int)WorkFlowPrivileges.SaveFingerPrintRequest))
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
            {
                return Json(new { status = false, error = GetModelError() });
            }

            BLL.WorkFlow.CombinedVacationsRequestRepository combinedVacationsRequestRepository;
            bool employeeIdHaveConflictInDate;

            // An update is held to the same editability rule as the Save form: no approval,
            // MainType 0, and added by the current user. If the rule fails, nothing else is
            // checked.
            if (fingerPrintRequest.FingerPrintRequestId.HasValue)
            {
                FingerPrintRequestRepository repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);
                var dataModel = repo.GetDetailsById(fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault());
                if (!(!dataModel.HaveAnyApproval && dataModel.MainType == 0) ||
                    dataModel.RecordAddBy != CurrentUser.UserCode)
                {
                    return Json(new { status = false, error = WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }

            // Without the back-date privilege, the request date is checked against the server's
            // date for this request type through RequestTypeRepository.
            if (!CheckAuthorization(privelegeNumber))
            {
                var checkRequestDate = fingerPrintRequest.RequestDate.Date;
                var currentDate = DateTime.Now.Date;
                var requestTypeCode = (int)RequestType.FingerPrintRequest;
                var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                var requestDateIsValid = requestTypeRepository.RequestDateIsValid(checkRequestDate, currentDate, requestTypeCode);
                if (!requestDateIsValid)
                {
                    string errorMessageRequestDateNotValid = WFCommonRes.MsgRequestDateNotValid;
                    return Json(new { status = false, error = errorMessageRequestDateNotValid });
                }
            }
            combinedVacationsRequestRepository = new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            // From and to are both the request date, so this checks a single day for an
            // overlapping vacation request.
            employeeIdHaveConflictInDate = combinedVacationsRequestRepository.CheckEmpHaveVacationRequestInDate(fingerPrintRequest.RequestDate, fingerPrintRequest.RequestDate, fingerPrintRequest.EmployeeId);
            if (employeeIdHaveConflictInDate) return Json(new { status = false, error = PermissionRequestRes.MsgHaveConflictWithVacation });

            using (FingerPrintRequestRepository repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage))
            {
                // The employee's existing requests are loaded once and reused for the duplicate,
                // per-day and per-period checks that follow.
                var fingerPrintRequestsList = repo.GetEmployeeFingerPrintRequests(fingerPrintRequest.EmployeeId);
                employeeIdHaveConflictInDate = repo.CheckDuplicateFingerPrintRequest(fingerPrintRequest, fingerPrintRequestsList);
                if (employeeIdHaveConflictInDate)
                {
                    return Json(new { status = false, error = FingerPrintRequestRes.MsgEmployeeHaveOverlappedRequests });
                }
                var WFStartPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

                var financialRepo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);

                var ClosingYear = financialRepo.GetClosingYear();
                var ClosingMonth = financialRepo.GetClosingMonth(ClosingYear);
                // Uses the same period-start derivation as the Save form. A request dated before
                // that start falls inside the closed period and is rejected.
                var monthStartDate = new DateTime(ClosingYear, ClosingMonth, WFStartPeriodTransaction).AddMonths(1);
                if (WFStartPeriodTransaction > 1)
                {
                    monthStartDate = monthStartDate.AddMonths(-1);
                }
                if (monthStartDate > fingerPrintRequest.RequestDate)
                {
                    return Json(new { status = false, error = FingerPrintRequestRes.CanNotAddFingerPrintInClosingMonth });
                }
                var fingerPrintTypeRepository = new FingerPrintTypeRepository(ConnectionString, CurrentLanguage);

                var fingerPrintType = fingerPrintTypeRepository.GetById(fingerPrintRequest.FingerPrintTypeCode.GetValueOrDefault());
                var requestMaxNumberPeMonth = fingerPrintType.RequestMaxNumberInMonth;
                var requestMaxNumberPeDay = fingerPrintType.RequestMaxNumberPeDay;
                // The per-day limit applies only when the type sets a positive value. The
                // comparison is >=, so with a maximum of 2 and two requests already counted for
                // that day, the new request is rejected.
                if (requestMaxNumberPeDay.HasValue && requestMaxNumberPeDay.GetValueOrDefault() > 0)
                {
                    var checkmaximumLimitFingerPrintRequestPerNightCount = repo.CheckmaximumLimitFingerPrintRequestPerDay(fingerPrintRequest, fingerPrintRequestsList);
                    if (checkmaximumLimitFingerPrintRequestPerNightCount >= requestMaxNumberPeDay)
                    {
                        return Json(new
                        {
                            status = false,
                            error = string.Format(FingerPrintRequestRes.MsgFingerPrintRequestMaxNumberPeDay, requestMaxNumberPeDay)
                        });
                    }
                }
                DateTime toDate;
                // The period bounds come from the request date and the config day through
                // GetFromToDateByPeriod. The requests counted inside that window are compared with
                // the type's monthly maximum. On success the action returns status true with error
                // 0.
                var fromDate = CommonFunctions.GetFromToDateByPeriod(fingerPrintRequest.RequestDate, WFStartPeriodTransaction, out toDate);
                var checkmaximumLimitFingerPrintRequestMonthCount = repo.CheckMaxNumberFingerPrintRequest(fingerPrintRequest, fingerPrintRequestsList, fromDate, toDate);

                return checkmaximumLimitFingerPrintRequestMonthCount >= requestMaxNumberPeMonth ? Json(new { status = false, error = FingerPrintRequestRes.MsgFingerPrintRequestMaxNumber }) : Json(new { status = true, error = 0 });
            }
        }

        [HttpPost]
        public ActionResult Save(FingerPrintRequestModel fingerPrintRequest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.SaveFingerPrintRequest))
            {
                return View(UnAuthorized);
            }
            //Add or Update
            var isAdd = !fingerPrintRequest.FingerPrintRequestId.HasValue;

            //Get data before save to log it if update on existing object
            FingerPrintRequestModel existingObject = null;

            if (!isAdd)
            {
                // The previous state is read before saving, and only when auditing is enabled, so
                // the log can show both before and after.
                if (AppSettings.AuditingDataEnabled)
                {
                    FingerPrintRequestRepository repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);
                    existingObject = repo.GetByIdForlog(fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault());
                }
            }

            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var WorkFlowRequestType = requestTypeRepository.GetById((int)RequestType.FingerPrintRequest);

            var errorMessage = string.Empty;
            var userIdz = new List<int>();
            var lstMailAddresses = new List<EmployeeModel>();
            bool status;

            // The request and its signatures share the ambient transaction. If either step fails,
            // Complete is skipped, and disposing the scope rolls both back.
            using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
            {
                // Every save through this action sets the status back to Normal.
                fingerPrintRequest.RequesStatus = (byte)RequestsStatuses.Normal;
                status = SaveFingerPrintRequest(fingerPrintRequest, ref errorMessage);
                if (status)
                {
                    // This call must come after SaveFingerPrintRequest. On an add, that method
                    // writes the new id into the model, and each signature row is stamped with
                    // that id.
                    status = SaveRequestSignatures(fingerPrintRequest, isAdd, ref errorMessage, ref lstMailAddresses, ref userIdz);
                }

                if (status)
                {
                    transactionScope.Complete();
                }
            }

            if (status)
            {
                // These run only after the commit. The attachment is stored only when a FileName
                // was posted, and the email is sent only when the request type has email
                // notification switched on.
                if (fingerPrintRequest.FileName != null)
                {
                    SaveAttachment(fingerPrintRequest);
                }
                if (WorkFlowRequestType.SendEmailNotification)
                {
                    EmailTemplateModel emailTemplateModel = GetEmailTemplateForRequest(fingerPrintRequest, EmailTemplateCodes.FingerPrintRequestNotification, lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestType.FingerPrintRequest, fingerPrintRequest.TrackCode, lstMailAddresses, body: emailTemplateModel.Body, subject: emailTemplateModel.Subject, 
                        moduleId: fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault()
                    );
                }
                
                // On success the message becomes the save-with-email text, even when no email was
                // sent.
                errorMessage = ValidationMessageRes.SaveSuccessWithSendingEmail;

                if (AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault(), existingObject);
                    
                }
            }

            // The push notification and the hub refresh run only for new requests, and the push
            // only when the request type is marked IsMobile. The payload carries the signature id
            // of the first sign and StepNumber 1.
            if (status & isAdd)
            {                
                if (WorkFlowRequestType.IsMobile)
                {
                    long signatureId = 0;
                    long uniqueRequestId = fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault();

                    FingerPrintRequestSignatureRepository sigRepo = new FingerPrintRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    signatureId = sigRepo.GetSignatureIdForNotificationFirstSign(uniqueRequestId);

                    FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel
                    {
                        UserIdz = userIdz,
                        RequestType = (int)RequestType.FingerPrintRequest,
                        TrackCode = fingerPrintRequest.TrackCode,
                        MailingList = lstMailAddresses,
                        NotificationTemplateCode = (int)MobileNotificationTemplateCodes.FingerPrintRequestNotification,
                        SignatureLink = GetSignatureLink(RequestTypeInt, fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault()),
                        FirebaseRequestDataModel = new FirebaseRequestDataModel() { RequestId = uniqueRequestId, SignatureId = signatureId, RequestType = RequestTypeInt, StepNumber = 1 }

                    };

                    SendFirebaseNotification(fingerPrintRequest, firebaseNotification);
                }
                StartWorkFlowHub(RequestTypeEnum);
            }

            return Json(new { status, error = errorMessage });
        }


        private void SendFirebaseNotification(FingerPrintRequestModel fingerPrintRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            // Copies the connection, language and employee code into the model before the thread
            // starts. The template lookup on that thread reads these copies.
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            // Runs on a background thread, so the HTTP response does not wait for the template
            // lookup and send. IsBackground means the thread does not keep the process alive.
            Thread oThread = new Thread(delegate ()
            {
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(
                        fingerPrintRequest,
                    firebaseNotification
                    );
                SendFirebaseNotification(firebaseNotification);

            });
            oThread.IsBackground = true;
            oThread.Start();
        }
        private void LogDataSave(long fingerPrintRequestId, FingerPrintRequestModel oldEntity)
        {
            // The request, user code and connection strings are captured in locals before the
            // thread starts, and the closure uses those locals. CurrentLanguage is still read
            // inside the thread.
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connString = ConnectionString;
            var logConnString = LoggingConnectionString;

            Thread oThread = new Thread(delegate ()
            {
                FingerPrintRequestRepository repo = new FingerPrintRequestRepository(connString, CurrentLanguage);
                // The saved state is read back on the thread. A null oldEntity marks the entry as
                // an insert, otherwise it is an update, and the remarks are written in both
                // English and Arabic.
                var newEntity = repo.GetByIdForlog(fingerPrintRequestId);

                LoggingModel loggingModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting Fingerprint request for Employee {0}", newEntity.EmployeeId) : string.Format("Updating Fingerprint request for Employee {0}", newEntity.EmployeeId),
                    RemarksAr = oldEntity == null ? string.Format("إضافة طلب بصمة للموظف {0}", newEntity.EmployeeId) : string.Format("تعديل طلب بصمة للموظف {0}", newEntity.EmployeeId),
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, currentUserCode, SystemMenus.FingerPrintRequest, new List<LoggingModel> { loggingModel }, connString, logConnString);
            });
            oThread.IsBackground = true;
            oThread.Start();
        }

        private void LogDataSaveGeneration(long fingerPrintRequestId)
        {
            var request = HttpContext.Request;
            var connString = ConnectionString;
            var logConnString = LoggingConnectionString;

            Thread oThread = new Thread(delegate ()
            {
                FingerPrintRequestRepository repo = new FingerPrintRequestRepository(connString, CurrentLanguage);
                SecurityUserRepository SecurityUserRepository = new SecurityUserRepository(connString, CurrentLanguage);

                // The insert is attributed to the user linked to the request's employee, not to
                // the current user, and to 0 when no such user exists. The request's RecordAddDate
                // is passed to LogAsync as well.
                var newEntity = repo.GetById(fingerPrintRequestId);
                var currentUserCode = SecurityUserRepository.GetUserCodeByEmployeeCode(newEntity.EmployeeId);
                LoggingModel loggingModel = new LoggingModel
                {
                    NewEntity = newEntity,
                    Remarks = string.Format("Inserting Fingerprint request for Employee {0}", newEntity.EmployeeId),
                    RemarksAr = string.Format("إضافة طلب بصمة للموظف {0}", newEntity.EmployeeId),
                    AuditType = AuditTypes.Insert
                };

                LogAsync(request, currentUserCode.GetValueOrDefault(), SystemMenus.FingerPrintRequest, new List<LoggingModel> { loggingModel }, connString, logConnString, newEntity.RecordAddDate);
            });
            oThread.IsBackground = true;
            oThread.Start();
        }

        private bool SaveFingerPrintRequest(FingerPrintRequestModel FingerPrintRequest, ref string errorMessage)
        {
            try
            {
                using (FingerPrintRequestRepository repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage))
                {
                    // The presence of an id chooses between Edit and Add. Add writes the new id
                    // back into the model, and later steps read it from there.
                    if (FingerPrintRequest.FingerPrintRequestId.HasValue)
                    {
                        repo.Edit(FingerPrintRequest);
                    }
                    else
                    {
                        FingerPrintRequest.FingerPrintRequestId = repo.Add(FingerPrintRequest);
                    }
                    // An OperationResult of zero or below counts as nothing saved and gives
                    // SaveFailed. Exceptions are logged and turned into GeneralError, never
                    // rethrown, so the caller sees only false.
                    if (repo.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }
                    else return true;
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Permission Request Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        private bool SaveRequestSignatures(FingerPrintRequestModel FingerPrintRequest, bool isAdd, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                // When this config flag is true, signatures are also rebuilt when a request is
                // edited. When it is false, an edit only collects the mail recipients.
                var deleteSigAndAddInRequestModified = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);
                var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                var track = trackRepository.GetById(FingerPrintRequest.TrackCode);
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var employeeDelegationRepositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                var lstFingerPrintRequestSignature = new List<FingerPrintRequestSignatureModel>();

                var skippedEmployee = 0;
                // In an ordered track, the lowest step gets Turn 0 and is the only one mailed and
                // resolved through delegation. Later steps are stored with Turn 2. First() throws
                // on a track with no steps, and the catch below turns that into GeneralError.
                if (track.IsOrdered)
                {
                    var trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();
                    var row = employeeRepository.GetEmployeeByUserType(FingerPrintRequest.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId);
                    if (row == null || row.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    // A delegation row with UserId 0 blocks the save unless the step is skippable.
                    // A row with a positive UserId replaces the approver for both the signature
                    // and the mail.
                    var delegatorRow = employeeDelegationRepositry.GetDelegatorId(FingerPrintRequest.RecordAddDate, row.EmployeeCode , RequestType.FingerPrintRequest, FingerPrintRequest.EmployeeId);
                    if(delegatorRow!=null && delegatorRow.UserId == 0 && !trackDetail.Skippable)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    if (delegatorRow!=null && delegatorRow.UserId > 0)
                    {
                        row = delegatorRow;

                    }                        
                    lstMailAddresses.Add(row);
                    if (isAdd || deleteSigAndAddInRequestModified)
                    {
                        lstFingerPrintRequestSignature.Add(new FingerPrintRequestSignatureModel()
                        {
                            UserId = row.UserId.GetValueOrDefault(),
                            StepNumber = trackDetail.StepNumber,
                            Turn = 0,
                            Approved = (byte)RequestsStatuses.Normal,
                            FingerPrintRequestId = FingerPrintRequest.FingerPrintRequestId.GetValueOrDefault(),
                            UserTypeCode = trackDetail.UserTypeId
                        });
                        // Later steps are resolved without a delegation lookup. Each unresolved
                        // skippable step adds to skippedEmployee, and every step stored after it
                        // has its number lowered by that count. Example: with steps 1, 2 and 3,
                        // where step 2 is skippable and unresolved, step 3 is stored as 2.
                        foreach (var otherTrackDetail in track.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            var otherUser = employeeRepository.GetEmployeeByUserType(FingerPrintRequest.EmployeeId, otherTrackDetail.UserTypeId, otherTrackDetail.UserId);
                            if (otherUser == null || otherUser.UserId == 0)
                            {
                                if (otherTrackDetail.Skippable)
                                {
                                    ++skippedEmployee;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, otherTrackDetail.UserTypeName);
                                return false;
                            }

                            // When IgnoreDuplicateUser is set, a user who already holds a
                            // signature gets none for this step. This does not raise
                            // skippedEmployee, so later step numbers keep the gap.
                            if (otherUser != null && (!track.IgnoreDuplicateUser || !lstFingerPrintRequestSignature.Any(x => x.UserId == otherUser.UserId)))
                            {
                                lstFingerPrintRequestSignature.Add(new FingerPrintRequestSignatureModel
                                {
                                    UserId = otherUser.UserId.GetValueOrDefault(),
                                    StepNumber = otherTrackDetail.StepNumber - skippedEmployee,
                                    Approved = (byte)RequestsStatuses.Normal,
                                    Turn=2,
                                    FingerPrintRequestId = FingerPrintRequest.FingerPrintRequestId.GetValueOrDefault(),
                                    UserTypeCode = otherTrackDetail.UserTypeId
                                });
                            }
                        }
                    }
                }
                else
                {
                    // In an unordered track, every step is resolved through delegation and every
                    // approver is mailed. All signatures get Turn 0, and step numbers are
                    // compacted the same way as in the ordered case.
                    foreach (var trackDetail in track.WF_TrackDetail)
                    {
                        var row = employeeRepository.GetEmployeeByUserType(FingerPrintRequest.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId);
                        if (row == null || row.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                ++skippedEmployee;
                                continue;
                            }

                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                            return false;
                        }
                        if (row != null)
                        {
                            var delegatorRow = employeeDelegationRepositry.GetDelegatorId(FingerPrintRequest.RecordAddDate , row.EmployeeCode, RequestType.FingerPrintRequest, FingerPrintRequest.EmployeeId);
                            if (delegatorRow!=null && delegatorRow.UserId == 0)
                            {
                                if(trackDetail.Skippable)
                                {
                                    ++skippedEmployee;
                                    continue;
                                }
                                else
                                {
                                    errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                                    return false;
                                }
                                
                            }
                            if (delegatorRow!=null && delegatorRow.UserId > 0)
                            {
                                row = delegatorRow;
                            }
                                
                            lstMailAddresses.Add(row);
                            if (isAdd || deleteSigAndAddInRequestModified)
                            {
                                lstFingerPrintRequestSignature.Add(new FingerPrintRequestSignatureModel()
                                {
                                    UserId = row.UserId.GetValueOrDefault(),
                                    StepNumber = trackDetail.StepNumber - skippedEmployee,
                                    Approved = (byte)RequestsStatuses.Normal,
                                    Turn = 0,
                                    FingerPrintRequestId = FingerPrintRequest.FingerPrintRequestId.GetValueOrDefault(),
                                    UserTypeCode = trackDetail.UserTypeId
                                });
                            }
                        }
                    }
                }
                // An empty list returns true without writing. This happens on an edit when the
                // rebuild flag is off, and userIdz then stays as it was passed in.
                if (lstFingerPrintRequestSignature.Any())
                {
                    var repo = new FingerPrintRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    repo.AddRange(lstFingerPrintRequestSignature);
                    FingerPrintRequest.FingerPrintRequestSignatures = lstFingerPrintRequestSignature;

                    // Push recipients: ordered tracks send only to the step-1 users, unordered
                    // tracks to all signers. Distinct removes repeated users.
                    userIdz = lstFingerPrintRequestSignature.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();

                    return repo.OperationResult > 0;
                }
                return true;

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Request Signatures Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        private EmailTemplateModel GetEmailTemplateForRequest(FingerPrintRequestModel fingerPrintRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            // The template is chosen by its code and by the requested employee's level. The body
            // is Razor-parsed with the same fields that the mobile notification uses.
            string signatureLink = GetSignatureLink(RequestTypeInt, fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault());

            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = employeeRepository.GetEmpInfoForEmailTemplate(fingerPrintRequest.EmployeeId);

            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplateModel = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());

            var currentEmployee = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());
            var fields = GetTemplateFields(signatureLink, fingerPrintRequest, lstMailAddresses, currentEmployee, employee);

            emailTemplateModel.Body = emailTemplateModel.Body.RazorParse(fields);
            // SubjectAppendCode appends the employee's Arabic or English name after a space. Any
            // other code value appends only the space.
            if (emailTemplateModel.SubjectAppendCode.HasValue)
            {
                string subjectAppendLabel = string.Empty;
                switch ((SubjectAppendItems)emailTemplateModel.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        subjectAppendLabel = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        subjectAppendLabel = employee.English_Name;
                        break;
                }
                emailTemplateModel.Subject += " " + subjectAppendLabel;
            }
            return emailTemplateModel;
        }

        private MobileNotificationTemplateModel GetNotificationFieldForRequest(FingerPrintRequestModel fingerPrintRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            // Runs on the notification thread, so the connection and language come from the
            // notification model. Both the English and the Arabic body are Razor-parsed.
            EmployeeRepository employeeRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var employee = employeeRepository.GetEmpInfoForEmailTemplate(fingerPrintRequest.EmployeeId);

            MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            MobileNotificationTemplateModel mobileNotificationTmplateModel = mobileNotificationTemplateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            var currentEmployee = employeeRepository.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());
            var field = GetTemplateFields(firebaseNotification.SignatureLink, fingerPrintRequest, firebaseNotification.MailingList, currentEmployee, employee);

            mobileNotificationTmplateModel.Body = mobileNotificationTmplateModel.Body.RazorParse(field);
            mobileNotificationTmplateModel.Arabic_Body = mobileNotificationTmplateModel.Arabic_Body.RazorParse(field);

            return mobileNotificationTmplateModel;
        }


        private FingerPrintRequestFields GetTemplateFields(string signatureLink, FingerPrintRequestModel fingerPrintRequest, List<EmployeeModel> lstReceiverUser, EmployeeModel currentEmployee, EmployeeModel employee)
        {
            string receiverUserArabicName, receiverUserEnglishName;
            // Receiver name: several recipients give a fixed "All" pair, one recipient gives that
            // person's names, and no recipient gives empty strings.
            if (lstReceiverUser.Count > 1)
            {
                receiverUserArabicName = "جميعاً";
                receiverUserEnglishName = "All";
            }
            else if (lstReceiverUser.Count == 1)
            {
                receiverUserArabicName = lstReceiverUser[0].Arabic_Name;
                receiverUserEnglishName = lstReceiverUser[0].English_Name;
            }
            else
            {
                receiverUserArabicName = string.Empty;
                receiverUserEnglishName = string.Empty;
            }
            FingerPrintRequestFields fields = new FingerPrintRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = fingerPrintRequest.RequestDate.ToString("yyyy-MM-dd"),
                RequestTime = fingerPrintRequest.RequestTimeFormatted,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = receiverUserArabicName,
                ReceiverUserNameEn = receiverUserEnglishName,
                SignatureLink = signatureLink,
            };
            return fields;
        }


        [HttpPost]
        public ActionResult Delete(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.DeleteFingerPrintRequest))
            {
                return View(UnAuthorized);
            }
            bool status;
            var errorMessage = string.Empty;
            try
            {
                FingerPrintRequestRepository repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);
                FingerPrintRequestModel dataModel =repo.GetDetailsById(id);
                // A delete is allowed only when the request has no approval and the current user
                // added it. Otherwise a JSON error returns and nothing is deleted. A missing
                // request throws on dataModel and is caught as GeneralError.
                if (!dataModel.HaveAnyApproval && dataModel.RecordAddBy == CurrentUser.UserCode)
                {
                    FingerPrintRequestModel oldEntity = null;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The request is read for the audit log before it is deleted, because it
                        // cannot be read afterwards.
                        oldEntity = repo.GetByIdForlog(id);
                    }

                    repo.Delete(id);

                    if (repo.OperationResult > 0)
                    {
                        // Attached files are removed only after the database delete reports
                        // affected rows.
                        DeleteAttachments(dataModel);

                        status = true;
                        errorMessage = ValidationMessageRes.DeleteSuccess;
                    }
                    else
                    {
                        status = false;
                        errorMessage = ValidationMessageRes.DeleteFailed;
                    }
                    if (status && AppSettings.AuditingDataEnabled)
                    {
                        LogDataDelete(oldEntity);
                    }
                }
                else
                    return Json(new { status = false, error = WFCommonRes.MsgCantDeleteRequestHaveAction });
            }
            catch (Exception ex)
            {
                status = false;
                errorMessage = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Fingerprint Request Error");
            }
            // The hub is refreshed only on success. After a caught exception, status is false, so
            // no refresh happens.
            if (status) StartWorkFlowHub(RequestTypeEnum);
            return Json(new { status, error = errorMessage });
        }

        private void LogDataDelete(FingerPrintRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connString = ConnectionString;
            var logConnString = LoggingConnectionString;

            Thread oThread = new Thread(delegate ()
            {
                string remarksAr, remarksEn;

                remarksEn = string.Format("Removing Fingerprint request for Employee {0}", oldEntity.EmployeeId);
                remarksAr = string.Format("حذف طلب بصمة للموظف {0}", oldEntity.EmployeeId);
                var oldList = new List<LoggingModel>();
                oldList.Add(new LoggingModel { OldEntity = oldEntity, Remarks = remarksEn, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });

                // When the deleted request was itself a cancellation, a second entry records the
                // cancelled original going from closed to open.
                if (oldEntity.CancelRequestNumber.HasValue)
                {
                    oldList.Add(new LoggingModel { OldEntity = new FingerPrintRequestModel()
                    { FingerPrintRequestId = oldEntity.CancelRequestNumber, Closed = true },
                        Remarks = remarksEn, RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update, NewEntity = new FingerPrintRequestModel() { FingerPrintRequestId = oldEntity.CancelRequestNumber, Closed = false } });
                }
                LogAsync(request, currentUserCode, SystemMenus.FingerPrintRequest, oldList, connString, logConnString);
            });
            oThread.IsBackground = true;
            oThread.Start();
        }

        [HttpPost]
        public ActionResult Cancel(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.FingerPrintRequestCancel))
            {
                return View(UnAuthorized);
            }
            bool status;
            var errorMessage = string.Empty;
            DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
            List<int> userIdz = new List<int>();
            int trackCode = 0;
            try
            {
                FingerPrintRequestRepository repo = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);
                var fingerPrintRequest = repo.GetById(id);
                // A cancellation is a new request copied from the original. The id is cleared,
                // MainType is set to Canceled, and CancelRequestNumber points back to the
                // original. The add date, Hijri date and adder are reset to now and to the current
                // user.
                fingerPrintRequest.FingerPrintRequestId = null;
                fingerPrintRequest.MainType = (byte)RequestMainTypes.Canceled;
                fingerPrintRequest.Closed = false;
                fingerPrintRequest.CancelRequestNumber = id;
                fingerPrintRequest.RecordAddDate = currentDate;
                fingerPrintRequest.AddDateHijri = currentDate.ConvertDateToHijri();
                fingerPrintRequest.RecordAddBy = CurrentUser.UserCode;
                fingerPrintRequest.DepartmentApproval = 0;
                trackCode = fingerPrintRequest.TrackCode;
                List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();

                using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // CancelFingerPrint returns the new request's id, and the signatures built
                    // next are stamped with it.
                    fingerPrintRequest.FingerPrintRequestId = repo.CancelFingerPrint(fingerPrintRequest);

                    if (repo.OperationResult > 0)
                    {
                        // isAdd is passed as true, so the cancellation always gets its own
                        // signature rows, whatever the rebuild config says.
                        status = SaveRequestSignatures(fingerPrintRequest, true, ref errorMessage, ref lstMailAddresses, ref userIdz);

                    }
                    else
                    {
                        status = false;
                        errorMessage = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    }

                    if (status)
                    {
                        transactionScope.Complete();
                    }
                }
                if (status)
                {
                    // The cancel email goes to the same approvers that SaveRequestSignatures just
                    // collected.
                    EmailTemplateModel emailTemplateModel = GetEmailTemplateForRequest(fingerPrintRequest, EmailTemplateCodes.FingerPrintRequestCancel, lstMailAddresses);

                    SendMailWithEmbeddedImagesAsync(RequestType.FingerPrintRequest, fingerPrintRequest.TrackCode, lstMailAddresses, body: emailTemplateModel.Body, subject: emailTemplateModel.Subject, 
                        moduleId: fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault()
                    );

                    errorMessage = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        LogDataCancel(id, fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault());
                    }

                }
            }
            catch (Exception ex)
            {
                status = false;
                errorMessage = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Fingerprint Request Error");
            }
            // The request type is read after the try block. The cancel push notification carries
            // only the user ids, the request type and the track code.
            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var WorkFlowRequestType = requestTypeRepository.GetById((int)RequestType.FingerPrintRequest);
            if (status  && WorkFlowRequestType.IsMobile)
            {
                FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel
                {
                    UserIdz = userIdz,
                    RequestType = (int)RequestType.FingerPrintRequest,
                    TrackCode = trackCode

                };
                SendFirebaseNotification(firebaseNotification);
            }
            if (status) StartWorkFlowHub(RequestTypeEnum);
            return Json(new { status, error = errorMessage });
        }

        private void LogDataCancel(long fingerprintRequestId, long fingerprintRequestIdCancelled)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connString = ConnectionString;
            var logConnString = LoggingConnectionString;
            

            Thread oThread = new Thread(delegate ()
            {
                FingerPrintRequestRepository repo = new FingerPrintRequestRepository(connString, CurrentLanguage);
                // Reads the new cancellation record by its id. Two entries are then logged: the
                // original going from open to closed, and the insert of that new record.
                var oldEntity = repo.GetByIdForlog(fingerprintRequestIdCancelled);

                string remarksAr, remarksEn;

                remarksEn = string.Format("Cancelling Fingerprint request for Employee {0}", oldEntity.EmployeeId);
                remarksAr = string.Format("إلغاء طلب بصمة للموظف {0}", oldEntity.EmployeeId);
                var logList = new List<LoggingModel>();
                logList.Add(new LoggingModel
                {
                    OldEntity = new FingerPrintRequestModel() { FingerPrintRequestId = fingerprintRequestId, Closed = false },
                    Remarks = remarksEn,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Update,
                    NewEntity = new FingerPrintRequestModel() { FingerPrintRequestId = fingerprintRequestId, Closed = true }
                });

                logList.Add(new LoggingModel { Remarks = remarksEn, RemarksAr = remarksAr, AuditType = AuditTypes.Insert, NewEntity = oldEntity });
                LogAsync(request, currentUserCode, SystemMenus.FingerPrintRequest, logList, connString, logConnString);
            });
            oThread.IsBackground = true;
            oThread.Start();
        }
        private void SaveAttachment(FingerPrintRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.FileName))
            {
                string physicalFileName;
                // GetWorkFlowPathAttachment returns the server path and passes out the physical
                // file name. The storage keys pad the request type to 3 digits and the id to 7, so
                // id 42 becomes "0000042".
                string serverFilePath = GetWorkFlowPathAttachment(model.FileName, model.FingerPrintRequestId.GetValueOrDefault(), RequestType.FingerPrintRequest, out physicalFileName);
               var isUpload= SaveRequestFile(CommonHelper.WorkFlowModuel, RequestTypeInt.ToString("000"), model.FingerPrintRequestId.GetValueOrDefault().ToString("0000000"), model.FileName, physicalFileName, serverFilePath);
                AttachmentHelper.SaveRequestFile(serverFilePath, physicalFileName, model.FileName ,true,false);
            }
        }

        private void DeleteAttachments(FingerPrintRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.FileName))
            {
                // Runs only when a FileName is set, and uses the same padded type and id keys as
                // SaveAttachment.
                DeleteRequestFile(CommonHelper.WorkFlowModuel, RequestTypeInt.ToString("000"), model.FingerPrintRequestId.GetValueOrDefault().ToString("0000000"));
            }
        }
    }
}
