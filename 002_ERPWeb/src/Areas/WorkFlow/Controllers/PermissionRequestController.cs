/*
 * Handles time-permission requests in the workflow area: listing, viewing, creating or editing
 * them for one employee or a comma-separated batch, validating, deleting and cancelling them,
 * building report filters, and looking up an employee's permission times. A new request normally
 * goes through three steps. First the GET Save form, then ValidatePermissionRequest, then the POST
 * Save. The POST Save works inside one TransactionScope: SavePermissionRequest writes each request
 * row and SaveRequestSignatures writes its approval rows, then attachments are stored and emails
 * sent before the commit. Mobile push notifications, StartWorkFlowHub and audit logging run only
 * after the scope closes; push and audit work run on background threads that get connection
 * strings and user data captured beforehand. Every public action except the report and time-lookup
 * ones checks a privilege first and answers with the UnAuthorized view when it is missing.
 */
using BLL.Common;
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using BLL.Logging;
using Models.Logging;
using SSTArchitectureBase.ExtensionMethods;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Holds no instance state besides the two constants, so each action builds fresh repositories
    /// from ConnectionString and CurrentLanguage. Helpers such as CheckAuthorization,
    /// GetClientDateTime, SaveRequestFile, DeleteRequestFile, SendRequestNotification,
    /// GetSignatureLink and LogAsync are not declared in this class and come through its base class
    /// chain.
    /// </summary>
    public class PermissionRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// Fixes the request type this controller serves; its int form is what repository lookups,
        /// attachment folder names and signature links receive below.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PermissionRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        #region Permission Request

        [Audit]
        public ActionResult Index()
        {
            // The list privilege gates this page and also the details and signatures views.
            if (!CheckAuthorization((int)WorkFlowPrivileges.TimePermissionRequestList))
                return View("Security/UnAuthorized");
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Print settings for this request type go into ViewBag for the page to use.
            ViewBag.RequestTypeRepoPrint = requestTypeRepository.GetRequestTypeRepoPrint(RequestTypeInt);
            return View();
        }

        public ActionResult PermissionRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
            // Any user id posted by the grid is overwritten with the signed-in user's code, so the
            // query is always scoped to the current user whatever the search form sends.
            searchModel.SrchUserId = CurrentUser.UserCode;
            PermissionRequestRepository permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
            // Kendo's paging and sorting request is turned into the repository's paging form; the
            // repository returns one page of Items plus the overall Count that the grid pager
            // needs.
            var model = permissionRequestRepository.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));
            var result = new DataSourceResult()
            {
                Data = model.Items,
                Total = model.Count
            };
            // AllowGet is needed because MVC's Json refuses GET requests by default and the grid
            // may read with GET.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Details(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.TimePermissionRequestList))
                return View("Security/UnAuthorized");
            PermissionRequestRepository permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
            // Details carry the status, approvals and creator fields used by the ownership check
            // and the view.
            var model = permissionRequestRepository.GetDetailsById(id);
            // Even with the list privilege, a user sees only requests he added, his own, or those
            // of employees assigned to him; a request that is not found is not refused by this
            // check.
            if (IsOthersRequest(model))
                return View("Security/UnAuthorized");
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Employee header data for the view; AJAX loads get the partial, normal navigation the
            // full page.
            ViewBag.EmployeeModel = employeeRepository.GetEmployeeInfo(model.EmployeeId);
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        public ActionResult PermissionRequestSignatures(long id)
        {
            // The request is loaded here only to run the ownership check before its approval rows
            // are listed.
            if (!CheckAuthorization((int)WorkFlowPrivileges.TimePermissionRequestList) || IsOthersRequest(new PermissionRequestRepository(ConnectionString, CurrentLanguage).GetById(id)))
                return View("Security/UnAuthorized");
            PermissionRequestSignatureRepository permissionRequestSignatureRepository =
                new PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Returns every signature row of the request.
            var model = permissionRequestSignatureRepository.GetAllByPermissionRequest(id);
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>A request neither added by the user nor made for his own employee or one of his employees.</summary>
        private bool IsOthersRequest(PermissionRequestModel request) => request != null && request.AddBy != CurrentUser.UserCode
            && request.EmployeeId != CurrentUser.EmployeeCode && !CurrentUser.UserEmployeesFullOption.Contains(request.EmployeeId);

        /// <summary>
        /// Builds the add or edit form: a value in id selects edit, addEmployees swaps in the
        /// multi-employee partial, and permissionTypeCode preselects the type when the form is
        /// opened from a vacation. Edit needs the edit privilege and add needs the add privilege.
        /// </summary>
        public ActionResult Save(long? id, bool addEmployees = false, byte? permissionTypeCode = null)
        {
            WorkFlowPrivileges wfPrivilege = id.HasValue ? WorkFlowPrivileges.TimePermissionRequestEdit : WorkFlowPrivileges.TimePermissionRequestAdd;
            if (!CheckAuthorization((int)wfPrivilege))
                return View("Security/UnAuthorized");
            // Defaults use the client's local time from GetClientDateTime, so the proposed date
            // and times match what the user sees.
            var clientTime = GetClientDateTime(DateTime.UtcNow);
            PermissionRequestModel model;
            PermissionRequestRepository permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                model = permissionRequestRepository.GetById(id.Value);
                model.LastChangeBy = CurrentUser.UserCode;
                model.ChangeDate = clientTime;
                PermissionRequestModel details = permissionRequestRepository.GetDetailsById(id.Value);
                // The form still opens but is locked once anyone has signed, the status has left
                // Pending, or the viewer is not the creator; ValidatePermissionRequest refuses a
                // submit on the same three conditions.
                if (details.HaveAnyApproval || details.MainType != (int)RequestStatus.Pending || details.AddBy != CurrentUser.UserCode)
                {
                    model.CantEdit = true;
                }
            }
            else
            {
                // A new request starts pending at both department and HR level, dated today in
                // Gregorian and Hijri, with a zero-length range at the current time, for the
                // user's own employee, or employee 0 when the user has no employee code.
                model = new PermissionRequestModel
                {
                    PermissionsDate = clientTime.Date,
                    PermissionsDateHijri = DateUtilities.ConvertDateToHijri(clientTime),
                    MainType = (int)RequestStatus.Pending,
                    DepartmentApproval = (int)AcceptRefuseApproval.Pending,
                    HRApproval = (int)AcceptRefuseApproval.Pending,
                    AddBy = CurrentUser.UserCode,
                    AddDate = clientTime,
                    AddDateHijri = DateUtilities.ConvertDateToHijri(clientTime),
                    TimeFrom = clientTime.TimeOfDay,
                    TimeTo = clientTime.TimeOfDay,
                    EmployeeId = CurrentUser.EmployeeCode.GetValueOrDefault()
                };
                // Users without an employee code get no default track here; for batch saves the
                // track is resolved per employee in the POST Save.
                if (CurrentUser.EmployeeCode != null)
                {
                    EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    // Finds the approval track assigned to this employee for permission requests;
                    // a missing TrackId becomes 0.
                    EmployeeTrackModel employeeTrackModel = employeeTrackRepository.GetEmployeeTrack((int)CurrentUser.EmployeeCode, (int)RequestType.PermissionRequest, false);
                    model.TrackName = employeeTrackModel.TrackName;
                    model.TrackCode = employeeTrackModel.TrackId.GetValueOrDefault();
                }
                // from last vacation
                if (permissionTypeCode != null)
                {
                    model.TimePermissionCode = (byte) permissionTypeCode;
                    // Tells the view the form was opened from a vacation with the type already
                    // chosen.
                    ViewBag.IsFromVacation = true;
                }
                else
                {
                    ViewBag.IsFromVacation = false;
                }
            }
            // The closed year and month bound which months the form offers and the default period
            // year.
            int closingYear = permissionRequestRepository.GetClosingYear();
            int closingMonth = permissionRequestRepository.GetClosingMonth(closingYear);

            if (id.HasValue)
            {
                // On edit a stored Period of 1 or more is the lower bound: Period 4 offers months
                // 4 to 12 whatever month is closed. Period 0 falls back to the closing rule.
                byte minMonth = model.Period;
                if (minMonth > 0)
                {
                    ViewBag.Months = CommonHelper.GetMonths().Where(p => p.LookupCode >= minMonth);
                }
                else
                {
                    // closingMonth 12 means the whole year is closed and every month is offered;
                    // otherwise only later months, so closingMonth 5 offers 6 to 12.
                    ViewBag.Months = closingMonth != 12 ? CommonHelper.GetMonths().Where(p => p.LookupCode > closingMonth) : CommonHelper.GetMonths();
                }
            }
            else
            {
                DateTime today = DateTime.UtcNow;
                // Moves today's month and day into the closing year, clamping the day to that
                // month's length so that day 29 of month 2 becomes 28 when the closing year is not
                // a leap year; the DateTime constructor would throw otherwise.
                DateTime date = new DateTime(closingYear, today.Month, Math.Min(today.Day, DateTime.DaysInMonth(closingYear, today.Month)));
                string hijriDate = DateUtilities.ConvertDateToHijri(date);
                // Reads the first four characters of the converted string as the Hijri year, which
                // needs ConvertDateToHijri to put the year first.
                int hijriYear = Convert.ToInt32(hijriDate.Substring(0, 4));
                if (closingMonth == 12)
                {
                    // When the closing year is fully closed the default period year moves one
                    // ahead, in Hijri or Gregorian per the branch setting; otherwise it is the
                    // closing year itself.
                    model.PYear = AppBranchProperties.IsHijri ? Convert.ToInt16(hijriYear + 1) : Convert.ToInt16(closingYear + 1);
                    ViewBag.Months = CommonHelper.GetMonths();
                }
                else
                {
                    model.PYear = AppBranchProperties.IsHijri ? Convert.ToInt16(hijriYear) : Convert.ToInt16(closingYear);
                    ViewBag.Months = CommonHelper.GetMonths().Where(p => p.LookupCode > closingMonth);
                }
            }

            // Both partials receive the same model; only the view differs.
            if (addEmployees)
                return PartialView("AddPermissionEmployees", model);
            return PartialView(model);
        }

        /// <summary>
        /// Runs the business checks for an add or edit before the real save. It returns JSON with
        /// Value false and a message at the first failure, or Value true and Text 0 once every
        /// employee passes. Each repository check returns true when its rule is broken, so isValid
        /// true means reject; the hiring-month check uses the opposite sense.
        /// </summary>
        [HttpPost]
        public ActionResult ValidatePermissionRequest(PermissionRequestModel permissionRequest)
        {
            // Uses the validate privilege, the same one the POST Save demands.
            if (!CheckAuthorization((int)WorkFlowPrivileges.TimePermissionRequestValidate))
                return View("Security/UnAuthorized");
            List<int> employees = new List<int>();
            // EmployeeCodes is a comma-separated batch such as "12,15,30"; each entry must parse
            // as an int or int.Parse throws, and with no list only the single EmployeeId is
            // checked.
            if (!string.IsNullOrEmpty(permissionRequest.EmployeeCodes))
                employees = permissionRequest.EmployeeCodes.Split(',').Select(int.Parse).ToList();
            else
                employees.Add(permissionRequest.EmployeeId);
            CombinedVacationsRequestRepository combinedVacationsRequestRepository = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            foreach (int employee in employees)
            {
                // The same posted model is reused for every employee by overwriting EmployeeId, so
                // each later check sees the current employee, and most error texts are prefixed
                // with that code.
                permissionRequest.EmployeeId = employee;
                // A fresh repository per employee, disposed at the end of each pass.
                using (PermissionRequestRepository permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage))
                {
                    bool isValid;

                    //Validate Edit
                    if (permissionRequest.PermissionRequestId != null)
                    {
                        // Edits are refused on the same three conditions that set CantEdit in the
                        // GET Save.
                        PermissionRequestModel details = permissionRequestRepository.GetDetailsById((long)permissionRequest.PermissionRequestId);
                        if (details.HaveAnyApproval || details.MainType != (int)RequestStatus.Pending || details.AddBy != CurrentUser.UserCode)
                            return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + WFCommonRes.MsgCantEditRequestHaveAction });
                    }

                    //Get Employee Permission Request
                    List<PermissionRequestModel> permissionRequests = permissionRequestRepository.GetEmployeePermissionRequests(permissionRequest.EmployeeId);

                    //Check duplicate permission requests
                    isValid = permissionRequestRepository.CheckDuplicatePermissionRequest(permissionRequest, permissionRequests);
                    // The employee's existing requests, loaded once above, are shared by the
                    // overlap check, the daily and monthly count checks and the flexible-minutes
                    // check.
                    if (isValid)
                        return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + PermissionRequestRes.MsgEmployeeHaveOverlappedRequests });

                    //Check Max Permission Requests Per Day
                    isValid = permissionRequestRepository.CheckMaxPermissionRequestsPerDay(permissionRequest, permissionRequests);
                    // A true result means the day already holds the allowed number of requests.
                    if (isValid)
                        return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + PermissionRequestRes.MsgMaxPermissionRequestsPerDay });

                    //Check Max Permission Requests Per Month
                    int maxRequestsPerMonth;
                    isValid = permissionRequestRepository.CheckMaxPermissionRequestsPerMonth(permissionRequest, permissionRequests, out maxRequestsPerMonth);
                    // The monthly count check uses the same loaded request list as the daily one.
                    if (isValid)
                        return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + PermissionRequestRes.MsgMaxPermissionRequestsPerMonth });

                    //Check employee have Vacation between from date and to date
                    isValid = combinedVacationsRequestRepository.CheckEmpHaveVacationRequestInDate(permissionRequest.PermissionsDate, permissionRequest.PermissionsDate, employee);
                    // The vacation check gets the permission date as both start and end, so only
                    // vacations covering that one day conflict.
                    if (isValid)
                        return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + PermissionRequestRes.MsgHaveConflictWithVacation });

                    //Check Max Minutes Against Permission Time Sum Request
                    int calcMinutes = Convert.ToInt32(CommonHelper.GetConfigParameter("WFPermissionCalcMinute").ConfigValue);
                    // Both settings are read from configuration on every pass of the loop.
                    bool enabledFlexibleMaxMinMinute = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFPermissionFlexibleMaxMinMinute").ConfigValue);

                    // Max and min checks run for the fixed-max option, and for the flexible option
                    // only when WFPermissionFlexibleMaxMinMinute is on; the flexible check below
                    // runs for the flexible option regardless of that flag, so with both set all
                    // three checks apply.
                    if (calcMinutes == (int)PermissionCalcMinuteOption.WithMaxMinutes || (calcMinutes == (int)PermissionCalcMinuteOption.WithFlexibleMaxAndMin && enabledFlexibleMaxMinMinute) )
                    {
                        int permMinutes = 0;
                        // permMinutes is passed by ref and comes back as the limit that the
                        // message formats in.
                        isValid = permissionRequestRepository.CheckMaxMinutesForPermissionRequest(permissionRequest, ref permMinutes);
                        if (isValid)
                        {
                            string msgAlert = string.Format(PermissionRequestRes.MsgMaxMinutesForPermissionRequest, permMinutes);
                            return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + msgAlert });
                        }

                        // The same ref variable is reused for the minimum check, which sets it to
                        // its own limit.
                        isValid = permissionRequestRepository.CheckMinMinutesForPermissionRequest(permissionRequest, ref permMinutes);
                        if (isValid)
                        {
                            string msgAlert = string.Format(PermissionRequestRes.MsgMinMinutesForPermissionRequest, permMinutes);
                            return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + msgAlert });
                        }
                    }

                    // Check Flexible Max Minutes Against Permission Time Sum Request
                    if (calcMinutes == (int)PermissionCalcMinuteOption.WithFlexibleMaxAndMin)
                    {
                        int maxAllowedMinutes = 0;
                        // Unlike the fixed checks, the flexible one also weighs the employee's
                        // other requests loaded above, and reports its allowed maximum through
                        // maxAllowedMinutes.
                        isValid = permissionRequestRepository.CheckFlexibleMinutesForPermissionRequest(permissionRequest, permissionRequests, ref maxAllowedMinutes);
                        if (isValid)
                        {
                            string msgAlert = string.Format(PermissionRequestRes.MsgMaxMinutesForPermissionRequest, maxAllowedMinutes);
                            return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + msgAlert });
                        }
                    }
                    
                    //Check if Employee Hiring From Month Valid
                    int? hiringFromMonth = null;
                    // Here false means invalid; the out value is formatted into the message as the
                    // required month count.
                    bool checkEmployeeHiringMonths = permissionRequestRepository.CheckEmployeeHiringFromMonths(permissionRequest, out hiringFromMonth);
                    if (!checkEmployeeHiringMonths)
                        return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + string.Format(PermissionRequestRes.MsgHiringFromMonthsNotValid, hiringFromMonth) });

                    //Check if employee had adequate balance in month
                    bool vacCheckCalculationWays = Convert.ToBoolean(CommonHelper.GetConfigParameter("VacCheckCalculationWays").ConfigValue);
                    int vacBalanceCalcPeriod = Convert.ToInt32(CommonHelper.GetConfigParameter("VacBalanceCalcPeriod").ConfigValue);
                    int? vacationAffectionCode = permissionRequestRepository.GetVacationAffectionCode(permissionRequest.TimePermissionCode);
                    // The balance check runs only when the permission type counts against vacation
                    // days (Allow), VacCheckCalculationWays is on and the balance period is the
                    // current year; a null affection code never equals Allow, so it skips the
                    // check.
                    if (vacationAffectionCode == (int)VacationAffectionDays.Allow && vacCheckCalculationWays && vacBalanceCalcPeriod == (int)VacationBalanceCalcPeriodOptions.InCurrentYear)
                    {
                        VacationDueRepository vacationDueRepository = new VacationDueRepository(ConnectionString, CurrentLanguage);
                        int vacationBalanceSource = Convert.ToInt32(CommonHelper.GetConfigParameter("WFVacationBalanceSource").ConfigValue);
                        // The cast is sound here because the code equalled an enum value above;
                        // the employee's month must still have balance for the permission date.
                        bool catCheckBalance = vacationDueRepository.CheckVacationMonthHaveBalance(permissionRequest.EmployeeId, permissionRequest.PermissionsDate, (byte)vacationAffectionCode);
                        if (!catCheckBalance)
                            return Json(new { Value = false, Text = $"{permissionRequest.EmployeeId} : " + PermissionRequestRes.MsgEmployeeNotHavePermissionBalanceInThisMonth });
                    }
                    //validate Date
                    if (!CheckAuthorization((int)WorkFlowPrivileges.AcceptRefuseRequestWithoutDateValidation))
                    {
                        // Users with the date-validation privilege skip this; others have the
                        // permission date checked against the server's local date, not the client
                        // time used in the form, under the time-permission rule passed as the
                        // third argument.
                        var requestDate = permissionRequest.PermissionsDate.Date;
                        var toDateComparedWith = DateTime.Now.Date;
                        int day = (int)RequestTypeList.TimePermission;
                        RequestTypeRepository requestTypeRepository =
                            new RequestTypeRepository(ConnectionString, CurrentLanguage);

                        //Request From Date Must Be <= ToDay Date
                        bool requestDateIsValid =
                            requestTypeRepository.RequestDateIsValid(requestDate, toDateComparedWith,
                                day);
                        if (!requestDateIsValid)
                        {
                            var errorMsg = WFCommonRes.MsgRequestDateNotValid;
                            // This message, unlike the others in the loop, carries no employee
                            // prefix.
                            return Json(new { Value = false, Text = errorMsg });
                        }
                    }
                }
            }
            // Text 0 marks success for the caller.
            return Json(new { Value = true, Text = 0 });
        }

        /// <summary>
        /// Saves one request, or one per employee in a batch, as a single unit. Any return before
        /// scope.Complete leaves the TransactionScope uncommitted, so requests and signatures
        /// already written for earlier employees of the batch roll back along with the failing one.
        /// </summary>
        [HttpPost]
        public ActionResult Save(PermissionRequestModel permissionRequest)
        {
            // Saving demands the validate privilege rather than the add or edit privilege the GET
            // form checks.
            if (!CheckAuthorization((int)WorkFlowPrivileges.TimePermissionRequestValidate))
                return View("Security/UnAuthorized");
            string message = string.Empty;
            // A null id means add; the flag is captured before the loop because the loop assigns
            // ids.
            bool isAdd = permissionRequest.PermissionRequestId == null;
            PermissionRequestModel oldEntity = null;

            List<PermissionRequestModel> lstNewEntity = new List<PermissionRequestModel>();

            // For edits with auditing on, the stored row is read before any change so the log can
            // pair old and new values.
            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                PermissionRequestRepository temp = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
                oldEntity = temp.GetByIdForLog(permissionRequest.PermissionRequestId.Value);
            }

            List<EmployeeSendEmailModel> lstMailingListEmployees = new List<EmployeeSendEmailModel>();
            List<int> userIdz = new List<int>();
            bool result = false;
            bool isMultiEmployee = false;
            int index = 0;
            // Batch mode takes the comma-separated codes, each parsed with int.Parse outside the
            // try below; a single request uses EmployeeId as posted.
            if (!string.IsNullOrEmpty(permissionRequest.EmployeeCodes))
            {
                isMultiEmployee = true;
                userIdz = permissionRequest.EmployeeCodes.Split(',').Select(int.Parse).ToList();
            }
            else
            {
                userIdz.Add(permissionRequest.EmployeeId);
            }

           // Unless the type equals the code in WFPermissionMissionNo, the posted year and period
           // are replaced with the year and month of AddDate; that one type keeps what the form
           // sent.
           int permissionType = Convert.ToInt32(CommonHelper.GetConfigParameter("WFPermissionMissionNo").ConfigValue);
            if (permissionType != permissionRequest.TimePermissionCode)
            {
                permissionRequest.PYear = (short)permissionRequest.AddDate.Year;
                permissionRequest.Period = (byte)permissionRequest.AddDate.Month;

            }

            // The request type settings decide below whether the success message mentions email
            // and whether mobile notices go out.
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
            List<int> lstUserIdz = new List<int>();
            List<PermissionRequestModel> newPermissions = new List<PermissionRequestModel>();
            // Required joins an ambient transaction or starts one; nothing done inside is
            // committed unless scope.Complete runs below.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
            {
                EmployeeTrackRepository employeeTrackRepository =
                            new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                try
                {
                    foreach (var employeeCode in userIdz)
                    {
                        List<EmployeeModel> mailingListEmployees = new List<EmployeeModel>();
                        if (isMultiEmployee)
                        {
                            // In a batch add, clearing the id makes SavePermissionRequest insert a
                            // new row for each employee instead of editing the one just added.
                            if(isAdd)
                                permissionRequest.PermissionRequestId = null;
                            permissionRequest.EmployeeId = employeeCode;
                            // Each batch employee gets his own track; a single request keeps the
                            // track the form sent.
                            EmployeeTrackModel employeeTrackModel =
                                employeeTrackRepository.GetEmployeeTrack(employeeCode,
                                    (int)RequestType.PermissionRequest, false);
                            permissionRequest.TrackCode = employeeTrackModel.TrackId.GetValueOrDefault();
                            permissionRequest.TrackName = employeeTrackModel.TrackName;
                            // An employee without a track aborts the whole batch and rolls back
                            // the employees already saved.
                            if (permissionRequest.TrackCode == 0)
                            {
                                message = string.Format(PermissionRequestRes.MsgEmployeeDontHavetrack, employeeCode);
                                return Json(new { Value = false, Text = message });
                            }
                        }
                        // Adds or edits the row; on add the new id is written back into
                        // permissionRequest, which the signature rows, attachment path and notices
                        // then use.
                        result = SavePermissionRequest(permissionRequest, ref message);
                        // The failure message names the employee code that failed.
                        if (!result)
                            return Json(new { Value = result, Text = message + "(" + WFCommonRes.EmployeeCodeLabel + ":" + employeeCode.ToString() + ")" });

                        //save Permission Request Signatures
                        if (result)
                        {
                            // Builds the approval rows and fills mailingListEmployees and
                            // lstUserIdz; the method assigns a new list to lstUserIdz when it
                            // writes rows, so each collected entry keeps the list from its own
                            // pass.
                            result = SaveRequestSignatures(permissionRequest, isAdd, ref message, ref mailingListEmployees, ref lstUserIdz);
                        }
                        if (result)
                        {
                            // Records per employee the recipients, the new request id and the user
                            // ids to notify, because permissionRequest is overwritten on the next
                            // pass.
                            EmployeeSendEmailModel employeeSendEmailModel = new EmployeeSendEmailModel();
                            employeeSendEmailModel.EmployeeCode = permissionRequest.EmployeeId;
                            employeeSendEmailModel.ToMailingList = mailingListEmployees;
                            employeeSendEmailModel.RequestId = permissionRequest.PermissionRequestId.GetValueOrDefault();
                            employeeSendEmailModel.UserIdz = lstUserIdz;
                            lstMailingListEmployees.Add(employeeSendEmailModel);
                            if (AppSettings.AuditingDataEnabled)
                            {
                                PermissionRequestRepository temp = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
                                // The audit copy is read inside the transaction, before commit.
                                PermissionRequestModel newEntity = temp.GetByIdForLog(permissionRequest.PermissionRequestId.GetValueOrDefault());
                                lstNewEntity.Add(newEntity);
                            }
                            // Keeps the saved request for the mobile notices sent after commit.
                            newPermissions.Add(new PermissionRequestRepository(ConnectionString, CurrentLanguage).GetById(permissionRequest.PermissionRequestId.GetValueOrDefault()));
                        }
                    }
                    // Reached with result true only when every employee succeeded, since each
                    // failure returns early.
                    if (result)
                    {
                        foreach (var employeeCode in userIdz)
                        {
                            // Looks up each employee's entry by code; the first loop added one per
                            // employee.
                            EmployeeSendEmailModel mailingListEmployee =
                                lstMailingListEmployees.FirstOrDefault(x => x.EmployeeCode == employeeCode);
                            var mailingListEmails = mailingListEmployee.ToMailingList;
                         // Restores id and employee into the shared model so the attachment path,
                         // email template and notice refer to this employee's request.
                         permissionRequest.PermissionRequestId = mailingListEmployee.RequestId;
                            permissionRequest.EmployeeId = mailingListEmployee.EmployeeCode;
                            index++;
                            // Every employee but the last passes copyFile true: with three
                            // employees the flags are true, true, false.
                            bool copyFile = index != userIdz.Count;
                            // A failed file save returns before Complete, undoing every row
                            // written in this call.
                            bool successful = SaveAttachment(permissionRequest, copyFile);
                            if (!successful)
                                return Json(new { Value = false, Text = ValidationMessageRes.FileNotSaved });
                            //Prepare Email info and Send
                            EmailTemplateModel emailTemplateModel =
                                GetEmailTemplateForRequest(permissionRequest,
                                    EmailTemplateCodes.PermissionRequestFirstApproval, mailingListEmails);
                            // Emails are prepared and sent per employee while the transaction is
                            // still open.
                            SendRequestNotification(requestTypeModel, RequestType.PermissionRequest, permissionRequest.TrackCode, mailingListEmails, emailTemplateModel: emailTemplateModel, requestId: permissionRequest.PermissionRequestId.GetValueOrDefault());
                        }
                        
                        if (requestTypeModel.SendEmailNotification)
                            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
                        else
                            message = ValidationMessageRes.SaveSuccess;
                    }
                    if (result)
                    {
                        scope.Complete();
                    }
                }
                catch (Exception)
                {
                    // Any exception skips Complete, so disposing the scope rolls everything back.
                    return Json(new { Value = false, Text = ValidationMessageRes.GeneralError });
                }
            }
            // Runs after the scope closes; every new entity is paired with the same oldEntity,
            // which is null on add and so logs inserts.
            if (AppSettings.AuditingDataEnabled)
                  lstNewEntity.ForEach(newEntity => LogDataSave(newEntity, oldEntity));
            // The non-short-circuit & evaluates both flags; push notices and StartWorkFlowHub run
            // only for successful adds, not edits.
            if (result & isAdd)
            {
                //Send Notification
                if (requestTypeModel.IsMobile)
                {
                    SecurityRepository securityRepo = new SecurityRepository(ConnectionString, CurrentLanguage);
                    PermissionRequestSignatureRepository permissionSignatureRepository = new PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    foreach (var employeeCode in userIdz)
                    {
                        {
                            EmployeeSendEmailModel mailingListEmployee =
                                lstMailingListEmployees.FirstOrDefault(x => x.EmployeeCode == employeeCode);
                            // Matches the saved request by the id recorded for this employee.
                            PermissionRequestModel permissionRequestForNotification = newPermissions.FirstOrDefault(p => p.PermissionRequestId == mailingListEmployee.RequestId);
                            // The first-step signature id goes into the push payload, with
                            // StepNumber fixed at 1.
                            var signatureIdFirtsStep = permissionSignatureRepository.GetSignatureIdForNotificationFirstSign(permissionRequestForNotification.PermissionRequestId.GetValueOrDefault());
                            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel()
                            {
                                UserIdz = mailingListEmployee.UserIdz,
                                RequestType = (int)RequestType.PermissionRequest,
                                TrackCode = permissionRequestForNotification.TrackCode,
                                MailingList = mailingListEmployee.ToMailingList,
                                NotificationTemplateCode = (int)NotificationTemplateCodes.FirstSignature,
                                SignatureLink = GetSignatureLink((int) RequestType.PermissionRequest,
                                    (double) permissionRequestForNotification.PermissionRequestId.GetValueOrDefault()),
                                FirebaseRequestDataModel = new FirebaseRequestDataModel()
                                {
                                    RequestId = mailingListEmployee.RequestId,
                                    SignatureId = signatureIdFirtsStep,
                                    RequestType = (int)RequestType.PermissionRequest,
                                    StepNumber = 1
                                }
                            };
                            // Keeps only the user ids the security repository returns for mobile
                            // tokens, without duplicates; no push is sent when none remain.
                            firebaseNotification.UserIdz = securityRepo.GetUsersFromMobileToken(firebaseNotification.UserIdz).Distinct().ToList();
                            if (firebaseNotification.UserIdz.Count != 0)
                                SendFirebaseNotification(permissionRequestForNotification, firebaseNotification);
                        }
                    }
                }
                // Called once after all employees, not per request.
                StartWorkFlowHub(RequestType.PermissionRequest);
            }
            return Json(new { Value = result, Text = message });
        }

        /// <summary>
        /// Stores the uploaded file for one request under the workflow module, a three-digit
        /// request type folder and the id padded to seven digits, so id 42 becomes "0000042";
        /// GetWorkFlowPathAttachment yields the new path and the old file name. With no attachment
        /// path it returns true without doing anything.
        /// </summary>
        private bool SaveAttachment(PermissionRequestModel model, bool copyFile)
        {
            if (!string.IsNullOrEmpty(model.AttachementFilePath))
            {
                string oldFileName;
                string newFilePath = GetWorkFlowPathAttachment(model.AttachementFilePath, (double)model.PermissionRequestId.GetValueOrDefault(), (RequestType)RequestTypeInt, out oldFileName);
                return SaveRequestFile(CommonHelper.WorkFlowModuel, RequestTypeInt.ToString("000"), model.PermissionRequestId.GetValueOrDefault().ToString("0000000"), model.AttachementFilePath, oldFileName, newFilePath, copyFile, false);
            }
            // Reached only with an empty path, so this returns true.
            return string.IsNullOrEmpty(model.AttachementFilePath);
        }

        /// <summary>
        /// Writes one audit record on a background thread, as an insert when oldEntity is null and
        /// an update otherwise, with English and Arabic remarks naming the employee.
        /// </summary>
        private void LogDataSave(PermissionRequestModel newEntity, PermissionRequestModel oldEntity)
        {
            // Request, user code and connection strings are read on the request thread and
            // captured by the delegate for use after the action returns.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread t = new System.Threading.Thread(delegate ()
            {
                var repo = new PermissionRequestRepository(connectionString, CurrentLanguage);
                var logEntity = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting Permission request for Employee {0}", newEntity.EmployeeId) : string.Format("Updating Permission request for Employee {0}", newEntity.EmployeeId),
                    RemarksAr = oldEntity == null ? string.Format("إضافة طلب إذن للموظف {0}", newEntity.EmployeeId) : string.Format("تعديل طلب إذن للموظف {0}", newEntity.EmployeeId),
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, userCode, SystemMenus.TimePermissionRequestList, new List<LoggingModel> { logEntity }, connectionString,
                    loggingConnectionString);
            });

            // A background thread does not keep the process alive at shutdown.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Audits an insert attributed not to the signed-in user but to the security user linked to
        /// the request's employee. The thread reads the request itself and passes its AddDate to
        /// LogAsync; user code 0 is used when no linked user is found.
        /// </summary>
        private void LogDataSaveGeneration(long permissionRequestId)
        {
            var request = HttpContext.Request;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread t = new System.Threading.Thread(delegate ()
            {
                var repo = new PermissionRequestRepository(connectionString, CurrentLanguage);
                var securityUserRepository = new SecurityUserRepository(connectionString, CurrentLanguage);
                // Reads the stored request by id on the background thread.
                var newEntity = repo.GetById(permissionRequestId);
                var userCodeToAudit = securityUserRepository.GetUserCodeByEmployeeCode(newEntity.EmployeeId);

                var logEntity = new LoggingModel
                {
                    NewEntity = newEntity,
                    Remarks =
                        string.Format("Inserting Permission request for Employee {0}", newEntity.EmployeeId),
                    RemarksAr =
                        string.Format("إضافة طلب إذن للموظف {0}", newEntity.EmployeeId),
                    AuditType = AuditTypes.Insert
                };

                LogAsync(request, userCodeToAudit.GetValueOrDefault(), SystemMenus.TimePermissionRequestList, new List<LoggingModel> { logEntity }, connectionString,
                    loggingConnectionString, newEntity.AddDate);
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Edits when the model has an id, else adds it and stores the returned id on the model.
        /// OperationResult at or below zero counts as failure with SaveFailed, and exceptions are
        /// logged and reported as GeneralError, so callers get false with errorMessage set instead
        /// of an exception.
        /// </summary>
        private bool SavePermissionRequest(PermissionRequestModel permissionRequest, ref string errorMessage)
        {
            try
            {
                using (PermissionRequestRepository permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage))
                {
                    if (permissionRequest.PermissionRequestId != null)
                    {
                        permissionRequestRepository.Edit(permissionRequest);
                    }
                    else
                    {
                        // The new id is written back so the caller can attach signatures and files
                        // to it.
                        permissionRequest.PermissionRequestId =
                            permissionRequestRepository.Add(permissionRequest);
                    }
                    // The repository reports its outcome through OperationResult rather than a
                    // return value.
                    if (permissionRequestRepository.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Exception, "Save Permission Request Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Resolves a user name for error messages; a null id is looked up as 0.
        /// </summary>
        private string GetUserName(int? userId)
        {
            //Get User Info
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            var userDto = securityUserRepository.GetById(userId.GetValueOrDefault());
            return userDto.UserName;
        }

        /// <summary>
        /// Resolves, step by step along the employee's track, who must approve, adding each
        /// approver to lstMailAddresses. When adding, or when
        /// WFDeleteSignatureAndAddInRequestModified is on, it also builds
        /// PermissionRequestSignature rows and saves them with one AddRange. After a save userIdz
        /// is replaced with the distinct approver user ids to notify. Returns false with
        /// errorMessage set when a required step has no usable approver; exceptions are logged and
        /// returned as GeneralError.
        /// </summary>
        private bool SaveRequestSignatures(PermissionRequestModel permissionRequest, bool isAdd, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
           
            try
            {
                // When this is false an edit still rebuilds the mailing list but writes no new
                // signature rows.
                bool isModified = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);
                TrackRepository trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                TrackModel track = trackRepository.GetById(permissionRequest.TrackCode);
                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                EmployeeDelegationRepositry employeeDelegationRepositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
                //WF_PermissionRequestSignature
                List<PermissionRequestSignatureModel> permissionRequestSignaturesList = new List<PermissionRequestSignatureModel>();
                //To handle inactive employee / skippable track
                int skipNumber = 0;

                //Ordered Track
                if (track.IsOrdered)
                {
                    // In an ordered track the lowest step number must resolve and is the one set
                    // to action; First throws when the track has no steps.
                    TrackDetailModel trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();
                    // Finds who fills the step's user type, or its fixed user, for this employee.
                    var model = employeeRepository.GetEmployeeByUserType(permissionRequest.EmployeeId,
                    trackDetail.UserTypeId, trackDetail.UserId, "", "");
                    if (model == null || model.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    // A delegation active on AddDate for that approver replaces him both on the
                    // mailing list and as the signing user; a delegate with no user id or an
                    // inactive one stops the save.
                    var delegatorEmployee = employeeDelegationRepositry.GetDelegatorId(permissionRequest.AddDate, model.EmployeeCode,
                    RequestType.PermissionRequest,
                    permissionRequest.EmployeeId);
                    if (delegatorEmployee != null && delegatorEmployee.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    if (delegatorEmployee != null && delegatorEmployee.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserDelegatorNotActive, GetUserName(delegatorEmployee.UserId), trackDetail.UserTypeName);
                        return false;
                    }
                    // The first approver must be active even when a delegate signs in his place,
                    // and the first step is never skipped.
                    if (model.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(model.UserId), trackDetail.UserTypeName);
                        return false;
                    }


                    // In an ordered track only the first approver, or his delegate, is put on the
                    // mailing list.
                    lstMailAddresses.Add(delegatorEmployee ?? model);

                    if (isAdd || isModified)
                    {

                        // The delegate's user id wins when present; a null id becomes 0.
                        int userId = (delegatorEmployee?.UserId ?? model.UserId).GetValueOrDefault();
                        //First Step   
                        permissionRequestSignaturesList.Add(new PermissionRequestSignatureModel
                        {
                            UserId = userId,
                            StepNumber = trackDetail.StepNumber,
                            Turn = (int)RequestTurn.ActionMode,
                            Approved = (int)AcceptRefuseApproval.Pending,
                            PermissionRequestId = permissionRequest.PermissionRequestId.GetValueOrDefault(),
                            UserTypeCode = trackDetail.UserTypeId
                        });

                        // Later steps are stored in postpone mode and are not checked for
                        // delegation.
                        List<TrackDetailModel> otherTrackDetailModel = track.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber).ToList();
                        //Second Step
                        foreach (TrackDetailModel trackDetailModel in otherTrackDetailModel)
                        {
                            EmployeeModel otherUser = employeeRepository.GetEmployeeByUserType(permissionRequest.EmployeeId,
                                trackDetailModel.UserTypeId, trackDetailModel.UserId, "", "");
                            // A step with no resolvable approver, or an inactive one, is skipped
                            // only when Skippable; each skip lowers the number of every later
                            // step, so steps 1, 2, 3 with step 2 skipped are stored as 1 and 2.
                            if (otherUser == null || otherUser.UserId == 0)
                            {
                                if (trackDetailModel.Skippable)
                                {
                                    skipNumber++;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetailModel.UserTypeName);
                                return false;
                            }
                            if (otherUser != null && otherUser.Active == false)
                            {
                                if (trackDetailModel.Skippable)
                                {
                                    skipNumber++;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(otherUser.UserId), trackDetailModel.UserTypeName);
                                return false;
                            }

                            // With IgnoreDuplicateUser on, an approver already in the list is not
                            // added again and skipNumber is left unchanged, so steps 1, 2, 3 where
                            // step 2 repeats step 1's user are stored as 1 and 3.
                            if ((otherUser != null) && (!track.IgnoreDuplicateUser || !permissionRequestSignaturesList.Any(x => x.UserId == otherUser.UserId)))
                            {
                                permissionRequestSignaturesList.Add(new PermissionRequestSignatureModel
                                {
                                    UserId = otherUser.UserId.GetValueOrDefault(),
                                    StepNumber = trackDetailModel.StepNumber - skipNumber,
                                    Approved = (int)AcceptRefuseApproval.Pending,
                                    Turn = (int)RequestTurn.PostponeMode,
                                    PermissionRequestId = permissionRequest.PermissionRequestId.GetValueOrDefault(),
                                    UserTypeCode = trackDetailModel.UserTypeId
                                });
                            }
                        }

                    }
                }
                else //Not Ordered Track
                {
                    // In an unordered track every step is set to action at once and every resolved
                    // approver is emailed.
                    foreach (TrackDetailModel trackDetail in track.WF_TrackDetail)
                    {
                        EmployeeModel userDto = employeeRepository.GetEmployeeByUserType(permissionRequest.EmployeeId,
                        trackDetail.UserTypeId, trackDetail.UserId, "", "");
                        if (userDto == null || userDto.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                skipNumber++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                            return false;
                        }
                        // Delegation is looked up per step; a delegate without a user id is
                        // skipped when the step allows it, and no step in this branch checks
                        // Active.
                        var delegatorEmployee = employeeDelegationRepositry.GetDelegatorId(permissionRequest.AddDate, userDto.EmployeeCode,
                        RequestType.PermissionRequest,
                        permissionRequest.EmployeeId);
                        if (delegatorEmployee != null && delegatorEmployee.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                skipNumber++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                            return false;
                        }

                        lstMailAddresses.Add(delegatorEmployee ?? userDto);
                        if (isAdd || isModified)
                        {
                            // The delegate's user id wins when present; a null id becomes 0.
                            int userId = (delegatorEmployee?.UserId ?? userDto.UserId).GetValueOrDefault();

                            permissionRequestSignaturesList.Add(new PermissionRequestSignatureModel
                            {
                                UserId =userId,
                                StepNumber = trackDetail.StepNumber - skipNumber,
                                Approved = (int)AcceptRefuseApproval.Pending,
                                Turn = (int)RequestTurn.ActionMode,
                                PermissionRequestId = permissionRequest.PermissionRequestId.GetValueOrDefault(),
                                UserTypeCode = trackDetail.UserTypeId
                            });

                        }
                    }
                }


                // No rows are built for an edit with the modify setting off; that path returns
                // true and leaves userIdz unchanged.
                if (permissionRequestSignaturesList.Any())
                {
                    PermissionRequestSignatureRepository permissionRequestSignatureRepository =
                        new PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);

                    permissionRequestSignatureRepository.AddRange(permissionRequestSignaturesList);
                    // WhereIf is passed IsOrdered with a step-1 filter, so for ordered tracks only
                    // first-step approvers are notified; for unordered ones all approvers are.
                    userIdz = permissionRequestSignaturesList.WhereIf(track.IsOrdered, p => p.StepNumber == 1)
                        .Select(x => x.UserId)
                        .Distinct().ToList();
                    // Success depends on the AddRange result, not on how many rows were built.
                    return permissionRequestSignatureRepository.OperationResult > 0;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Exception, "Save Request Signatures Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Builds the email for one request. It loads the employee, the signed-in user's name and
        /// the permission type, and picks the template by code and the employee's level. It then
        /// renders Body and MessageTemplate through Razor with the fields from GetTemplateFields
        /// and strips HTML from the message text. First throws when the request's type code is not
        /// among the permission types.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(PermissionRequestModel permissionRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            string signatureLink = GetSignatureLink(RequestTypeInt, permissionRequest.PermissionRequestId.GetValueOrDefault());

            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = employeeRepository.GetEmpInfoForEmailTemplate(permissionRequest.EmployeeId);
            EmployeeModel currentEmployee = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            LookupRepository repo = new LookupRepository(ConnectionString, CurrentLanguage);
            TimePermissionsTypeModel permissionType = repo.GetPermissionTypes(false)
                .First(a => a.TimePermissionCode == permissionRequest.TimePermissionCode);

            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // A missing employee level is passed as 0.
            EmailTemplateModel emailTemplate = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault(), null);

            PermissionRequestFields permissionRequestFields = GetTemplateFields(signatureLink, permissionRequest, lstMailAddresses, currentEmployee, employee, permissionType);
            emailTemplate.Body = emailTemplate.Body.RazorParse(permissionRequestFields);

            // Only a template that has a message text gets it rendered and turned into plain text.
            if (!string.IsNullOrEmpty(emailTemplate.MessageTemplate))
            {
                emailTemplate.MessageTemplate = emailTemplate.MessageTemplate.RazorParse(permissionRequestFields);
                emailTemplate.MessageTemplate = emailTemplate.MessageTemplate.HTMLStripper();
            }

            // The subject gets a space and the chosen name; a code outside the four cases appends
            // only the space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendItem = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeArabicName:
                        appendItem = employee.Arabic_Name;
                        break;

                    case SubjectAppendItems.EmployeeEnglishName:
                        appendItem = employee.English_Name;
                        break;

                    case SubjectAppendItems.PermissionTypeArabicName:
                        appendItem = permissionRequestFields.PermissionTypeNameAr;
                        break;

                    case SubjectAppendItems.PermissionTypeEnglishName:
                        appendItem = permissionRequestFields.PermissionTypeName;
                        break;
                }
                emailTemplate.Subject += " " + appendItem;
            }
            return emailTemplate;
        }

        /// <summary>
        /// Deletes a request the user added and nobody has signed, removes its attachment folder
        /// after a successful delete, audits it and restarts the workflow hub; the JSON Value
        /// reports the outcome.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.TimePermissionRequestDelete))
                return View("Security/UnAuthorized");
            bool result;
            string message;
            try
            {
                PermissionRequestRepository permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
                var permissionDetails = permissionRequestRepository.GetDetailsById(id);
                // Only signatures and the creator are checked here, not the status.
                if (permissionDetails.HaveAnyApproval || permissionDetails.AddBy != CurrentUser.UserCode)
                {
                    var errorMsg = WFCommonRes.MsgCantDeleteRequestHaveAction;
                    return Json(new {Value = false, Text = errorMsg});
                }

                PermissionRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // Read before the delete so the audit keeps the removed values.
                    oldEntity = permissionRequestRepository.GetByIdForLog(id);
                }

                permissionRequestRepository.Delete(id);
                if (permissionRequestRepository.OperationResult > 0)
                {
                    // Files are removed only after the row delete reports success.
                    DeleteAttachments(permissionDetails);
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
                    LogDataDelete(oldEntity);
                }

            }
            catch (Exception exception)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Exception, "Delete Permission Request Error");
            }
            // The hub call runs outside the try, only on success.
            if (result)
                StartWorkFlowHub(RequestType.PermissionRequest);
            return Json(new { Value = result, Text = message });
        }

        /// <summary>
        /// Removes the stored files by the same type folder and padded id that SaveAttachment used;
        /// a request with no attachment path is left alone.
        /// </summary>
        private void DeleteAttachments(PermissionRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.AttachementFilePath))
            {
                DeleteRequestFile(CommonHelper.WorkFlowModuel, RequestTypeInt.ToString("000"), model.PermissionRequestId.GetValueOrDefault().ToString("0000000"));
            }
        }

        /// <summary>
        /// Audits a delete on a background thread with English and Arabic remarks naming the
        /// employee.
        /// </summary>
        private void LogDataDelete(PermissionRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread t = new System.Threading.Thread(delegate ()
            {
                string logMessage = string.Format("Removing Permission request for Employee {0}", oldEntity.EmployeeId);
                string logMessageAr = string.Format("حذف طلب إذن للموظف {0}", oldEntity.EmployeeId);
                var logEntity = new List<LoggingModel>();
                logEntity.Add(
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = logMessage,
                        RemarksAr = logMessageAr,
                        AuditType = AuditTypes.Delete
                    });

                // A deleted cancellation request also logs, as an update of the request it
                // cancelled, its Closed flag going from true to false.
                if (oldEntity.CancelRequestNumber != null)
                {
                    logEntity.Add(new LoggingModel
                    {
                        OldEntity = new PermissionRequestModel
                        {
                            PermissionRequestId = oldEntity.CancelRequestNumber,
                            Closed = true
                        },
                        NewEntity = new PermissionRequestModel
                        {
                            PermissionRequestId = oldEntity.CancelRequestNumber,
                            Closed = false
                        },
                        Remarks = logMessage,
                        RemarksAr = logMessageAr,
                        AuditType = AuditTypes.Update
                    });
                }

                LogAsync(request, userCode, SystemMenus.TimePermissionRequestList, logEntity, connectionString,
                    loggingConnectionString);
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Cancels a request by inserting a new cancellation request copied from it rather than
        /// changing the original in place; the new row goes through its own approval track. Its
        /// signatures are built as for an add inside a transaction, and after commit the mobile and
        /// email notices use the deleted-by-employee templates and an audit entry is written.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.TimePermissionRequestCancel))
                return View("Security/UnAuthorized");
            bool result;
            string message = string.Empty;
            var clientTime = GetClientDateTime(DateTime.UtcNow);
            List<int> userIdz = new List<int>();
            try
            {
                PermissionRequestRepository permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
                // The loaded model is reused as the new row: its id is cleared and
                // CancelRequestNumber points back to the original.
                PermissionRequestModel permissionRequest = permissionRequestRepository.GetById(id);
                permissionRequest.PermissionRequestId = null;
                permissionRequest.MainType = (int)RequestStatus.Cancelled;
                permissionRequest.Closed = false;
                permissionRequest.CancelRequestNumber = id;
                permissionRequest.AddDate = clientTime;
                permissionRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(clientTime);
                permissionRequest.AddBy = CurrentUser.UserCode;
                permissionRequest.DepartmentApproval = (int)AcceptRefuseApproval.Pending;
                permissionRequest.HRApproval = (int)AcceptRefuseApproval.Pending;
                // The attachment is not carried over to the cancellation request.
                permissionRequest.AttachementFilePath = null;
                List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // CancelPermission returns the new id, which the signatures and notices refer
                    // to.
                    permissionRequest.PermissionRequestId = permissionRequestRepository.CancelPermission(permissionRequest);
                    if (permissionRequestRepository.OperationResult > 0)
                    {
                        // isAdd is passed as true, so signature rows are written whatever the
                        // modify setting says.
                        result = SaveRequestSignatures(permissionRequest, true, ref message, ref lstMailAddresses, ref userIdz);
                    }
                    else
                    {
                        result = false;
                        message = PermissionRequestRes.CancelPermissionFailed;
                    }
                    // Only a saved row plus saved signatures commit; otherwise disposing the scope
                    // rolls back the insert.
                    if (result)
                    {
                        scope.Complete();
                    }
                }
                if (result)
                {
                    //Prepare Email info and Send
                    RequestTypeRepository requestTypeRepository =
                        new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    var requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
                    //Send Notification
                    if (requestTypeModel.IsMobile)
                    {
                        SecurityRepository securityRepo = new SecurityRepository(ConnectionString, CurrentLanguage);
                        PermissionRequestSignatureRepository permissionSignatureRepository = new PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                        // The push payload carries the first-step signature id of the new
                        // cancellation request and a Pending status.
                        var signatureIdFirtsStep = permissionSignatureRepository.GetSignatureIdForNotificationFirstSign(permissionRequest.PermissionRequestId.GetValueOrDefault());
                        FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel()
                        {
                            UserIdz = userIdz,
                            RequestType = (int)RequestType.PermissionRequest,
                            MailingList = lstMailAddresses,
                            NotificationTemplateCode = (int)NotificationTemplateCodes.RequestDeletedByEmployee,
                            SignatureLink = GetSignatureLink((int)RequestType.PermissionRequest,
                                    (double)permissionRequest.PermissionRequestId.GetValueOrDefault()),
                            FirebaseRequestDataModel = new FirebaseRequestDataModel()
                            {
                                RequestId = permissionRequest.PermissionRequestId.GetValueOrDefault(),
                                SignatureId = signatureIdFirtsStep,
                                RequestType = (int)RequestType.PermissionRequest,
                                RequestStatus = (byte)RequestStatus.Pending
                            }
                        };
                        firebaseNotification.UserIdz = securityRepo.GetUsersFromMobileToken(firebaseNotification.UserIdz).Distinct().ToList();
                        if (firebaseNotification.UserIdz.Count != 0)
                            SendFirebaseNotification(permissionRequest, firebaseNotification);
                    }
                    EmailTemplateModel emailTemplateModel =
                        GetEmailTemplateForRequest(permissionRequest, EmailTemplateCodes.PermissionDeletedByEmployee,
                            lstMailAddresses);
                    SendRequestNotification(requestTypeModel, RequestType.PermissionRequest, permissionRequest.TrackCode, lstMailAddresses, emailTemplateModel: emailTemplateModel, requestId: permissionRequest.PermissionRequestId.GetValueOrDefault());

                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    // Both the original id and the new cancellation id are logged.
                    if (AppSettings.AuditingDataEnabled)
                        LogDataCancel(id, permissionRequest.PermissionRequestId.GetValueOrDefault());
                }
            }
            catch (Exception exception)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Exception, "Cancel Permission Request Error");
            }
            if (result)
                StartWorkFlowHub(RequestType.PermissionRequest);
            return Json(new { Value = result, Text = message });
        }

        /// <summary>
        /// Audits a cancellation on a background thread: an update marking the original request's
        /// Closed flag from false to true, and an insert of the new cancellation request read by
        /// its id.
        /// </summary>
        private void LogDataCancel(long permissionRequestId, long permissionRequestIdCancelled)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread t = new System.Threading.Thread(delegate ()
            {
                var repo = new PermissionRequestRepository(connectionString, CurrentLanguage);
                var newEntity = repo.GetByIdForLog(permissionRequestIdCancelled);
                string logMessage = string.Format("Cancelling Permission request for Employee {0}", newEntity.EmployeeId);
                string logMessageAr = string.Format("إلغاء طلب إذن للموظف {0}", newEntity.EmployeeId);

                var logEntity = new List<LoggingModel>();
                logEntity.Add(new LoggingModel
                {
                    OldEntity = new PermissionRequestModel
                    {
                        PermissionRequestId = permissionRequestId,
                        Closed = false
                    },
                    NewEntity = new PermissionRequestModel
                    {
                        PermissionRequestId = permissionRequestId,
                        Closed = true
                    },
                    Remarks = logMessage,
                    RemarksAr = logMessageAr,
                    AuditType = AuditTypes.Update
                });
                logEntity.Add(new LoggingModel
                {
                    Remarks = logMessage,
                    RemarksAr = logMessageAr,
                    AuditType = AuditTypes.Insert,
                    NewEntity = newEntity
                });

                LogAsync(request, userCode, SystemMenus.TimePermissionRequestList, logEntity, connectionString,
                    loggingConnectionString);
            });

            t.IsBackground = true;
            t.Start();
        }

        #endregion Permission Request
        #region Reports

        /// <summary>
        /// Shows the report for one request; with WFDisplayReportByFilter on, the report partial
        /// gets a WHERE clause selecting that id instead of the Report view.
        /// </summary>
        public ActionResult PermissionRequestReportDetails(long id, int permissionTypeId)
        {
            ViewBag.PermissionRequestId = id;
            ViewBag.PermissionTypeId = permissionTypeId;
            bool displayReportFilter = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDisplayReportByFilter").ConfigValue);
            if (displayReportFilter)
            {
                // The id is a long from the request, so the clause holds only digits after the
                // equals sign.
                ViewBag.Filter = $"where [WF_PermissionRequest].PermissionRequestId={id}";
                return PartialView("ReportForRowByFilter");
            }
            if (Request.IsAjaxRequest())
                return PartialView("Report");
            return View("Report");
        }

        public ActionResult PermissionReport(RequestSearch searchModel)
        {
            StringBuilder filter = GetPermissionFilter(searchModel);

            ViewBag.Filter = filter;
            if (Request.IsAjaxRequest())
                return PartialView("PermissionRequestReport", searchModel);
            return View("PermissionRequestReport", searchModel);
        }

        /// <summary>
        /// Builds a SQL WHERE clause as text for the permission report, one condition per line. It
        /// always limits rows to the current user's own employee or employees linked to him in
        /// SecurityUserEmployee, then adds an AND for each search field that is set. Numbers are
        /// inserted directly and dates as quoted MM/dd/yyyy literals.
        /// </summary>
        public StringBuilder GetPermissionFilter(RequestSearch searchModel)
        {
            StringBuilder filter = new StringBuilder();
            // 1=1 lets every later condition begin with AND.
            filter.AppendLine("where 1=1");
            filter.AppendLine($"and( [WF_PermissionRequest].EmployeeId  in (select EmployeeCode from SecurityUser where SecurityUserCode ={CurrentUser.UserCode})"
                              + $"or [WF_PermissionRequest].EmployeeId in(select EmployeeCode from SecurityUserEmployee where SecurityUserCode = {CurrentUser.UserCode}))");

            if (searchModel.SrchEmployeeId.HasValue)
            {
                filter.AppendLine($"And  [WF_PermissionRequest].EmployeeId = {searchModel.SrchEmployeeId}");
            }
            if (searchModel.SrchMainType.HasValue)
            {
                filter.AppendLine($"And MainType = {searchModel.SrchMainType}");
            }

            if (searchModel.SrchFromDate.HasValue)
            {
                filter.AppendLine("AND [WF_PermissionRequest].AddDate >= '" + searchModel.SrchFromDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }

            if (searchModel.SrchToDate.HasValue)
            {
                // The upper add-date bound is the next day and exclusive, so a to-date of day D
                // keeps rows added at any time on D.
                filter.AppendLine("AND [WF_PermissionRequest].AddDate < '" + searchModel.SrchToDate.GetValueOrDefault().AddDays(1).ToString("MM/dd/yyyy") + "'");
            }

            if (searchModel.SrchRequestFromDate.HasValue)
            {
                filter.AppendLine("AND [WF_PermissionRequest].PermissionsDate >= '" + searchModel.SrchRequestFromDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }

            if (searchModel.SrchRequestToDate.HasValue)
            {
                // Permission dates use an inclusive bound on the day itself.
                filter.AppendLine("AND [WF_PermissionRequest].PermissionsDate <= '" + searchModel.SrchRequestToDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }

            if (!string.IsNullOrEmpty(searchModel.SrchSection))
            {
                // Single quotes in the section code are doubled so the value stays inside the SQL
                // string literal.
                filter.AppendLine("AND Employees.SectionCode = '" + searchModel.SrchSection.Replace("'", "''") + "'");
            }

            // The three department flags map to approval values 0, 1 and 2 in the order pending,
            // accepted, refused; each of the seven non-empty combinations adds one clause, and
            // with none checked no department filter is added.
            if (searchModel.DeptPending && !searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                filter.AppendLine("And DepartmentApproval = 0 ");
            }

            if (!searchModel.DeptPending && searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                filter.AppendLine("And DepartmentApproval = 1 ");
            }

            if (!searchModel.DeptPending && !searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                filter.AppendLine("And DepartmentApproval = 2 ");
            }
            if (searchModel.DeptPending && searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                filter.AppendLine("And (DepartmentApproval = 0 or DepartmentApproval = 1)");
            }
            if (!searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                filter.AppendLine("And(DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }
            if (searchModel.DeptPending && !searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                filter.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 2) ");
            }
            if (searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                filter.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }

            if (searchModel.SrcGeneralTypeCode != null)
            {
                // The general type code is a number inserted without quotes.
                filter.AppendLine($"AND GeneralTypes.GeneralTypeCode = {searchModel.SrcGeneralTypeCode}");
            }
            return filter;
        }

        #endregion Reports

        #region Notification Methods

        /// <summary>
        /// Collects the values email and mobile templates are rendered with;
        /// GetEmailTemplateForRequest and GetNotificationFieldForRequest both use it, so a new
        /// field here reaches both.
        /// </summary>
        private PermissionRequestFields GetTemplateFields(string signatureLink, PermissionRequestModel permissionRequest, List<EmployeeModel> lstMailAddresses, EmployeeModel currentEmployee, EmployeeModel employee, TimePermissionsTypeModel permissionType)
        {
            string receiverUserNameAr;
            string receiverUserNameEn;
            // More than one recipient gives the generic Arabic and English "All" pair, exactly one
            // gives that person's names, and none gives empty strings.
            if (lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                receiverUserNameAr = string.Empty;
                receiverUserNameEn = string.Empty;
            }
            // Dates are written as yyyy-MM-dd; the signatory is the signed-in user's employee,
            // blank when not found.
            return new PermissionRequestFields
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
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };
        }
        #endregion

        #region Notification firebase methods
        /// <summary>
        /// Copies the connection string, language and employee code onto the notification model on
        /// the request thread; GetNotificationFieldForRequest then reads them from the model. The
        /// template is built and sent on a background thread through the one-argument
        /// SendFirebaseNotification overload.
        /// </summary>
        private void SendFirebaseNotification(PermissionRequestModel permissionRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;

            // The lookup repository is created on the request thread and used inside the delegate.
            LookupRepository commonRepositry = new LookupRepository(ConnectionString, CurrentLanguage);
            System.Threading.Thread t = new System.Threading.Thread(delegate ()
            {
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(permissionRequest, firebaseNotification, commonRepositry);
                SendFirebaseNotification(firebaseNotification);
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Renders the mobile template chosen by notification code and request type, in English and
        /// Arabic, with the same fields as the email; First throws when the request's type code has
        /// no match.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(PermissionRequestModel permissionRequest, FirebaseNotificationCommenModel firebaseNotification, LookupRepository commonRepository)
        {
            EmployeeRepository employeeRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employee = employeeRepository.GetEmpInfoForEmailTemplate(permissionRequest.EmployeeId);

            MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            MobileNotificationTemplateModel firebaseTemplate = mobileNotificationTemplateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            EmployeeModel currentEmployee = employeeRepository.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());

            TimePermissionsTypeModel permissionType = commonRepository.GetPermissionTypes(false)
               .First(a => a.TimePermissionCode == permissionRequest.TimePermissionCode);

            PermissionRequestFields permissionRequestFields = GetTemplateFields(firebaseNotification.SignatureLink, permissionRequest, firebaseNotification.MailingList, currentEmployee, employee, permissionType);
           
            // Both language bodies are rendered from the same field set.
            firebaseTemplate.Body = firebaseTemplate.Body.RazorParse(permissionRequestFields);
            firebaseTemplate.Arabic_Body = firebaseTemplate.Arabic_Body.RazorParse(permissionRequestFields);
           
            return firebaseTemplate;

        }
        #endregion

        #region Integration Social

        /// <summary>
        /// Returns, for an employee and a date, the repository's list of permission times as JSON;
        /// with either argument missing it returns an empty list without querying.
        /// </summary>
        public JsonResult GetPermissionRequestTime(DateTime? overtimeDate, int? employeecode)
        {
            if (overtimeDate == null || employeecode == null)
                return Json(new List<LookupModel>(), JsonRequestBehavior.AllowGet);

            PermissionRequestRepository repo = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> model = repo.GetPermissionRequestTime((DateTime)overtimeDate, (int)employeecode);
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        #endregion Integration Social
    }
}
