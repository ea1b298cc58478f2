/*
 * Serves the pages and JSON endpoints that create, list, show, validate, save, delete and cancel
 * compensation requests for a day of rest, and that show their signature chains.
 * ValidateCompensationRequestForADayOfRest runs the overlap, backdating and eligibility checks.
 * The Save post repeats only the editability check, then derives the payroll period, enforces the
 * day-off rule, and in one transaction writes the request and builds its signature rows from the
 * employee's approval track. After commit it sends email and, for new requests, mobile
 * notifications, writes audit records on background threads when auditing is on, and calls
 * StartWorkFlowHub. Cancel writes a new request of the cancel main type that points back to the
 * original, and reuses the same signature builder.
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
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Every action builds its repositories per call from ConnectionString and CurrentLanguage,
    /// which come from WorkFlowBaseController, so no repository state is shared between requests.
    /// Each action that changes data first checks a WorkFlowPrivileges privilege through
    /// CheckAuthorization and returns the UnAuthorized view when the check fails.
    /// </summary>
    public class CompensationRequestForADayOfRestController : WorkFlowBaseController
    {
        /// <summary>
        /// The enum form of this request type, used by the delegation lookups in
        /// SaveRequestSignatures and by the base-class notification and hub calls.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.CompensationRequestForADayOfRest;

        /// <summary>
        /// The integer form of the same request type, used by repositories and notification models
        /// that take the type as an int.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.CompensationRequestForADayOfRest;



        /// <summary>
        /// Shows the list page to users who hold the access privilege. ViewBag.AllowanceType is
        /// filled from CommonHelper so the view can offer the allowance types.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.AccessCompensationRequestPrivilege))
            {
                return View(UnAuthorized);
            }
            ViewBag.AllowanceType = CommonHelper.GetAllowanceType();

            return View();
        }

        /// <summary>
        /// Grid read endpoint. SrchUserId is always replaced with the current user's code, so any
        /// user id posted by the client is ignored and the repository filters by the caller.
        /// </summary>
        public ActionResult CompensationRequestForADayOfRest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            searchModel.SrchUserId = CurrentUser.UserCode;
            var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);


            // ConvertDataSourceRequestToPagingRequest turns the grid's page, size and sort into
            // the repository's paging request. The PagingResult returns one page of Items plus the
            // total Count.
            PagingResult<CompensationRequestForADayOfRestModel> compensationRequestForADayOfRests = compensationRequestForADayOfRestRepository.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));

            // Count is passed as Total so the grid can compute its page count, while Data holds
            // only the current page.
            DataSourceResult dataSourceResult = new DataSourceResult()
            {
                Data = compensationRequestForADayOfRests.Items,
                Total = compensationRequestForADayOfRests.Count
            };

            // AllowGet is required because MVC refuses to return JSON to a GET request unless told
            // to allow it.
            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Loads the full details before the access check because IsOthersRequest needs RecordAddBy
        /// and EmployeeCode. When no row matches, IsOthersRequest returns false for null and the
        /// view receives a null model.
        /// </summary>
        public ActionResult Details(long id)
        {
            var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);

            var compensationRequestForADayOfRest = compensationRequestForADayOfRestRepository.GetDetailsById(id);
            // A user who has the privilege still sees UnAuthorized when the request was neither
            // added by them nor made for them or one of their employees.
            if (!CheckAuthorization((int)WorkFlowPrivileges.AccessCompensationRequestPrivilege) || IsOthersRequest(compensationRequestForADayOfRest))
            {
                return View(UnAuthorized);
            }
            // AJAX callers, such as a dialog or tab, get the partial view without the layout.
            // Direct navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(compensationRequestForADayOfRest);

            return View(compensationRequestForADayOfRest);
        }

        /// <summary>
        /// Lists the signature rows of one request. Ownership is checked against the request loaded
        /// by GetById, and the signatures are loaded only after that check passes.
        /// </summary>
        public ActionResult CompensationRequestForADayOfRestSignatures(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.AccessCompensationRequestPrivilege) || IsOthersRequest(new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage).GetById(id)))
            {
                return View(UnAuthorized);
            }
            var compensationRequestForADayOfRestSignatureRepository = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);

            var compensationRequestForADayOfRestSignature = compensationRequestForADayOfRestSignatureRepository.GetAllByCompensationRequest(id);

            if (Request.IsAjaxRequest())
                return PartialView(compensationRequestForADayOfRestSignature);

            return View(compensationRequestForADayOfRestSignature);
        }

        /// <summary>
        /// Same guard as CompensationRequestForADayOfRestSignatures, but it loads the signature
        /// rows through GetAllByCompensationRequestFinal.
        /// </summary>
        public ActionResult CompensationRequestFinalForADayOfRestSignatures(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.AccessCompensationRequestPrivilege) || IsOthersRequest(new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage).GetById(id)))
            {
                return View(UnAuthorized);
            }
            var compensationRequestForADayOfRestSignatureRepository = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);

            var compensationRequestForADayOfRestSignature = compensationRequestForADayOfRestSignatureRepository.GetAllByCompensationRequestFinal(id);

            // Both branches return the same named partial, so a full-page request also gets the
            // partial without the layout.
            if (Request.IsAjaxRequest())
                return PartialView("CompensationRequestFinalForADayOfRestSignatures", compensationRequestForADayOfRestSignature);

            return PartialView("CompensationRequestFinalForADayOfRestSignatures", compensationRequestForADayOfRestSignature);
        }

        /// <summary>A request neither added by the user nor made for his own employee or one of his employees.</summary>
        private bool IsOthersRequest(CompensationRequestForADayOfRestModel request) => request != null && request.RecordAddBy != CurrentUser.UserCode
            && request.EmployeeCode != CurrentUser.EmployeeCode && !CurrentUser.UserEmployeesFullOption.Contains(request.EmployeeCode);

        /// <summary>
        /// Builds the form model. With an id it loads an existing request for editing. Without one
        /// it creates a blank request pre-filled for the current user. The privilege needed depends
        /// on which of the two cases applies.
        /// </summary>
        public ActionResult Save(long? id)
        {
            // Edit privilege when an id is given, add privilege otherwise.
            WorkFlowPrivileges privilege = id.HasValue ? WorkFlowPrivileges.EditCompensationRequestPrivilege
                                                             : WorkFlowPrivileges.AddCompensationRequestPrivilege;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }



            // The server's UTC time is converted to the client's local time, so the default
            // request date and the add dates match the user's own calendar day.
            DateTime currentClientTime = GetClientDateTime(DateTime.UtcNow);

            CompensationRequestForADayOfRestModel compensationRequestForADayOfRest;

            var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);

            // GetById gives the editable model, and GetDetailsById gives the approval and
            // ownership flags used to decide whether editing is allowed.
            if (id.HasValue)
            {
                compensationRequestForADayOfRest = compensationRequestForADayOfRestRepository.GetById(id.Value);

                var fullDetails = compensationRequestForADayOfRestRepository.GetDetailsById(id.Value);
                // The same three-part rule is enforced again in
                // ValidateCompensationRequestForADayOfRest and in the Save post. A request is
                // locked once any approval exists, when its main type is not AddNew (a cancel
                // request, for example), or when someone else added it.
                if (fullDetails.HaveAnyApproval || fullDetails.MainType != (byte)MainType.AddNew || fullDetails.RecordAddBy != CurrentUser.UserCode)
                {
                    // CantEdit only tells the view to lock the form. The posted save still
                    // re-checks the rule on the server.
                    compensationRequestForADayOfRest.CantEdit = true;
                }
            }
            else
            {
                // A new request starts with no approvals, is added by the current user and is
                // dated today in client time.
                compensationRequestForADayOfRest = new CompensationRequestForADayOfRestModel();
                compensationRequestForADayOfRest.RequestDate = currentClientTime.Date;
                compensationRequestForADayOfRest.MainType = 0; //Add new

                // The Hijri request date and add date are both computed from the same client time,
                // using the Saudi Hijri convention.
                compensationRequestForADayOfRest.RequestDateHijri = DateUtilities.ConvertDateToHijri(currentClientTime, (int)CalendarConvention.HijriSaudi);
                compensationRequestForADayOfRest.DepartmentApproval = 0;
                compensationRequestForADayOfRest.HRApproval = 0;
                compensationRequestForADayOfRest.RecordAddBy = CurrentUser.UserCode;
                compensationRequestForADayOfRest.RecordAddDate = currentClientTime;
                compensationRequestForADayOfRest.AddDateHijri = DateUtilities.ConvertDateToHijri(currentClientTime, (int)CalendarConvention.HijriSaudi);
                // A user with no employee code gets employee code 0. The track and cost-center
                // lookups below are then skipped, so TrackCode stays at its default.
                compensationRequestForADayOfRest.EmployeeCode = CurrentUser.EmployeeCode ?? default(int);
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    // The employee's track for this request type decides who must sign.
                    // SaveRequestSignatures later loads that track by TrackCode.
                    var empTrackModel = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(
                        CurrentUser.EmployeeCode.Value, RequestTypeInt);
                    compensationRequestForADayOfRest.TrackName = empTrackModel.TrackName;
                    // A missing TrackId becomes 0.
                    compensationRequestForADayOfRest.TrackCode = empTrackModel.TrackId ?? default(int);
                    var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    compensationRequestForADayOfRest.CostCenter = employeeRepository.GetEmployeeCostCenter(CurrentUser.EmployeeCode.Value);
                }

            }

            if (Request.IsAjaxRequest())
                return PartialView(compensationRequestForADayOfRest);

            return View(compensationRequestForADayOfRest);
        }

        /// <summary>
        /// Pre-save validation endpoint that returns JSON with result and message. The checks run
        /// in order (privilege, editability, model state, overlap, backdating, eligibility), and
        /// the first failure returns its message. Only the editability check is repeated by the
        /// Save post.
        /// </summary>
        [HttpPost]
        public ActionResult ValidateCompensationRequestForADayOfRest(CompensationRequestForADayOfRestModel compensationRequestForADayOfRest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.SaveCompensationRequestPrivilege))
                return View(UnAuthorized);

            // Only existing requests are checked for editability. A posted model without an id is
            // treated as new.
            if (compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.HasValue)
            {
                var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);

                var fullDetails = compensationRequestForADayOfRestRepository.GetDetailsById(compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.Value);
                if (fullDetails.HaveAnyApproval || fullDetails.MainType != (byte)MainType.AddNew || fullDetails.RecordAddBy != CurrentUser.UserCode)
                    return Json(new { result = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            }
            // GetModelError supplies the model-binding errors as the message.
            if (!ModelState.IsValid) return Json(new { result = false, message = GetModelError() });

            // The using block disposes the repository after the overlap check.
            using (var compensationRequestForADayOfRests = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage))
            {
                // All existing requests of the employee are loaded, and
                // CheckDuplicateCompensationRequestForADayOfRest compares the candidate against
                // that list.
                List<CompensationRequestForADayOfRestModel> getEmployeeCompensationRequestForADayOfRest = compensationRequestForADayOfRests.GetEmployeeCompensationRequestForADayOfRest(compensationRequestForADayOfRest.EmployeeCode);
                bool overLapped = compensationRequestForADayOfRests.CheckDuplicateCompensationRequestForADayOfRest(compensationRequestForADayOfRest, getEmployeeCompensationRequestForADayOfRest);

                if (overLapped)
                {
                    return Json(new { result = false, message = CompensationRequestForADayOfRestRes.MsgEmployeeHaveOverlappedRequests });
                }

            }


            //request with backdated
            if (!CheckAuthorization((int)WorkFlowPrivileges.AddRequestBackdated))
            {
                // Reached only by users who lack the AddRequestBackdated privilege.
                // RequestTypeRepository.RequestDateIsValid judges the request date against today's
                // date for this request type.
                var reqestDate = compensationRequestForADayOfRest.RequestDate.Date;
                // This uses the server's local date, whereas the new-request defaults in Save are
                // built from the client time.
                var currentDate = DateTime.Now.Date;
                var requestType = RequestTypeInt;
                var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var requestDateIsValid = requestTypeRepository.RequestDateIsValid(reqestDate, currentDate, requestType);
                if (!requestDateIsValid)
                {
                    string message = WFCommonRes.MsgRequestDateNotValid;
                    return Json(new { result = false, message });
                }
            }

            // Both settings are parsed on every call. A stored value that Convert cannot read as a
            // boolean or an integer throws here.
            bool CheckEligibilityBeforeCompensationRequest = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFCheckEligibilityBeforeCompensationRequest").ConfigValue);
            // The period start day is passed to the attendance lookup so it reads work minutes
            // from the matching payroll period.
            int StartPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

            // When the eligibility setting is off, the DependOn value is not checked at all.
            if (CheckEligibilityBeforeCompensationRequest)
            {

                // For attendance-based compensation, the employee must have both an actual time-in
                // and an actual time-out on the request date. Either one missing or empty rejects
                // the request.
                if (compensationRequestForADayOfRest.DependOn == (int)CompensationDependOn.Attendance)
                {
                    var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

                    var model = employeeRepository.GetEmployeeWorkMinutes(compensationRequestForADayOfRest.EmployeeCode,
                       compensationRequestForADayOfRest.RequestDate, StartPeriodTransaction);
                    if (string.IsNullOrEmpty(model.AcTimeIn) || string.IsNullOrEmpty(model.AcTimeOut))
                        return Json(new { result = false, message = CompensationRequestForADayOfRestRes.MsgEmpDontHaveAttendanceInThisDay });
                }
                else if (compensationRequestForADayOfRest.DependOn == (int)CompensationDependOn.MissionPermissions)
                {
                    // For mission-based compensation, the employee must have a mission permission
                    // request on the request date. A null result means none was found.
                    var permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage);

                    var model = permissionRequestRepository.checkIfEmpHaveMissionPermissionsRequest(compensationRequestForADayOfRest.EmployeeCode,
                       compensationRequestForADayOfRest.RequestDate);
                    if (model == null)
                        return Json(new { result = false, message = CompensationRequestForADayOfRestRes.MsgEmpDontHaveMissionPermissionRequest });
                }

            }

            // Reached only when every enabled check passed.
            return Json(new { result = true });
        }

        /// <summary>
        /// Persists a request. The order of steps is: privilege, editability, period calculation,
        /// day-off rule, then one transaction for the request and its signatures, then
        /// notifications, audit and the hub call. The overlap, backdating and eligibility checks in
        /// ValidateCompensationRequestForADayOfRest are not repeated here.
        /// </summary>
        [HttpPost]
        public ActionResult Save(CompensationRequestForADayOfRestModel compensationRequestForADayOfRest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.SaveCompensationRequestPrivilege))
            {
                return View(UnAuthorized);
            }

            // The editability rule is re-checked on the server. A details result of null, meaning
            // the id no longer matches a row, is rejected here as well.
            if (compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.HasValue)
            {
                var existingRequestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);

                var fullDetails = existingRequestRepository.GetDetailsById(compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.Value);
                if (fullDetails == null || fullDetails.HaveAnyApproval || fullDetails.MainType != (byte)MainType.AddNew || fullDetails.RecordAddBy != CurrentUser.UserCode)
                    return Json(new { result = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
            }



            // Filled by SaveRequestSignatures with the user ids to notify on mobile, and read only
            // on the add path below.
            List<int> userIdz = new List<int>();

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The request-type row controls whether email is sent and whether mobile notifications
            // apply.
            var requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);

            bool result;
            string message = string.Empty;
            List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
            bool isAdd = !compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.HasValue;
            CompensationRequestForADayOfRestModel oldEntity = null;
            // The pre-edit row is captured before the edit so the audit record can show old and
            // new values. On add, oldEntity stays null, which LogDataSave reads as an insert.
            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);
                oldEntity = compensationRequestForADayOfRestRepository.GetByIdForLogData(compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.Value);
            }
            // The stored status is always set to Approved, whatever the client posted.
            compensationRequestForADayOfRest.RequesStatus = (byte)EmployeeRequestStatus.Approved;


            var startPeriodTransaction = CommonHelper.GetConfigParameter("WFStartPeriodTransaction");
            var dayStartPeriodTransaction = Convert.ToInt32(startPeriodTransaction.ConfigValue);
            // The payroll period normally matches the request date's month. When the day is past
            // the configured start day, and the start day is not 1, the period moves to the next
            // month. Example: with start day 20, day 25 of month 3 gives period 4 of the same
            // year, while day 10 of month 3 stays in period 3.
            var currentDate = compensationRequestForADayOfRest.RequestDate;
            compensationRequestForADayOfRest.Period = (byte)currentDate.Month;
            compensationRequestForADayOfRest.PYear = (short)currentDate.Year;

            if (currentDate.Day > dayStartPeriodTransaction && dayStartPeriodTransaction != 1)
            {
                // AddMonths handles the year rollover. With start day 20, day 25 of month 12 of
                // year Y gives period 1 of year Y+1.
                compensationRequestForADayOfRest.PYear = (short)currentDate.AddMonths(1).Year;
                compensationRequestForADayOfRest.Period = (byte)currentDate.AddMonths(1).Month;
            }

            var compensationAllowanceTypeRepository = new CompensationAllowanceTypeRepository(ConnectionString, CurrentLanguage);
            // The compensation allowance type decides whether the request date must be confirmed
            // as a day off.
            var compensationType = compensationAllowanceTypeRepository.GetById(compensationRequestForADayOfRest.CompensationAllowanceTypeCode);

            // The day-off check runs only when the type's VacationType is 1.
            if (compensationType.VacationType == 1)
            {
                var checkWFDayOffDependOn = CommonHelper.GetConfigParameter("WFCheckDayOffDependOn");
                // The WFCheckDayOffDependOn setting chooses the check. Attendance checks the
                // attendance records, BlankField checks the time schedule, and
                // DontDependOnAnything accepts any date. Any other value leaves the flag false, so
                // the request is rejected.
                int? dayOffDependOn = Convert.ToInt32(checkWFDayOffDependOn.ConfigValue);
                var empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                bool checkIfRequestDateIsDayOff = false;

                if (dayOffDependOn == (int)WorkFlowDependOn.Attendance)
                {
                    // The attendance check also receives the period start day, so the lookup
                    // matches the payroll period computed above.
                    checkIfRequestDateIsDayOff = empRepo.CheckDayOffAttendance(compensationRequestForADayOfRest.EmployeeCode
                        , compensationRequestForADayOfRest.RequestDate, dayStartPeriodTransaction);

                }
                else if (dayOffDependOn == (int)WorkFlowDependOn.BlankField)
                {
                    checkIfRequestDateIsDayOff = empRepo.CheckDayOffByTimeSchedule(compensationRequestForADayOfRest.EmployeeCode
                        , compensationRequestForADayOfRest.RequestDate);
                }
                else if (dayOffDependOn == (int)WorkFlowDependOn.DontDependOnAnything)
                {
                    // No check is made in this mode, and the date is accepted as a day off.
                    checkIfRequestDateIsDayOff = true;
                }
                if (!checkIfRequestDateIsDayOff)
                {
                    return Json(new { result = false, message = CompensationRequestForADayOfRestRes.MsgCompensationRequestDateNotDayOff });
                }
            }

            // The request row and its signature rows commit together. If either step fails,
            // Complete is never called and disposing the scope rolls back both, so no request is
            // left without its signature chain.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
            {
                // This call must come first, because on add it stores the new id on the model, and
                // the signature rows read that id.
                result = SaveCompensationRequestForADayOfRest(compensationRequestForADayOfRest, ref message);
                if (result)
                {
                    result = SaveRequestSignatures(compensationRequestForADayOfRest, isAdd, ref message, ref lstMailAddresses, ref userIdz);
                }

                if (result)
                {
                    scope.Complete();
                }
            }



            // Notifications and audit run only after the scope is disposed, so they happen only
            // when the transaction committed.
            if (result)
            {
                if (requestTypeModel.SendEmailNotification)
                {
                    // lstMailAddresses holds the approvers gathered by SaveRequestSignatures. For
                    // an ordered track that is only the first-step signer (or their delegator),
                    // and for an unordered track it is every step's signer.
                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(compensationRequestForADayOfRest,
                                                    EmailTemplateCodes.SaveCompensationRequestForADayOfRestEmail,
                                                    lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestType.CompensationRequestForADayOfRest, compensationRequestForADayOfRest.TrackCode, lstMailAddresses, null, null,
                            emailTemplate.Subject, emailTemplate.Body
                            , compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault());
                }
                // The success message is set even when the request type has email disabled.
                message = ValidationMessageRes.SaveSuccessWithSendingEmail;
                if (AppSettings.AuditingDataEnabled)
                {
                    // GetValueOrDefault is used because the id is set by now on both paths.
                    LogDataSave(compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault(), oldEntity);
                }

            }
            // The non-short-circuit & gives the same result as && here, because both operands are
            // plain booleans. Mobile notifications and the hub call happen only for new requests,
            // not edits.
            if (result & isAdd)
            {
                if (requestTypeModel.IsMobile)
                {
                    var signatureRepository = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
                    // The id of the first-step signature row is looked up so the mobile payload
                    // can point straight at the signature awaiting action.
                    long signatureId = signatureRepository.GetSignatureIdForNotificationFirstSign(compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault());

                    var mobileNotification = new FirebaseNotificationCommenModel()
                    {
                        UserIdz = userIdz,
                        RequestType = RequestTypeInt,
                        TrackCode = compensationRequestForADayOfRest.TrackCode,
                        MailingList = lstMailAddresses,
                        NotificationTemplateCode = (int)MobileNotificationTemplateCodes.CPRequestNeedApprovalSignNotification,
                        SignatureLink = GetSignatureLink(RequestTypeInt, compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault()),
                        FirebaseRequestDataModel = new FirebaseRequestDataModel()
                        {
                            RequestId = compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                            SignatureId = signatureId,
                            RequestType = RequestTypeInt,
                            StepNumber = (int)CsrRequestStepes.First
                        }
                    };



                    // Runs on a background thread, so the response does not wait for delivery.
                    SendFirebaseNotification(compensationRequestForADayOfRest, mobileNotification);
                }
                StartWorkFlowHub(RequestType.CompensationRequestForADayOfRest);
            }
            return Json(new { result, message });

        }

        /// <summary>
        /// Writes the insert-or-update audit record. HttpContext.Request, the user code and both
        /// connection strings are read on the request thread and captured, so the background thread
        /// does not need the controller's request context.
        /// </summary>
        private void LogDataSave(long compensationRequestForADayOfRestId, CompensationRequestForADayOfRestModel oldEntity)
        {
            var request = HttpContext.Request;

            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // A background thread keeps the audit work off the response path. IsBackground lets
            // the process exit without waiting for it.
            var thread = new Thread(t =>
            {
                var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(connectionString, CurrentLanguage);
                // The saved row is reloaded as the new entity, so the audit record shows what was
                // actually stored.
                var model = compensationRequestForADayOfRestRepository.GetByIdForLogData(compensationRequestForADayOfRestId);

                // A null oldEntity, which is always the case on add, selects the insert text and
                // AuditTypes.Insert. Otherwise the record is an update with the before and after
                // rows.
                var loggingModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = model,
                    Remarks = oldEntity == null ? string.Format("Inserting Compensation Request For A Day Of Rest for Employee {0}", model.EmployeeCode) :
                                              string.Format("Updating Compensation Request For A Day Of Rest for Employee {0}", model.EmployeeCode),
                    RemarksAr = oldEntity == null ? string.Format("إضافة طلب تعويض عن يوم راحه للموظف {0}", model.EmployeeCode) :
                                              string.Format("تعديل طلب تعويض عن يوم راحه {0}", model.EmployeeCode),
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, userCode, SystemMenus.CompensationRequestForADayOfRest, new List<LoggingModel>() { loggingModel }, connectionString,
                    loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Audit insert variant attributed to the request's employee instead of the current user.
        /// The user code is resolved from the employee code and becomes 0 when none is found, and
        /// RecordAddDate is passed as the log time.
        /// </summary>
        private void LogDataSaveGeneration(long compensationRequestForADayOfRestId)
        {
            var request = HttpContext.Request;

            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(connectionString, CurrentLanguage);
                var securityUserRepository = new SecurityUserRepository(connectionString, CurrentLanguage);

                var model = compensationRequestForADayOfRestRepository.GetById(compensationRequestForADayOfRestId);
                var userCode = securityUserRepository.GetUserCodeByEmployeeCode(model.EmployeeCode);

                var loggingModel = new LoggingModel
                {
                    NewEntity = model,
                    Remarks = string.Format("Inserting Compensation Request For A Day Of Rest for Employee {0}", model.EmployeeCode),
                    RemarksAr = string.Format("إضافة طلب تعويض عن يوم راحه للموظف {0}", model.EmployeeCode),
                    AuditType = AuditTypes.Insert
                };

                LogAsync(request, userCode.GetValueOrDefault(), SystemMenus.CompensationRequestForADayOfRest, new List<LoggingModel>() { loggingModel }, connectionString,
                    loggingConnectionString, model.RecordAddDate);
            });
            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// Adds or edits the request row, depending on whether the model has an id. On add, the new
        /// id from Add is written back to the model. Returns false with SaveFailed when
        /// OperationResult is not positive. Any exception is logged and reported as GeneralError.
        /// </summary>
        private bool SaveCompensationRequestForADayOfRest(CompensationRequestForADayOfRestModel compensationRequestForADayOfRest, ref string errorMessage)
        {
            try
            {
                using (var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage))
                {
                    if (compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.HasValue)
                        compensationRequestForADayOfRestRepository.Edit(compensationRequestForADayOfRest);
                    else
                    {
                        compensationRequestForADayOfRest.CompensationRequestForADayOfRestId = compensationRequestForADayOfRestRepository.Add(compensationRequestForADayOfRest);
                    }


                    // OperationResult is read from the same repository instance that ran the Add
                    // or Edit, so it reflects that call.
                    if (compensationRequestForADayOfRestRepository.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Compensation Request For A Day Of Rest Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Supplies the user name shown in the inactive-user messages of SaveRequestSignatures.
        /// </summary>
        private string GetUserName(int userId)
        {
            SecurityUserRepository userRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            return userRepository.GetById(userId).UserName;
        }

        /// <summary>
        /// Builds the approval chain from the request's track. For an ordered track, the first
        /// step's signer is validated and is the only recipient added to the mail list, and later
        /// steps become queued rows. For an unordered track, every step gets an active row and a
        /// mail entry. Rows are written only on add, or on edit when
        /// WFDeleteSignatureAndAddInRequestModified is true. Returns false with a message on any
        /// unresolved, non-skippable step.
        /// </summary>
        private bool SaveRequestSignatures(CompensationRequestForADayOfRestModel compensationRequestForADayOfRest,
                                   bool isAdd, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                // When this setting is false, an edit gathers recipients but writes no signature
                // rows.
                bool deleteSignatureAndAddInRequestModified = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);
                TrackRepository trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);

                var track = trackRepository.GetById(compensationRequestForADayOfRest.TrackCode);

                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);


                EmployeeDelegationRepositry employeeDelegationRepositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);


                List<CompensationRequestForADayOfRestSignatureModel> signatures = new List<CompensationRequestForADayOfRestSignatureModel>();
                // Counts the skipped steps so later step numbers stay contiguous. Example: in
                // steps 1 to 4 with step 2 skipped, step 3 is stored as 2 and step 4 as 3.
                var skippableForwardedUsersCount = 0;
                if (track.IsOrdered)
                {
                    // In an ordered track, the lowest step number signs first. First throws on a
                    // track with no steps, and the catch below turns that into GeneralError.
                    TrackDetailModel trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();

                    // Resolves the employee who fills this step's user type for the requesting
                    // employee. An employee with no user account cannot sign, so a user id of 0
                    // counts as not found.
                    EmployeeModel employee = employeeRepository.GetEmployeeByUserType(compensationRequestForADayOfRest.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId, "", "");
                    if (employee == null || employee.UserId == 0)
                    {
                        errorMessage = String.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    // Looks up a delegation in force at RecordAddDate for this request type. If
                    // one exists, the delegator signs instead of the step's employee.
                    EmployeeModel delegator = employeeDelegationRepositry.GetDelegatorId(compensationRequestForADayOfRest.RecordAddDate, employee.EmployeeCode, RequestTypeEnum, compensationRequestForADayOfRest.EmployeeCode);
                    if (delegator != null && (delegator.UserId == 0))
                    {
                        errorMessage = String.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    // An inactive delegator blocks the save, and is not replaced by the original
                    // signer.
                    if (delegator != null && (delegator.Active == false))
                    {
                        errorMessage = String.Format(ValidationMessageRes.MsgUserDelegatorNotActive, GetUserName(delegator.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }
                    // The step's own employee must be active even when a delegator will sign
                    // instead.
                    if ((employee.Active == false))
                    {
                        errorMessage = String.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(employee.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }
                    // The delegator, when present, receives the email instead of the step's
                    // employee.
                    lstMailAddresses.Add((delegator ?? employee));
                    if (isAdd || deleteSignatureAndAddInRequestModified)
                    {
                        // The delegator's user id is used when a delegator exists, and the step
                        // employee's otherwise.
                        var userId = delegator?.UserId ?? employee.UserId;
                        signatures.Add(new CompensationRequestForADayOfRestSignatureModel
                        {
                            UserId = userId.GetValueOrDefault(),
                            StepNumber = trackDetail.StepNumber,
                            Turn = 0,
                            Approved = (byte)CompensationRequestForADayOfRestApprovedStatus.Forwarded,
                            CompensationRequestForADayOfRestId = compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                            UserTypeCode = trackDetail.UserTypeId
                        });


                        // Later steps are resolved without a delegation lookup and are not added
                        // to the mail list. Their rows get Turn 2, while the first step's row has
                        // Turn 0.
                        foreach (TrackDetailModel trackDetailModel in track.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            EmployeeModel nextEmployee = employeeRepository.GetEmployeeByUserType(compensationRequestForADayOfRest.EmployeeCode, trackDetailModel.UserTypeId, trackDetailModel.UserId, "", "");
                            if (nextEmployee == null || nextEmployee.UserId == 0)
                            {
                                // A skippable step whose signer cannot be found is dropped, and
                                // the counter shifts the numbers of the following steps.
                                if (trackDetailModel.Skippable)
                                {
                                    skippableForwardedUsersCount++;
                                    continue;
                                }
                                errorMessage = String.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetailModel.UserTypeName);
                                return false;
                            }

                            // An inactive signer fails a required step. On a skippable step, it is
                            // counted and no row is added.
                            if ((nextEmployee != null && nextEmployee.Active == false))
                            {
                                if (!trackDetailModel.Skippable)
                                {
                                    errorMessage = String.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(nextEmployee.UserId.GetValueOrDefault()), trackDetailModel.UserTypeName);
                                    return false;
                                }
                                skippableForwardedUsersCount++;
                            }
                            else if (nextEmployee != null)
                            {
                                signatures.Add(new CompensationRequestForADayOfRestSignatureModel
                                {
                                    UserId = nextEmployee.UserId.GetValueOrDefault(),
                                    StepNumber = (trackDetailModel.StepNumber - skippableForwardedUsersCount),
                                    Approved = (byte)CompensationRequestForADayOfRestApprovedStatus.Forwarded,
                                    Turn = 2,
                                    CompensationRequestForADayOfRestId =
                                        compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                                    UserTypeCode = trackDetailModel.UserTypeId
                                });
                            }
                        }
                    }
                }
                else
                {
                    // In an unordered track, every step is resolved the same way, delegation
                    // included, and each row is stored with Turn 0.
                    foreach (TrackDetailModel trackDetailModel in track.WF_TrackDetail)
                    {
                        EmployeeModel employee = employeeRepository.GetEmployeeByUserType(compensationRequestForADayOfRest.EmployeeCode, trackDetailModel.UserTypeId, trackDetailModel.UserId, "", "");
                        if (employee == null || employee.UserId == 0)
                        {
                            if (trackDetailModel.Skippable)
                            {
                                skippableForwardedUsersCount++;
                                continue;
                            }
                            errorMessage = String.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetailModel.UserTypeName);
                            return false;
                        }
                        if (employee != null)
                        {
                            EmployeeModel delegator = employeeDelegationRepositry.GetDelegatorId(compensationRequestForADayOfRest.RecordAddDate, employee.EmployeeCode, RequestTypeEnum, compensationRequestForADayOfRest.EmployeeCode);
                            // A delegator without a user account is treated like a missing signer:
                            // the step is skipped if skippable, and rejected otherwise.
                            if (delegator != null && (delegator.UserId == 0))
                            {
                                if (trackDetailModel.Skippable)
                                {
                                    skippableForwardedUsersCount++;
                                    continue;
                                }
                                errorMessage = String.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetailModel.UserTypeName);
                                return false;
                            }
                            else if (delegator != null && delegator.UserId > 0)
                            {
                                // From here on the delegator stands in for the step's employee,
                                // both for the mail list and for the signature row.
                                employee = delegator;
                            }
                            lstMailAddresses.Add(employee);
                            if (isAdd || deleteSignatureAndAddInRequestModified)
                            {
                                var userId = delegator?.UserId ?? employee.UserId;
                                signatures.Add(new CompensationRequestForADayOfRestSignatureModel
                                {
                                    UserId = userId.GetValueOrDefault(),
                                    StepNumber = trackDetailModel.StepNumber - skippableForwardedUsersCount,
                                    Approved = (byte)CompensationRequestForADayOfRestApprovedStatus.Forwarded,
                                    Turn = 0,
                                    CompensationRequestForADayOfRestId =
                                        compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                                    UserTypeCode = trackDetailModel.UserTypeId
                                });

                            }
                        }
                    }
                }

                // All rows are inserted in one AddRange inside the caller's transaction.
                if (signatures.Any())
                {
                    var compensationRequestForADayOfRestSignatureRepository = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
                    compensationRequestForADayOfRestSignatureRepository.AddRange(signatures);
                    // WhereIf applies the first-step filter only for ordered tracks. For an
                    // ordered track only the first signers are notified on mobile, and for an
                    // unordered track every signer is. Distinct drops a user who appears on more
                    // than one step.
                    userIdz = signatures.WhereIf(track.IsOrdered, p => p.StepNumber == (int)CsrRequestStepes.First).Select(x => x.UserId).Distinct().ToList();
                    return compensationRequestForADayOfRestSignatureRepository.OperationResult > 0;
                }
                // No rows to write, as on a plain edit, still counts as success.
                return true;
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Compensation Request For A Day Of Rest Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }

        }

        /// <summary>
        /// Builds the email for a request. The template is chosen by template code and by the
        /// employee's level (a null level becomes 0). The body is rendered with RazorParse from the
        /// fields in GetTemplateFields, and the subject may get the employee's name appended.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(CompensationRequestForADayOfRestModel compensationRequestForADayOfRest,
                                                EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {


            string signatureLink = GetSignatureLink((int)RequestType.CompensationRequestForADayOfRest,
                                        compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault());

            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var empModel = employeeRepository.GetEmpInfoForEmailTemplate(compensationRequestForADayOfRest.EmployeeCode);
            // The current user's employee name fills the signatory fields. A user with no employee
            // code is looked up as 0.
            var currentEmployeeModel = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            var emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCodes, empModel.LevelCode.GetValueOrDefault());

            var emailFields = GetTemplateFields(signatureLink, compensationRequestForADayOfRest, lstMailAddresses, currentEmployeeModel, empModel);

            emailTemplate.Body = emailTemplate.Body.RazorParse(emailFields);

            // The subject is changed only when the template names something to append.
            if (emailTemplate.SubjectAppendCode != null)
            {

                string appendText = string.Empty;
                switch ((SubjectAppendItems)(emailTemplate.SubjectAppendCode.Value))
                {
                    case SubjectAppendItems.Arabic_Name:
                        appendText = empModel.Arabic_Name;
                        break;
                    case SubjectAppendItems.English_Name:
                        appendText = empModel.English_Name;
                        break;
                }

                // The Arabic or English employee name is appended after a space. Any other append
                // code leaves appendText empty, so only the space is added.
                emailTemplate.Subject = emailTemplate.Subject + " " + appendText;
            }



            return emailTemplate;

        }

        /// <summary>
        /// Deletes a request that has no approvals and was added by the current user. Unlike
        /// editing, the main type is not checked here. Returns JSON with result and message, and
        /// any exception becomes GeneralError.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.DeleteCompensationRequestPrivilege))
                return View(UnAuthorized);

            bool result;
            string message;

            try
            {

                #region NewRequest
                var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);
                var fullDetails = compensationRequestForADayOfRestRepository.GetDetailsById(id);
                if (fullDetails.HaveAnyApproval || fullDetails.RecordAddBy != CurrentUser.UserCode)
                {
                    return Json(new { result = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });
                }

                CompensationRequestForADayOfRestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The row is captured before the delete, because it cannot be read afterwards.
                    oldEntity = compensationRequestForADayOfRestRepository.GetByIdForLogData(id);
                }
                compensationRequestForADayOfRestRepository.Delete(id);

                if (compensationRequestForADayOfRestRepository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    // The audit record is written only when the delete succeeded and auditing is
                    // enabled.
                    LogDataDelete(oldEntity);
                }
                #endregion
            }
            catch (Exception exc)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Delete Compensation Request For A Day Of Rest Error");
            }
            // StartWorkFlowHub is called only after a successful delete.
            if (result) StartWorkFlowHub(RequestType.CompensationRequestForADayOfRest);
            return Json(new { result, message });
        }

        /// <summary>
        /// Writes the delete audit record on a background thread. When the deleted row was a cancel
        /// request, a second record shows the original request changing from Closed true to Closed
        /// false.
        /// </summary>
        private void LogDataDelete(CompensationRequestForADayOfRestModel oldEntity)
        {


            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                string remarks = string.Format("Removing Compensation Request For A Day Of Rest for Employee {0}", oldEntity.EmployeeCode);
                string remarksAr = string.Format("حذف طلب تعويض عن يوم راحه {0}", oldEntity.EmployeeCode);

                var loggingModels = new List<LoggingModel>();

                loggingModels.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });


                // A non-null CancelRequestNumber marks the deleted row as a cancel request, and
                // identifies the original it pointed to.
                if (oldEntity.CancelRequestNumber != null)
                {
                    loggingModels.Add(new LoggingModel
                    {
                        OldEntity = new CompensationRequestForADayOfRestModel
                        {
                            CompensationRequestForADayOfRestId = oldEntity.CancelRequestNumber,
                            Closed = true
                        },
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new CompensationRequestForADayOfRestModel
                        {
                            CompensationRequestForADayOfRestId = oldEntity.CancelRequestNumber,
                            Closed = false
                        },
                    });
                }


                LogAsync(request, userCode, SystemMenus.CompensationRequestForADayOfRest, loggingModels, connectionString,
                    loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Cancels a request by writing a new row, not by changing the original. The new row copies
        /// the original, gets the cancel main type, links back through CancelRequestNumber and is
        /// stamped with the current user and client time. It then gets its own full signature chain
        /// in the same transaction.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.CancelCompensationRequestPrivilege))
                return View(UnAuthorized);


            List<int> userIdz = new List<int>();

            bool result;
            string message = string.Empty;
            DateTime currentClientTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);
                var compensationRequestForADayOfRest = compensationRequestForADayOfRestRepository.GetById(id);

                // Clearing the id makes the copy a new record. The id returned by
                // CancelCompensation is stored back on the model so the signature rows and
                // notifications refer to the cancel request.
                compensationRequestForADayOfRest.CompensationRequestForADayOfRestId = null;

                compensationRequestForADayOfRest.MainType = (byte)MainType.Cancel;
                compensationRequestForADayOfRest.Closed = false;
                compensationRequestForADayOfRest.CancelRequestNumber = id;
                compensationRequestForADayOfRest.RecordAddDate = currentClientTime;
                compensationRequestForADayOfRest.AddDateHijri = DateUtilities.ConvertDateToHijri(currentClientTime, (int)CalendarConvention.HijriSaudi);
                compensationRequestForADayOfRest.RecordAddBy = CurrentUser.UserCode;
                // Approvals are reset, so the cancel request starts unapproved.
                compensationRequestForADayOfRest.DepartmentApproval = 0;
                compensationRequestForADayOfRest.HRApproval = 0;

                var lstMailAddresses = new List<EmployeeModel>();
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    compensationRequestForADayOfRest.CompensationRequestForADayOfRestId = compensationRequestForADayOfRestRepository.CancelCompensation(compensationRequestForADayOfRest);

                    if (compensationRequestForADayOfRestRepository.OperationResult > 0)
                    {
                        // isAdd is passed as true, so signature rows are always written for the
                        // cancel request, whatever WFDeleteSignatureAndAddInRequestModified says.
                        result = SaveRequestSignatures(compensationRequestForADayOfRest, true, ref message, ref lstMailAddresses, ref userIdz);
                    }
                    else
                    {
                        result = false;
                        message = CompensationRequestForADayOfRestRes.CancelCompensationRequestFailed;
                    }

                    if (result)
                    {
                        scope.Complete();
                    }
                }

                // Notifications run only after commit. Email is sent here without checking the
                // request type's SendEmailNotification flag, while the mobile notification still
                // depends on IsMobile.
                if (result)
                {

                    var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    var requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
                    if (requestTypeModel.IsMobile)
                    {
                        var signatureRepository = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
                        long signatureId = signatureRepository.GetSignatureIdForNotificationFirstSign(compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault());


                        var mobileNotification = new FirebaseNotificationCommenModel()
                        {
                            UserIdz = userIdz,
                            RequestType = RequestTypeInt,
                            TrackCode = compensationRequestForADayOfRest.TrackCode,
                            MailingList = lstMailAddresses,
                            NotificationTemplateCode = (int)MobileNotificationTemplateCodes.CPRequestNeedCancelApproveNotification,
                            SignatureLink = GetSignatureLink(RequestTypeInt, compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault()),
                            FirebaseRequestDataModel = new FirebaseRequestDataModel()
                            {
                                RequestId = compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                                SignatureId = signatureId,
                                RequestType = RequestTypeInt,
                                StepNumber = (int)CsrRequestStepes.First
                            }
                        };

                        SendFirebaseNotification(compensationRequestForADayOfRest, mobileNotification);
                    }

                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(compensationRequestForADayOfRest, EmailTemplateCodes.CancelCompensationRequestForADayOfRestEmail, lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestType.CompensationRequestForADayOfRest, compensationRequestForADayOfRest.TrackCode, lstMailAddresses, null, null,
                        emailTemplate.Subject, emailTemplate.Body
                        , compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault());
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Logs both the original id and the new cancel request's id.
                        LogDataCancel(id, compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.GetValueOrDefault());
                    }
                }
            }
            catch (Exception exc)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Cancel Compensation Request For A Day Of Rest Error");
            }
            if (result) StartWorkFlowHub(RequestType.CompensationRequestForADayOfRest);
            return Json(new { result, message });
        }

        /// <summary>
        /// Writes two audit records on a background thread: an update of the original request from
        /// Closed false to Closed true, and an insert of the new cancel request, reloaded by its
        /// id.
        /// </summary>
        private void LogDataCancel(long compensationRequestForADayOfRestId, long compensationRequestForADayOfRestIdCancelled)
        {
            var request = HttpContext.Request;

            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                var compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(connectionString, CurrentLanguage);
                var compensationRequestForADayOfRestCancelled = compensationRequestForADayOfRestRepository.GetByIdForLogData(compensationRequestForADayOfRestIdCancelled);

                string remarks = string.Format("Cancelling Compensation Request For A Day Of Rest for Employee {0}", compensationRequestForADayOfRestCancelled.EmployeeCode);
                string remarksAr = string.Format("إلغاء طلب تعويض عن يوم راحه {0}", compensationRequestForADayOfRestCancelled.EmployeeCode);

                var loggingModels = new List<LoggingModel>();
                loggingModels.Add(new LoggingModel
                {
                    OldEntity = new CompensationRequestForADayOfRestModel
                    {
                        CompensationRequestForADayOfRestId = compensationRequestForADayOfRestId,
                        Closed = false
                    },
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Update,
                    NewEntity = new CompensationRequestForADayOfRestModel
                    {
                        CompensationRequestForADayOfRestId = compensationRequestForADayOfRestId,
                        Closed = true
                    },
                });

                loggingModels.Add(new LoggingModel
                {
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Insert,
                    NewEntity = compensationRequestForADayOfRestCancelled
                });
                LogAsync(request, userCode, SystemMenus.CompensationRequestForADayOfRest, loggingModels, connectionString,
                    loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();



        }

        /// <summary>
        /// Returns the compensation allowance type row as JSON for the form. AllowGet permits GET
        /// calls.
        /// </summary>
        public JsonResult GetCompensationType(int id)
        {
            var compensationTypeRepository = new CompensationAllowanceTypeRepository(ConnectionString, CurrentLanguage);
            var compensationType = compensationTypeRepository.GetById(id);

            return Json(compensationType, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the factor type of a compensation allowance type as JSON.
        /// </summary>
        public JsonResult GetFactorTypes(int id)
        {
            var compensationTypeRepository = new CompensationAllowanceTypeRepository(ConnectionString, CurrentLanguage);
            var factorType = compensationTypeRepository.GetFactorTypeById(id);

            return Json(factorType, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the employee's track, position, overload-budget flag and cost center in one JSON
        /// object. The request type comes from the caller, not from this controller's constant.
        /// </summary>
        public JsonResult GetEmployeeInfo(int employeeId, int requestTypeId)
        {
            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var costCenter = employeeRepository.GetEmployeeCostCenter(employeeId);
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            var emp = employeeRepository.GetById(employeeId);
            var empTrackModel = employeeTrackRepository.GetEmployeeTrack(employeeId, requestTypeId);

            return Json(new { trackName = empTrackModel.TrackName, trackId = empTrackModel.TrackId, positionName = emp.PositionName, overLoadBudget = empTrackModel.IsOverloadBudget, costCenter = costCenter }, JsonRequestBehavior.AllowGet);
        }


        public ActionResult CompensationRequestReport(int id)
        {
            // The filter text is built from the integer id and passed through ViewBag to the
            // shared ReportForRowByFilter view, limiting the report to this one request.
            ViewBag.Filter =string.Format("where [WF_CompensationRequestForADayOfRest].CompensationRequestForADayOfRestId={0}",id);
            if (Request.IsAjaxRequest())
                return PartialView("ReportForRowByFilter");

            return View("ReportForRowByFilter");
        }

        /// <summary>
        /// Copies the connection string, language and current employee code into the notification
        /// model on the request thread. The background thread then reads them from the model,
        /// renders the template and hands the model to the single-argument SendFirebaseNotification
        /// overload.
        /// </summary>
        private void SendFirebaseNotification(CompensationRequestForADayOfRestModel compensationRequestForADayOfRest,
                                                 FirebaseNotificationCommenModel firebaseNotification)
        {
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            var thread = new Thread(t =>
            {
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(compensationRequestForADayOfRest, firebaseNotification);
                SendFirebaseNotification(firebaseNotification);
            });
            thread.IsBackground = true;
            thread.Start();

        }

        /// <summary>
        /// Renders the mobile notification template using only values carried on the notification
        /// model. The template is chosen by notification code and request type, and both the Body
        /// and Arabic_Body are filled from the same fields.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(CompensationRequestForADayOfRestModel compensationRequestForADayOfRest,
                                        FirebaseNotificationCommenModel firebaseNotification)
        {
            var empRepo = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var empModel = empRepo.GetEmpInfoForEmailTemplate(compensationRequestForADayOfRest.EmployeeCode);


            var mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString,
                firebaseNotification.CurrentLanguage);
            var notificationTemplate = mobileNotificationTemplateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            var currentEmployeeModel = empRepo.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());

            var emailFields = GetTemplateFields(firebaseNotification.SignatureLink, compensationRequestForADayOfRest, firebaseNotification.MailingList, currentEmployeeModel, empModel);

            notificationTemplate.Body = notificationTemplate.Body.RazorParse(emailFields);
            notificationTemplate.Arabic_Body = notificationTemplate.Arabic_Body.RazorParse(emailFields);
            return notificationTemplate;

        }

        /// <summary>
        /// Collects the values the email and mobile templates insert. When there is more than one
        /// recipient, the receiver name becomes a fixed all-recipients text pair. With exactly one
        /// recipient it becomes that person's names, and with none it is empty.
        /// </summary>
        private CompensationRequestDayFields GetTemplateFields(string signatureLink,
                                    CompensationRequestForADayOfRestModel compensationRequestForADayOfRest,
                                    List<EmployeeModel> lstReceiverUser, EmployeeModel currentEmployee, EmployeeModel employee)
        {


            string receiverUserNameAr;
            string receiverUserNameEn;
            if (lstReceiverUser.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                if (lstReceiverUser.Count == 1)
                {
                    receiverUserNameAr = lstReceiverUser[0].Arabic_Name;
                    receiverUserNameEn = lstReceiverUser[0].English_Name;
                }
                else
                {
                    receiverUserNameAr = string.Empty;
                    receiverUserNameEn = string.Empty;
                }
            }

            // The request date is formatted as yyyy-MM-dd, and the signatory fields are empty
            // strings when the current employee is null.
            var emailFields = new CompensationRequestDayFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = compensationRequestForADayOfRest.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };

            return emailFields;

        }
    }
}
