/*
 * Handles the overtime request workflow for the web UI: listing, viewing, creating, editing,
 * deleting and cancelling requests, plus bulk creation from an Excel sheet. A save runs per
 * employee through validation (ValidateOverTime, then OverTimeRequestValidation), storing the row
 * (SaveOverTimeRequest) and building approval signature rows from the employee's track
 * (SaveRequestSignatures or the section-approval variant), inside a TransactionScope that is
 * completed only on success. Many branches depend on configuration read through
 * CommonHelper.GetConfigParameter; chiefly, whether a to-date is shown and whether a final
 * overtime step is required decide whether a date range becomes one request, one request with
 * daily detail rows, or one request per day. After commit, emails, push notifications and audit
 * logs are sent, the last two on background threads. The Excel upload keeps its per-row errors in
 * TempData and its progress counters in Session, so separate polling actions can read them.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

using System.Text;
using System.Transactions;
using BLL.Common;
using BLL.Dashboard;
using BLL.Logging;
using BLL.Personal;
using BLL.WorkFlow;
using BLL.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Dashboard;
using Models.Logging;
using Models.Personal;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;
using SSTArchitectureBase.ExtensionMethods;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using BLL.Recruitment;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using ERPWeb.Hubs;
using Models.Training;
using BLL.Archive;
using OfficeOpenXml;
using DAL.Base45;



namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class OverTimeRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The request type this controller works on, kept both as the enum value and as its
        /// integer.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.OverTimeRequest;
        private const int RequestTypeInt = ((int)RequestType.OverTimeRequest);

        /// <summary>
        /// Upload validation errors keyed by "employeeCode_requestDate", kept in TempData so
        /// OverTimeRequestExcelErrorMsg_Read can show them on a later request. The getter uses
        /// Peek, so reading does not mark the entry for removal. When nothing is stored, it returns
        /// a fresh dictionary that is not saved until the setter runs. Callers that change the list
        /// must assign it back, as AddUploadErrorsForEmp does.
        /// </summary>
        private Dictionary<string, OverTimeRequestEmployeeErrorModel> OverTimeRequestExcelErrorLst
        {
            get
            {
                return (TempData.Peek("OverTimeRequestExcelErrorLst") as Dictionary<string, OverTimeRequestEmployeeErrorModel>) ?? new Dictionary<string, OverTimeRequestEmployeeErrorModel>();
            }
            set { TempData["OverTimeRequestExcelErrorLst"] = value; }
        }

        #region Actions

        /// <summary>
        /// Shows the overtime list page to users with the view privilege; anyone else gets the
        /// UnAuthorized view.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.OverTimeRequestView))
                return View(UnAuthorized);
            // The boolean config WF_WorkingByAllowanceTypeMoneyAndBalance is handed to
            // GetOverTimeAllowanceType, whose result fills ViewBag.OvertimeEffect for the page; a
            // value Convert.ToBoolean cannot read throws.
            var OverTimeMidleFinalRounding = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);
            ViewBag.OvertimeEffect = Helper.CommonHelper.GetOverTimeAllowanceType(OverTimeMidleFinalRounding);
            return View();
        }

        /// <summary>
        /// Kendo grid data source for the list page. Setting MaxProgressBar and ValueProgressBar to
        /// 0 clears progress left over from an earlier Excel upload, so GetProgressBarData starts
        /// from zero next time.
        /// </summary>
        public ActionResult OverTimeRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
            Session["MaxProgressBar"] = 0;
            Session["ValueProgressBar"] = 0;
            // The search is always tied to the signed-in user's code, replacing any SrchUserId
            // sent by the client. The Kendo request's paging and sorting are converted to the
            // repository's paging form.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var overTimeFinalRequired = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFOverTimeFinalRequired").ConfigValue);

            var overTimeRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            // GetAll receives the search, the paging and the WFOverTimeFinalRequired flag; its
            // Items and Count become the grid's Data and Total, and the JSON is allowed over GET.
            var data = overTimeRepository.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request), overTimeFinalRequired);

            DataSourceResult result = new DataSourceResult
            {
                Data = data.Items,
                Total = data.Count
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Shows one request's details: a partial view for Ajax calls and a full page otherwise.
        /// The two signature actions below follow the same pattern.
        /// </summary>
        public ActionResult Details(long id)
        {
            var overTimeRequestrepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            var model = overTimeRequestrepository.GetDetailsById(id);

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        /// <summary>
        /// Lists the approval signatures recorded for request id, with the same Ajax-or-full-page
        /// choice as Details.
        /// </summary>
        public ActionResult OverTimeRequestSignatures(long id)
        {
            var overTimeRequestSignatureRepository = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var model = overTimeRequestSignatureRepository.GetAllByOverTimeRequest(id);

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }
        /// <summary>
        /// Lists the signatures of the final approval stage for request id. The view name is given
        /// explicitly, so both result kinds render OverTimeRequestFinalSignatures.
        /// </summary>
        public ActionResult OverTimeRequestFinalSignatures(long id)
        {
            var overTimeRequestSignatureRepository = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var model = overTimeRequestSignatureRepository.GetAllByOverTimeRequestFinal(id);

            if (Request.IsAjaxRequest())
                return PartialView("OverTimeRequestFinalSignatures", model);
            return View("OverTimeRequestFinalSignatures", model);
        }
        /// <summary>
        /// Builds the create or edit form. An id means edit and needs the update privilege; no id
        /// means a new request and needs the add privilege. addEmployees renders
        /// AddOverTimeEmployees over the same prepared model instead of the default partial.
        /// </summary>
        public ActionResult Save(long? id, bool addEmployees = false)
        {
            //First Check the privalges
            var privilege = id.HasValue ? WorkFlowPrivileges.OverTimeRequestUpdate : WorkFlowPrivileges.OverTimeRequestAdd;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);
            // The allowed window runs from day WFStartPeriodTransaction of the closing month to
            // the day before that same day one month later. E.g. start day 26 with March as
            // closing month gives 26 March to 25 April, and start day 1 gives the whole month. A
            // start day past the closing month's length makes the DateTime constructor throw.
            var startPeriod = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var overtimeTypeRepository = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
            int closingYear = overtimeTypeRepository.GetClosingYear();
            int closingMonth = overtimeTypeRepository.GetClosingMonth(closingYear);
            ViewBag.MinDatea = new DateTime(closingYear, closingMonth, startPeriod).Date;

            ViewBag.MaxDatea = new DateTime(closingYear, closingMonth, startPeriod).AddMonths(1).AddDays(-1).Date;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            OverTimeRequestModel overTimeRequest;
            var overTimeRequestRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                overTimeRequest = overTimeRequestRepository.GetById(id.Value);
                var entity = overTimeRequestRepository.GetDetailsById(id.Value);
                // Editing is locked when any approver has acted, the status is no longer Pending,
                // or another user created the request. The POST Save repeats this check, so
                // CantEdit only shapes the form.
                if (entity.HaveAnyApproval.GetValueOrDefault() == true || entity.MainType != Request_Status.Pending || entity.RecordAddBy != CurrentUser.UserCode)
                {
                    overTimeRequest.CantEdit = true;
                }
            }
            else
            {
                // A new request defaults both Gregorian and Hijri request dates to the client's
                // current date, taken from UTC through GetClientDateTime.
                overTimeRequest = new OverTimeRequestModel();
                overTimeRequest.RequestDate = clientDateTime.Date;
                overTimeRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var WFDependsOnTheMonthOfClosure = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFDependsOnTheMonthOfClosure").ConfigValue);
                var WFDisplayOverTimeRequestToDate = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFDisplayOverTimeRequestToDate").ConfigValue);
                var EndDate = new DateTime(closingYear, closingMonth, startPeriod).AddMonths(1).AddDays(-1).Date;
                var DateInPeriod = ViewBag.MinDatea <= clientDateTime && clientDateTime <= EndDate;
                // With the closing-month rule off, or today inside the window, both dates start at
                // today. Otherwise RequestDate stays today and RequestDateTo is prefilled only
                // when the to-date field is hidden, so in range mode the user must pick it.
                if (!WFDependsOnTheMonthOfClosure || DateInPeriod)
                {
                    overTimeRequest.RequestDate = clientDateTime.Date;
                    overTimeRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    overTimeRequest.RequestDateTo = clientDateTime.Date;
                    overTimeRequest.RequestDateToHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                }
                else
                {
                    if (!WFDisplayOverTimeRequestToDate)
                    {
                        overTimeRequest.RequestDateTo = clientDateTime.Date;
                        overTimeRequest.RequestDateToHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    }
                }
                // A new request starts Pending at the main, department and HR levels, is owned by
                // the current user and targets the user's own employee record. A user with no
                // employee code gets EmployeeId 0, which also skips the track and factor lookups
                // below.
                overTimeRequest.MainType = Request_Status.Pending;
                overTimeRequest.DepartmentApproval = Request_Status.Pending;
                overTimeRequest.HRApproval = Request_Status.Pending;
                overTimeRequest.RecordAddBy = CurrentUser.UserCode;
                overTimeRequest.RecordAddDate = clientDateTime;
                overTimeRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                overTimeRequest.EmployeeId = CurrentUser.EmployeeCode.GetValueOrDefault();
                overTimeRequest.SectionCode = employeeRepository.GetSectionCodeEmpCode(CurrentUser.EmployeeCode.GetValueOrDefault());
                // The overtime track and the cost center are looked up only when the user is
                // linked to an employee.
                if (CurrentUser.EmployeeCode.HasValue)
                {

                    var employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    var employeeTrack = employeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), (int)RequestType.OverTimeRequest);
                    overTimeRequest.TrackName = employeeTrack.TrackName;
                    overTimeRequest.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                    overTimeRequest.CostCenter = employeeRepository.GetEmployeeCostCenter(CurrentUser.EmployeeCode.GetValueOrDefault());
                }
            }

            // The factor needs an employee. With no overtime type chosen yet, GetOverTimeFactor
            // picks a type from the employee, date, times and next-day flag, and its code is
            // stored on the model. With a type already set, that type's record supplies the
            // factor. Without an employee, factorModel stays a new, empty model and the factor
            // comes from it.
            OvertimeTypeModel factorModel = new OvertimeTypeModel();
            if (overTimeRequest.EmployeeId > 0)
            {
                var overtimeTypeRepository1 = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);

                if (overTimeRequest.OvertimeTypeCode == 0)
                {
                    factorModel = overtimeTypeRepository1.GetOverTimeFactor(overTimeRequest.EmployeeId, overTimeRequest.RequestDate, overTimeRequest.TimeFrom, overTimeRequest.TimeTo, overTimeRequest.IsNextDay, true);
                    overTimeRequest.Factor = factorModel.Factor;
                    overTimeRequest.OvertimeTypeCode = factorModel.OvertimeTypeCode.GetValueOrDefault();
                }
                else
                {
                    factorModel = overtimeTypeRepository1.GetById(overTimeRequest.OvertimeTypeCode);
                }
            }


            // Hourly salary = basic salary with allowances / WFMonthelyWorkingDays /
            // WFDailyWorkingHours, e.g. 6000 / 30 / 8 = 25. SaveRequest, GetEmployeeInfo,
            // GetEmployeeTrackOverTimeHoursCount and the upload path repeat the same formula.
            var monthelyWorkingDays = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            var dailytWorkingHours = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            var employeeRepository1 = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var basicSalaryWithAllowances = employeeRepository1.GetEmployeeBasicSalary(overTimeRequest.EmployeeId);
            overTimeRequest.SalaryForHour = basicSalaryWithAllowances / monthelyWorkingDays / dailytWorkingHours;
            overTimeRequest.Factor = factorModel.Factor;
            // The type name shown follows the UI language: Arabic_Name for Arabic, Name otherwise.
            overTimeRequest.OverTimeTypeName = this.CurrentLanguage == Languages.Arabic ? factorModel.Arabic_Name : factorModel.Name;
            if (addEmployees)
                return PartialView("AddOverTimeEmployees", overTimeRequest);
            return PartialView(overTimeRequest);
        }
        /// <summary>
        /// Returns the overtime type and factor that match an employee, date and time span, wrapped
        /// in a data property.
        /// </summary>
        public JsonResult GetOvertimeType(int? employeecode, DateTime? overtimeDate, string stringTimeFrom, string stringTimeTo, bool isNextDay)
        {
            // Times arrive as "HH:mm" text, and only the first two colon-separated parts are read,
            // so "18:30" and "18:30:00" both give 18 h 30 min. Text without a colon throws
            // IndexOutOfRangeException, and non-numeric parts throw FormatException.
            var overtimeTimeFrom = stringTimeFrom.Split(':');
            var timeFrom = new TimeSpan(Convert.ToInt32(overtimeTimeFrom[0]), Convert.ToInt32(overtimeTimeFrom[1]), 0);

            var overtimeTimeTo = stringTimeTo.Split(':');
            var timeTo = new TimeSpan(Convert.ToInt32(overtimeTimeTo[0]), Convert.ToInt32(overtimeTimeTo[1]), 0);

            var overtimeTypeRepository = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
            var overtimeType = overtimeTypeRepository.GetOverTimeFactor(employeecode, overtimeDate, timeFrom, timeTo, isNextDay);

            return Json(new
            {
                data = overtimeType,
            }, JsonRequestBehavior.AllowGet);


        }
        /// <summary>
        /// First validation stage, independent of which employees are involved: the request date
        /// policy, time limits for the morning and evening types under calculation method Calc1,
        /// and the vacation-linked setup. It stops at the first failure and leaves that message in
        /// errorMessage. OverTimeRequestValidation runs it before its per-employee checks.
        /// </summary>
        private bool ValidateOverTime(OverTimeRequestModel overTimeRequest, out string errorMessage)
        {

            errorMessage = string.Empty;

            // Holders of EditRequestsRequestDateBefore skip the date check. For everyone else,
            // RequestDateIsValid judges the request date against the server's current date for the
            // overtime request type.
            if (!CheckAuthorization((int)WorkFlowPrivileges.EditRequestsRequestDateBefore))
            {
                var requestDate = overTimeRequest.RequestDate.GetValueOrDefault().Date;
                var requestType = Convert.ToInt32(RequestType.OverTimeRequest);
                var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var isValid = requestTypeRepository.RequestDateIsValid(requestDate, DateTime.Now.Date, requestType);
                if (!isValid)
                {
                    errorMessage = WFCommonRes.MsgRequestDateNotValid;
                    return false;
                }
            }
            var methodOfCalculateOverTime = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMethodOFCalculateOvertime").ConfigValue);
            if (methodOfCalculateOverTime == (int)OverTimeCalculateMethod.Calc1)
            {
                var overTimeTypeRepository = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
                // For the morning type, TimeTo may not pass the morning type's ToTime; an equal
                // time is allowed.
                if (overTimeRequest.OvertimeTypeCode == (int)OverTimeTypeCode.OverTimeMorning)
                {
                    var overTimeMorning = overTimeTypeRepository.GetById((int)OverTimeTypeCode.OverTimeMorning);
                    if (overTimeRequest.TimeTo > overTimeMorning.ToTime)
                    {
                        errorMessage = string.Format(OverTimeRequestRes.OverTimeTimeToOutOfRangeOverTimeMorning, overTimeMorning.ToTime);
                        return false;
                    }
                }
                // For both evening types, the end is turned into a full date-time and compared
                // with the OverTimeEveningHoliday type's ToTime on the day after the request date.
                // E.g. with ToTime 02:00 and request day D: ending at 23:00 the same day gives D
                // 23:00, which is within D+1 02:00. Ending at 03:00 with IsNextDay gives D+1
                // 03:00, which is later and is rejected.
                if (overTimeRequest.OvertimeTypeCode == (int)OverTimeTypeCode.OverTimeEvening || overTimeRequest.OvertimeTypeCode == (int)OverTimeTypeCode.OverTimeEveningHoliday)
                {
                    DateTime overTimeToDate = DateTime.Now;
                    DateTime evenningTimeToDate = DateTime.Now;
                    if (overTimeRequest.IsNextDay)
                    {
                        overTimeToDate = overTimeRequest.RequestDate.GetValueOrDefault().AddDays(1).AddHours(overTimeRequest.TimeTo.Hours).AddMinutes(overTimeRequest.TimeTo.Minutes);
                    }
                    else
                    {
                        overTimeToDate = overTimeRequest.RequestDate.GetValueOrDefault().AddHours(overTimeRequest.TimeTo.Hours).AddMinutes(overTimeRequest.TimeTo.Minutes);
                    }
                    var overTimeEvenning = overTimeTypeRepository.GetById((int)OverTimeTypeCode.OverTimeEveningHoliday);
                    evenningTimeToDate = overTimeRequest.RequestDate.GetValueOrDefault().AddDays(1).AddHours(overTimeEvenning.ToTime.Value.Hours).AddMinutes(overTimeEvenning.ToTime.Value.Minutes);
                    if (overTimeToDate > evenningTimeToDate)
                    {
                        errorMessage = string.Format(OverTimeRequestRes.OverTimeTimeToOutOfRangeOverTimeEvening, overTimeEvenning.ToTime);
                        return false;
                    }
                }

            }

            // The vacation link applies only when WFOvertimeRelatedIsToVacation is on and the
            // request carries a VacationDate. WFOvertimeRelatedToVacationCode must then be
            // non-zero and exist as a vacation type; SaveOverTimeRequest later stores that code on
            // the request.
            if (Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFOvertimeRelatedIsToVacation").ConfigValue) && overTimeRequest.VacationDate.HasValue)
            {
                var wfovertimeRelatedToVacation = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFOvertimeRelatedToVacationCode").ConfigValue);
                if (wfovertimeRelatedToVacation == 0)
                {
                    errorMessage = OverTimeRequestRes.OvertimeRelatedToVacationCodeRequirred;
                    return false;
                }
                var vacationRepository = new VacationTypeRepository(ConnectionString, CurrentLanguage);
                var overtimeRelatedtoVacation = vacationRepository.checVacationCode(wfovertimeRelatedToVacation);
                if (!overtimeRelatedtoVacation)
                {
                    errorMessage = OverTimeRequestRes.OvertimeRelatedToVacationCodeNotExistInVacationType;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Pre-save check for the form: runs the full validation and answers JSON with success and
        /// message, or success with modelId 0, since nothing is stored. Model-state errors are
        /// reported before any business rule runs.
        /// </summary>
        [HttpPost]
        public ActionResult ValidateOverTimeRequest(OverTimeRequestModel overTimeRequest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.OverTimeRequestSave))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }
            string errorMessage = string.Empty;
            var result = OverTimeRequestValidation(overTimeRequest, ref errorMessage);
            if (!result)
            {
                return Json(new { success = result, message = errorMessage });
            }

            return Json(new { success = true, modelId = 0 });
        }

        /// <summary>
        /// Second validation stage. Once ValidateOverTime passes, it checks per employee: the
        /// closing-period window for new requests, vacation conflicts, duplicates and, when
        /// WFCheckEligibilityBeforeOverTimeRequest is on, eligibility based on DependOn. It writes
        /// each code into overTimeRequest.EmployeeId while looping, so the model ends with the last
        /// code checked. fromExcel fixes the per-day count at 1 instead of WFOverTimeCountPerDay.
        /// </summary>
        private bool OverTimeRequestValidation(OverTimeRequestModel overTimeRequest, ref string Message, bool fromExcel = false)
        {
            string overTimeErrorMessage = string.Empty;
            var result = ValidateOverTime(overTimeRequest, out overTimeErrorMessage);
            if (!result)
            {
                Message = overTimeErrorMessage;
                return false;
            }

            List<int> employeeCodeLst = new List<int>();
            bool isFromListEmp = false;
            // A comma-separated EmployeeCodes value such as "101,102" switches to multi-employee
            // mode, which also changes how hourly permissions are found; otherwise only EmployeeId
            // is checked. int.Parse throws on a blank or non-numeric entry, including one left by
            // a trailing comma.
            if (!string.IsNullOrEmpty(overTimeRequest.EmployeeCodes))
            {
                employeeCodeLst = overTimeRequest.EmployeeCodes.Split(',').Select(int.Parse).ToList();
                isFromListEmp = true;
            }
            else
            {
                employeeCodeLst.Add(overTimeRequest.EmployeeId);
            }
            // Only new requests are held to the closing-period window, built as in the GET Save. A
            // missing RequestDate becomes DateTime.MinValue through GetValueOrDefault, so it falls
            // outside the window when WFDependsOnTheMonthOfClosure is on.
            if (!overTimeRequest.OverTimeRequestId.HasValue)
            {
                var startPeriod = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
                var overtimeTypeRepository = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
                int closingYear = overtimeTypeRepository.GetClosingYear();
                int closingMonth = overtimeTypeRepository.GetClosingMonth(closingYear);
                DateTime MinDatea = new DateTime(closingYear, closingMonth, startPeriod);

                DateTime MaxDatea = new DateTime(closingYear, closingMonth, startPeriod).AddMonths(1).AddDays(-1).Date;
                var WFDependsOnTheMonthOfClosure = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFDependsOnTheMonthOfClosure").ConfigValue);
                var DateInPeriod = MinDatea <= overTimeRequest.RequestDate.GetValueOrDefault() && overTimeRequest.RequestDate.GetValueOrDefault() <= MaxDatea;
                if (WFDependsOnTheMonthOfClosure == true && DateInPeriod != true)
                {
                    Message = WFCommonRes.MsgRequestDateNotValid;
                    return false;
                }
            }
            var overTimeRequestRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var countOfOverTimePerDay = 1;
            // Excel rows are checked with a per-day count of 1; form saves use
            // WFOverTimeCountPerDay. The count is passed to CheckDuplicateOverTimeRequest.
            if (!fromExcel)
                countOfOverTimePerDay = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFOverTimeCountPerDay").ConfigValue);
            var combinedVacationsRequestRepository = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            var checkEligibilityBeforeOverTimeRequest = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFCheckEligibilityBeforeOverTimeRequest").ConfigValue);
            var startPeriodTransaction = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var WFDisplayOverTimeRequestToDate = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFDisplayOverTimeRequestToDate").ConfigValue);
            var permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage);

            var WFOverTimeFinalRequired = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFOverTimeFinalRequired").ConfigValue);

            foreach (var employeeCode in employeeCodeLst)
            {
                overTimeRequest.EmployeeId = employeeCode;

                // An existing vacation request on VacationDate blocks the employee. Both ends of
                // the range checked are VacationDate, and a null VacationDate passes
                // DateTime.MinValue.
                var employeeHaveVacation = combinedVacationsRequestRepository.CheckEmpHaveVacationRequestInDate(overTimeRequest.VacationDate.GetValueOrDefault(), overTimeRequest.VacationDate.GetValueOrDefault(), overTimeRequest.EmployeeId);
                if (employeeHaveVacation)
                {
                    Message = overTimeRequest.EmployeeId + " : " + PermissionRequestRes.MsgHaveConflictWithVacation;
                    return false;
                }
                // CheckDuplicateOverTimeRequest answers with a code: 1 is reported as overlapping
                // times, 2 as overlapping requests, and any other value lets this employee
                // continue.
                var checkEmployeeNumberOfOverTime = overTimeRequestRepository.CheckDuplicateOverTimeRequest(overTimeRequest, countOfOverTimePerDay);

                if (checkEmployeeNumberOfOverTime == 1)
                {
                    Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgEmployeeHaveOverlappedRequestsTime;
                    return false;
                }
                if (checkEmployeeNumberOfOverTime == 2)
                {
                    Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgEmployeeHaveOverlappedRequests;
                    return false;
                }
                // With the to-date hidden, a request covers one day. RequestDateTo is therefore
                // copied from RequestDate before the day loops below use it as their bound.
                if (!WFDisplayOverTimeRequestToDate)
                {
                    overTimeRequest.RequestDateTo = overTimeRequest.RequestDate;
                    overTimeRequest.RequestDateToHijri = overTimeRequest.RequestDateHijri;
                }
                if (checkEligibilityBeforeOverTimeRequest)
                {
                    // Holiday: every day from RequestDate to RequestDateTo inclusive is checked
                    // against the employee's attendance for that day. A flexible shift passes only
                    // when the worked minutes, in hours, reach the shift's working hours; e.g. 420
                    // minutes is 7 h and fails against an 8 h shift.
                    if (overTimeRequest.DependOn == (byte)OverDependOn.Holiday)
                    {
                        for (var date = overTimeRequest.RequestDate.GetValueOrDefault(); date <= overTimeRequest.RequestDateTo; date = date.AddDays(1))
                        {
                            var employeeHolidayShift = employeeRepository.GetEmployeeOverTimeMinutes(overTimeRequest.EmployeeId, date, startPeriodTransaction);
                            if (employeeHolidayShift.ShifFlexible)
                            {
                                var shiftWorkingHours = employeeHolidayShift.WorkMinutes / 60d;
                                if (employeeHolidayShift.ShiftWorkingHours > shiftWorkingHours)
                                {
                                    Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgOvertimeAttandanceNotVaild + " " + date.ToString("yyyy-MM-dd");
                                    return false;
                                }
                            }
                            else
                            {
                                // Fixed shift: a day without both overtime punch times fails.
                                // Otherwise the requested times must fit inside the overtime
                                // window that attendance recorded.
                                if (string.IsNullOrEmpty(employeeHolidayShift.overTimeTo) || string.IsNullOrEmpty(employeeHolidayShift.overTimeFrom))
                                {
                                    Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgOvertimeAttandanceNotVaild + " " + date.ToString("yyyy-MM-dd");
                                    return false;
                                }
                                var WfCalculateOvertimeBeforeShift = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WfCalculateOvertimeBeforeShift").ConfigValue);
                                var shiftTimeFrom = employeeHolidayShift.ShiftTimeFrom.Split(':');
                                var shiftFrom = new TimeSpan(Convert.ToInt32(shiftTimeFrom[0]), Convert.ToInt32(shiftTimeFrom[1]), 0);
                                // Only AcTimeIn (the actual time-in) bounds TimeFrom when all
                                // three hold: WfCalculateOvertimeBeforeShift is on, the shift
                                // ignores minutes before time-in, and the request ends at or
                                // before the shift start. In every other case, TimeTo may not pass
                                // overTimeTo and TimeFrom may not precede overTimeFrom. All these
                                // times are parsed as "HH:mm".
                                var IgnoreMinutesBeforeShift = employeeHolidayShift.IgnoreMinutesBeforeTimeIn && overTimeRequest.TimeTo <= shiftFrom;

                                if (WfCalculateOvertimeBeforeShift && IgnoreMinutesBeforeShift == true)
                                {

                                    var overTimeFromTime = employeeHolidayShift.AcTimeIn.Split(':');
                                    var overTimeFrom = new TimeSpan(Convert.ToInt32(overTimeFromTime[0]), Convert.ToInt32(overTimeFromTime[1]), 0);
                                    if (overTimeRequest.TimeFrom < overTimeFrom)
                                    {
                                        Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgOvertimeRequestTimeFromNotVaild + " " + overTimeFrom.ToString();
                                        return false;
                                    }
                                }
                                else
                                {
                                    var overTimeToTime = employeeHolidayShift.overTimeTo.Split(':');
                                    var overTimeTo = new TimeSpan(Convert.ToInt32(overTimeToTime[0]), Convert.ToInt32(overTimeToTime[1]), 0);
                                    if (overTimeRequest.TimeTo > overTimeTo)
                                    {
                                        Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgOvertimeRequestTimeToNotVaild + " " + overTimeTo.ToString();
                                        return false;
                                    }
                                    var overTimeFromTime = employeeHolidayShift.overTimeFrom.Split(':');
                                    var overTimeFrom = new TimeSpan(Convert.ToInt32(overTimeFromTime[0]), Convert.ToInt32(overTimeFromTime[1]), 0);
                                    if (overTimeRequest.TimeFrom < overTimeFrom)
                                    {
                                        Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgOvertimeRequestTimeFromNotVaild + " " + overTimeFrom.ToString();
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    else if (overTimeRequest.DependOn == (byte)OverDependOn.Vacation)
                    {
                        // Vacation: the employee must have a vacation by time overlapping
                        // RequestDate to RequestDateTo; a null result fails.
                        var employeeVacation = combinedVacationsRequestRepository.CheckIfEmpHaveVacationByTime(overTimeRequest.EmployeeId, overTimeRequest.RequestDate.GetValueOrDefault(), overTimeRequest.RequestDateTo.GetValueOrDefault());
                        if (employeeVacation == null)
                        {
                            Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgEmpDontHaveVacationByTime;
                            return false;
                        }
                    }
                    else if (overTimeRequest.DependOn == (byte)OverDependOn.HourlyPermission)
                    {
                        // Hourly permission. In range mode with a final step, each day of the
                        // range needs its own qualifying permission. Otherwise a single-employee
                        // request must name its PermissionRequestId and only RequestDate is
                        // checked. List mode skips that requirement because
                        // CheckpermissionRequestTimeTo then looks up each employee's permission
                        // itself.
                        if (WFDisplayOverTimeRequestToDate && WFOverTimeFinalRequired)
                        {
                            var requestDateTo = overTimeRequest.RequestDateTo;
                            for (DateTime checkRequestTimeTo = overTimeRequest.RequestDate.GetValueOrDefault(); checkRequestTimeTo <= requestDateTo; checkRequestTimeTo = checkRequestTimeTo.AddDays(1))
                            {
                                var permissionResult = CheckpermissionRequestTimeTo(overTimeRequest, checkRequestTimeTo, employeeCode, isFromListEmp, permissionRequestRepository, ref Message);
                                if (!permissionResult)
                                    return false;
                            }
                        }
                        else
                        {
                            if (overTimeRequest.PermissionRequestId == null && !isFromListEmp)
                            {
                                Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.PermissionRequestRequired;
                                return false;
                            }
                            var permissionResult = CheckpermissionRequestTimeTo(overTimeRequest, overTimeRequest.RequestDate.GetValueOrDefault(), employeeCode, isFromListEmp, permissionRequestRepository, ref Message);
                            if (!permissionResult)
                                return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Checks that the overtime does not end after the permission it depends on. In list mode,
        /// the employee's permission with overtime on requestDate is looked up, and its absence
        /// fails. In single mode, the TimeTo of the chosen PermissionRequestId is used. E.g. a
        /// permission ending at 16:00 allows TimeTo 16:00 but rejects 16:30, and the message shows
        /// the 16:00 limit.
        /// </summary>
        private bool CheckpermissionRequestTimeTo(OverTimeRequestModel overTimeRequestModel, DateTime requestDate, int employeeCode, bool isFromListEmp, PermissionRequestRepository permissionRequestRepository, ref string Message)
        {
            TimeSpan permissionRequestTimeTo = new TimeSpan();
            if (isFromListEmp)
            {
                var employeePermissions = permissionRequestRepository.CheckIfEmpHavePermissionHaveOverTime(employeeCode, requestDate);
                if (employeePermissions == null)
                {
                    Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgEmpDontHavePermissionsRequest;
                    return false;
                }
                else
                {
                    permissionRequestTimeTo = employeePermissions.TimeTo;
                }
            }
            else
            {
                permissionRequestTimeTo = permissionRequestRepository.GetPermissionRequestTimeTo(overTimeRequestModel.PermissionRequestId.GetValueOrDefault());
            }
            if (overTimeRequestModel.TimeTo > permissionRequestTimeTo)
            {
                Message = string.Format(OverTimeRequestRes.MsgForEmployee, employeeCode) + OverTimeRequestRes.MsgOvertimeRequestTimeToNotVaild + " " + permissionRequestTimeTo.ToString();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Creates or updates requests for one or many employees. After the lock check, it chooses
        /// from the parameters whether a date range becomes one request, one request with daily
        /// detail rows, or one request per day, and hands each save to SaveRequest. Audit logs and
        /// the workflow hub follow. This action does not call the validation methods.
        /// </summary>
        [HttpPost]
        public ActionResult Save(OverTimeRequestModel overTimeRequest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.OverTimeRequestSave))
                return View(UnAuthorized);


            if (overTimeRequest.OverTimeRequestId.HasValue)
            {
                var overTimeRequestReposiroty = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
                var entity = overTimeRequestReposiroty.GetDetailsById(overTimeRequest.OverTimeRequestId.Value);
                // Same lock as the GET Save: an edit is refused once any approver has acted, the
                // status has left Pending, or the request belongs to another user.
                if (entity.HaveAnyApproval.GetValueOrDefault() == true || entity.MainType != Request_Status.Pending || entity.RecordAddBy != CurrentUser.UserCode)
                {
                    return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }

            var errorMessage = string.Empty;
            var operationResult = false;
            var isAdd = !(overTimeRequest.OverTimeRequestId.HasValue);
            OverTimeRequestModel oldEntity = null;
            var newEntities = new List<long>();
            // For edits with auditing on, the stored state is read before any change, so
            // LogDataSave can record old against new.
            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                var overTimeRequestReposiroty1 = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
                oldEntity = overTimeRequestReposiroty1.GetByIdForLog(overTimeRequest.OverTimeRequestId.GetValueOrDefault());
            }

            var getSectionCodeForEmployee = false;
            var getCostCenterForEmployee = false;

            List<int> employeeCodeLst = new List<int>();

            var isFromListEmp = false;
            // In list mode, the posted SectionCode and CostCenter are shared defaults. A blank
            // SectionCode is looked up per employee. CostCenter is looked up per employee when
            // blank, or when the chosen overtime type has CanEditCostCenter false, so the
            // employee's own cost center then replaces the posted one.
            if (!string.IsNullOrEmpty(overTimeRequest.EmployeeCodes))
            {
                var overtimeTypeRepository = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
                isFromListEmp = true;
                employeeCodeLst = overTimeRequest.EmployeeCodes.Split(',').Select(int.Parse).ToList();

                if (string.IsNullOrEmpty(overTimeRequest.SectionCode))
                    getSectionCodeForEmployee = true;
                if (string.IsNullOrEmpty(overTimeRequest.CostCenter) || overtimeTypeRepository.GetById(overTimeRequest.OvertimeTypeCode).CanEditCostCenter == false)
                    getCostCenterForEmployee = true;
            }
            else
            {
                employeeCodeLst.Add(overTimeRequest.EmployeeId);
            }
            var overTimeParameter = GetOverTimeRequestParameter();
            var isfromDateLessThanTo = false;
            //DisplayOverTimeRequestToDate = 0
            if (!overTimeParameter.DisplayOverTimeRequestToDate)
            {
                // Single-day mode: the to-date fields copy the request date, and one SaveRequest
                // call covers every employee.
                overTimeRequest.RequestDateTo = overTimeRequest.RequestDate;
                overTimeRequest.RequestDateToHijri = overTimeRequest.RequestDateHijri;
                operationResult = SaveRequest(employeeCodeLst, isFromListEmp, isAdd, overTimeRequest, getSectionCodeForEmployee,
                   getCostCenterForEmployee, ref newEntities, ref errorMessage, overTimeParameter);
            }
            //DisplayOverTimeRequestToDate = 1 , OverTimeFinalRequired = 0
            else
            {
                if (overTimeParameter.DisplayOverTimeRequestToDate && !overTimeParameter.OverTimeFinalRequired)
                {
                    // One request covers the range, with one detail row per day; e.g. the 1st to
                    // the 3rd gives three rows. The rows take the posted request id, which is 0
                    // for a new request, and are added to whatever OverTimeRequestDetails the
                    // model already holds.
                    for (var date = overTimeRequest.RequestDate.GetValueOrDefault(); date <= overTimeRequest.RequestDateTo; date = date.AddDays(1))
                    {
                        var overTimeRequestDetail = new OverTimeRequestDetailsModel();
                        overTimeRequestDetail.OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault();
                        overTimeRequestDetail.RequestDetailDate = date;
                        overTimeRequest.OverTimeRequestDetails.Add(overTimeRequestDetail);
                    }

                    operationResult = SaveRequest(employeeCodeLst, isFromListEmp, isAdd, overTimeRequest, getSectionCodeForEmployee,
                       getCostCenterForEmployee, ref newEntities, ref errorMessage, overTimeParameter);
                }
                //DisplayOverTimeRequestToDate = 1 , OverTimeFinalRequired == 1
                else if (overTimeParameter.DisplayOverTimeRequestToDate && overTimeParameter.OverTimeFinalRequired)
                {
                    // Each day becomes its own request. The loop bound is copied first because the
                    // model's dates are overwritten on each pass. For adds, the id is cleared on
                    // every pass so each day inserts a new row instead of updating the previous
                    // day's.
                    var requestDateTo = overTimeRequest.RequestDateTo;
                    for (var date = overTimeRequest.RequestDate.GetValueOrDefault(); date <= requestDateTo; date = date.AddDays(1))
                    {
                        if (isAdd)
                            overTimeRequest.OverTimeRequestId = null;

                        overTimeRequest.RequestDate = date;
                        overTimeRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(date);

                        overTimeRequest.RequestDateTo = date;
                        overTimeRequest.RequestDateToHijri = DateUtilities.ConvertDateToHijri(date);
                        // operationResult keeps only the last day's outcome, so
                        // isfromDateLessThanTo records whether any day saved. After the loop it
                        // turns the result into success; e.g. if days 1 and 2 save and day 3 is
                        // rejected, the call still returns success, with day 3's message.
                        operationResult = SaveRequest(employeeCodeLst, isFromListEmp, isAdd, overTimeRequest, getSectionCodeForEmployee,
                       getCostCenterForEmployee, ref newEntities, ref errorMessage, overTimeParameter);
                        //if true -> one got right via the for each loop so isFromDateLessThanTo = true 
                        if (operationResult == true)
                            isfromDateLessThanTo = true;
                    }
                }
            }
            // if override false so change it to true to show it in the view
            if (isfromDateLessThanTo == true)
                operationResult = true;
            // newEntities holds the ids SaveRequest added, which happens only when auditing is on.
            // Each id is logged on its own background thread against the single oldEntity, which
            // is null for adds.
            if (AppSettings.AuditingDataEnabled)
                newEntities.ForEach(newEntity => LogDataSave(newEntity, oldEntity));

            // The workflow hub is started only for successful additions; edits do not start it.
            if (operationResult && isAdd)
                StartWorkFlowHub(RequestType.OverTimeRequest);
            return Json(new { success = operationResult, message = errorMessage });
        }

        /// <summary>
        /// Reads the save-time configuration once into one object, used by SaveRequest, the upload
        /// path and ValidateOverTimeRequestFront. ReplacementApprove is taken from
        /// WFIsOvertimeRequestNeedSectionApproval and selects the section-approval signature path.
        /// </summary>
        private OverTimeRequestParameter GetOverTimeRequestParameter()
        {
            var overTimeRequestParameter = new OverTimeRequestParameter();
            overTimeRequestParameter.MethodOfCalculateOvertime = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMethodOFCalculateOvertime").ConfigValue);
            overTimeRequestParameter.DisplayOverTimeRequestToDate = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFDisplayOverTimeRequestToDate").ConfigValue);
            overTimeRequestParameter.OverTimeFinalRequired = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFOverTimeFinalRequired").ConfigValue);
            overTimeRequestParameter.NotAcceptOverTimeInDayOff = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFNotAcceptOverTimeInDayOff").ConfigValue);
            overTimeRequestParameter.NotAcceptOverTimeInHoliday = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFNotAcceptOverTimeInHoliday").ConfigValue);
            overTimeRequestParameter.ReplacementApprove = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFIsOvertimeRequestNeedSectionApproval").ConfigValue);
            overTimeRequestParameter.MonthelyWorkingDays = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            overTimeRequestParameter.DailyWorkingHours = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);

            overTimeRequestParameter.WFMaxOverTimeHoursCount = Convert.ToDouble(Helper.CommonHelper.GetConfigParameter("WFMaxOverTimeHoursCount").ConfigValue);
            overTimeRequestParameter.WFMinOverTimeHoursCount = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMinOverTimeHoursCount").ConfigValue);
            overTimeRequestParameter.WFOverTimeNumberShiftHours = Convert.ToDouble(Helper.CommonHelper.GetConfigParameter("WFOverTimeNumberShiftHours").ConfigValue);
            overTimeRequestParameter.WFChangeOvertimeTrack = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFChangeOvertimeTrack").ConfigValue);
            overTimeRequestParameter.WFOverTimeHoursCountForChangeTrack = Convert.ToDouble(Helper.CommonHelper.GetConfigParameter("WFOverTimeHoursCountForChangeTrack").ConfigValue);
            return overTimeRequestParameter;
        }
        /// <summary>
        /// Saves one request per employee in employeeCodeLst inside one TransactionScope: in list
        /// mode the track, section and cost center first, then the permission link, cost, day-off
        /// and holiday rules, the row itself and its signatures. Depending on the mode,
        /// attachments, emails and audit ids follow, and push notifications go out after commit.
        /// overTimeRequest is a single shared model rewritten for each employee.
        /// </summary>
        private bool SaveRequest(List<int> employeeCodeLst, bool isFromListEmp, bool isAdd, OverTimeRequestModel overTimeRequest,
           bool getSectionCodeForEmployee, bool getCostCenterForEmployee, ref List<long> newEntities, ref string message, OverTimeRequestParameter overTimeParameter)
        {
            var lstMailingListEmployee = new List<EmployeeSendEmailModel>();
            var operationResult = false;

            List<int> userIdz = new List<int>();
            var OverTimeRequestModelLst = new List<OverTimeRequestModel>();

            #region Check if notification is required:

            // The request type record decides whether email (SendEmailNotification) and push
            // (IsMobile) notifications are sent.
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var reqTypeobjOverTime = requestTypeRepository.GetById(Convert.ToInt32(RequestType.OverTimeRequest));
            var checkEligibilityBeforeOverTimeRequest = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFCheckEligibilityBeforeOverTimeRequest").ConfigValue);
            var wfDisplayOverTimeRequestToDate = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFDisplayOverTimeRequestToDate").ConfigValue);

            #endregion

            // Every return inside this using disposes the scope without Complete. The rows written
            // for earlier employees in this call are therefore rolled back together with the
            // failing one.
            using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
            {
                try
                {
                    var employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    var overTimeRequestRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
                    var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    var permissionRequestRepository = new PermissionRequestRepository(ConnectionString, CurrentLanguage);

                    foreach (var employeeCode in employeeCodeLst)
                    {
                        List<EmployeeModel> toEmailsList = new List<EmployeeModel>();
                        if (isFromListEmp)
                        {
                            // In list mode, clearing the id for an add makes SaveOverTimeRequest
                            // insert a fresh row for each employee, instead of updating the row
                            // the previous employee received.
                            if (isAdd)
                                overTimeRequest.OverTimeRequestId = null;

                            overTimeRequest.EmployeeId = employeeCode;
                            var employeeTrack = employeeTrackRepository.GetEmployeeTrack(employeeCode, (int)RequestType.OverTimeRequest);
                            overTimeRequest.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                            overTimeRequest.TrackName = employeeTrack.TrackName;
                            // A list-mode employee without an overtime track stops the whole save,
                            // with a message naming that employee.
                            if (overTimeRequest.TrackCode == 0)
                            {
                                message = string.Format(WFCommonRes.MsgEmployeeDontHavetrack, employeeCode);
                                return false;
                            }
                            if (getSectionCodeForEmployee)
                                overTimeRequest.SectionCode = employeeRepository.GetEmployeeSectionCode(employeeCode);
                            if (getCostCenterForEmployee)
                            {
                                var costCenterCode = employeeRepository.GetEmployeeCostCenter(employeeCode);
                                // The employee's cost center is used only when
                                // CheckExistCostCenter confirms it; otherwise the posted value, or
                                // the one set for the previous employee, stays on the shared
                                // model.
                                if (!string.IsNullOrEmpty(costCenterCode))
                                {
                                    var costCenterRepository = new LookupRepository(ConnectionString, CurrentLanguage);
                                    var costCenter = costCenterRepository.CheckExistCostCenter(costCenterCode);
                                    if (costCenter)
                                        overTimeRequest.CostCenter = costCenterCode;
                                }
                            }
                        }

                        // In range or list mode, the hourly permission for this employee on the
                        // request date is looked up and linked; no match sets PermissionRequestId
                        // to null.
                        if ((wfDisplayOverTimeRequestToDate || isFromListEmp) && overTimeRequest.DependOn == (byte)OverDependOn.HourlyPermission)
                        {
                            var employeePermissions = permissionRequestRepository.CheckIfEmpHavePermissionHaveOverTime(employeeCode, overTimeRequest.RequestDate.GetValueOrDefault());
                            overTimeRequest.PermissionRequestId = employeePermissions?.PermissionRequestId;
                        }
                        // Cost = round(HoursCountAfterFactor × hourly salary, 2), e.g. 3.75 × 25 =
                        // 93.75. HoursCountAfterFactor comes from the posted model and is not
                        // recomputed here.
                        var basicSalaryWithAllowances = employeeRepository.GetEmployeeBasicSalary(employeeCode);
                        var costOfOvertimePerHour = basicSalaryWithAllowances / overTimeParameter.MonthelyWorkingDays / overTimeParameter.DailyWorkingHours;

                        overTimeRequest.Cost = Math.Round(overTimeRequest.HoursCountAfterFactor * costOfOvertimePerHour, 2);

                        // In single-date mode, a day off in the range aborts the whole save. In
                        // range mode it only skips this employee and leaves its message in place.
                        // The holiday rule below works the same way.
                        if (overTimeParameter.NotAcceptOverTimeInDayOff)
                        {
                            var checkHaveDayOffCount = employeeRepository.GetEmpDayOffCount(overTimeRequest.RequestDate.GetValueOrDefault(), overTimeRequest.RequestDateTo.GetValueOrDefault(), overTimeRequest.EmployeeId);
                            if (!wfDisplayOverTimeRequestToDate && checkHaveDayOffCount > 0)
                            {
                                message = string.Format(OverTimeRequestRes.RequestDateInDayOff, employeeCode);
                                return false;
                            }
                            else if (checkHaveDayOffCount > 0)
                            {
                                message = string.Format(OverTimeRequestRes.RequestDateInDayOff, employeeCode);
                                continue;
                            }
                        }
                        if (overTimeParameter.NotAcceptOverTimeInHoliday)
                        {
                            var haveHolidayCount = employeeRepository.GetEmpHolidayCount(overTimeRequest.RequestDate.GetValueOrDefault(), overTimeRequest.RequestDateTo.GetValueOrDefault(), overTimeRequest.EmployeeId);
                            if (!wfDisplayOverTimeRequestToDate && haveHolidayCount > 0)
                            {
                                message = string.Format(OverTimeRequestRes.RequestDateInHoliday, employeeCode);
                                return false;
                            }
                            else if (haveHolidayCount > 0)
                            {
                                message = string.Format(OverTimeRequestRes.RequestDateInHoliday, employeeCode);
                                continue;
                            }
                        }

                        // Every saved request, new or edited, is written with Pending status.
                        overTimeRequest.RequesStatus = (byte)Request_Status.Pending;

                        operationResult = SaveOverTimeRequest(overTimeRequest, ref message);
                        if (!operationResult)
                        {
                            message = message + "(" + WFCommonRes.EmployeeCodeLabel + ":" + employeeCode.ToString() + ")";
                            return false;
                        }
                        // Section approval applies when it is required and the employee's own
                        // section differs from the request's section: the section manager then
                        // signs first through SaveRequestSignaturesWithSectionApproval. Otherwise
                        // the track alone decides the signatures.
                        if (operationResult) ////ReplacementApprove
                        {
                            var employee = employeeRepository.GetById(overTimeRequest.EmployeeId);
                            if (overTimeParameter.ReplacementApprove && employee.SectionCode != overTimeRequest.SectionCode)
                            {
                                operationResult = SaveRequestSignaturesWithSectionApproval(overTimeRequest, isAdd, ref message, ref toEmailsList, ref userIdz);
                            }
                            else
                            {
                                operationResult = SaveRequestSignatures(overTimeRequest, isAdd, ref message, ref toEmailsList, ref userIdz);
                            }
                        }
                        if (!operationResult)
                        {
                            message = message + "(" + WFCommonRes.EmployeeCodeLabel + ":" + employeeCode.ToString() + ")";
                            return false;
                        }
                        // Each saved request is remembered with its approvers and track for the
                        // notification step. Its stored row is read back for the push
                        // notifications sent after commit.
                        lstMailingListEmployee.Add(new EmployeeSendEmailModel { EmployeeCode = overTimeRequest.EmployeeId, ToMailingList = toEmailsList, RequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(), TrackCode = overTimeRequest.TrackCode });
                        OverTimeRequestModelLst.Add(overTimeRequestRepository.GetById(overTimeRequest.OverTimeRequestId.GetValueOrDefault()));
                    }

                    // Attachments and emails run for single-employee saves and for any save with
                    // the to-date hidden. A multi-employee save in range mode gets neither, and
                    // its ids are then not added to newEntities.
                    if (!isFromListEmp || (!wfDisplayOverTimeRequestToDate))
                    {
                        var i = 0;
                        foreach (var mailingListEmployee in lstMailingListEmployee)
                        {
                            var toEmailsList = mailingListEmployee.ToMailingList;
                            // The shared model is pointed at each saved request in turn, so
                            // SaveAttachment and the email template use that request's id,
                            // employee and track.
                            overTimeRequest.OverTimeRequestId = mailingListEmployee.RequestId;
                            overTimeRequest.EmployeeId = mailingListEmployee.EmployeeCode;
                            overTimeRequest.TrackCode = mailingListEmployee.TrackCode;
                            i = i + 1;
                            // copyAttachment is true for every entry except the one whose position
                            // equals the employee count; with three employees, the first two pass
                            // true and the third passes false. When employees were skipped, the
                            // mailing list is shorter than employeeCodeLst and no entry reaches
                            // that position.
                            var copyAttachment = !(i == employeeCodeLst.Count);

                            var resultAttachment = SaveAttachment(overTimeRequest, copyAttachment);
                            if (!resultAttachment)
                            {
                                message = ValidationMessageRes.FileNotSaved;
                                return false;
                            }
                            if (reqTypeobjOverTime.SendEmailNotification)
                            {
                                var emailTemplate = GetEmailTemplateForRequest(overTimeRequest, EmailTemplateCodes.NewOverTimeRequest, toEmailsList);
                                SendRequestNotification(reqTypeobjOverTime, RequestType.OverTimeRequest, overTimeRequest.TrackCode, toEmailsList, null, null,
                                    emailTemplate, overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                            }
                        }

                        if (AppSettings.AuditingDataEnabled)
                        {
                            newEntities.AddRange(lstMailingListEmployee.Select(item => item.RequestId));
                        }
                    }

                    // operationResult reflects the last employee that reached the save. If every
                    // employee was skipped by the day-off or holiday rule, it stays false, the
                    // scope is not completed and the last skip message is returned.
                    if (operationResult)
                        transactionScope.Complete();

                    // On success the message becomes the success text; on failure the last error
                    // message stays.
                    message = operationResult ? ValidationMessageRes.SaveSuccessWithSendingEmail : message;
                }
                catch (Exception)
                {
                    // Any exception leaves the scope uncompleted and is reported as GeneralError;
                    // the exception itself is not logged here.
                    message = ValidationMessageRes.GeneralError;
                    return false;
                }
            }
            // Push notifications are sent only after the scope has been disposed, one per saved
            // request. userIdz holds the recipients from the last signature save, so every request
            // in a multi-employee save gets that same list.
            if (operationResult && reqTypeobjOverTime.IsMobile)
            {
                foreach (var mailingListEmployee in lstMailingListEmployee)
                {
                    var requestModel = OverTimeRequestModelLst.FirstOrDefault(p => p.OverTimeRequestId == mailingListEmployee.RequestId);
                    var overTimeRequestSignatureRepository = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    // The id of the first signature to act on is looked up for each request and
                    // passed as the notification's SignatureId.
                    var signatureId = overTimeRequestSignatureRepository.GetSignatureIdForNotificationFirstSign(mailingListEmployee.RequestId);
                    SendFirebaseNotification(requestModel, new FirebaseNotificationCommenModel()
                    {
                        UserIdz = userIdz,
                        RequestType = (int)RequestType.OverTimeRequest,
                        TrackCode = requestModel.TrackCode,
                        MailingList = mailingListEmployee.ToMailingList,
                        NotificationTemplateCode = 5,
                        SignatureLink = GetSignatureLink((int)RequestType.OverTimeRequest, mailingListEmployee.RequestId),
                        FirebaseRequestDataModel = new FirebaseRequestDataModel()
                        {
                            RequestId = requestModel.OverTimeRequestId.GetValueOrDefault(),
                            SignatureId = signatureId,
                            RequestType = (int)RequestType.OverTimeRequest,
                            StepNumber = 1
                        }
                    });
                }
            }

            return operationResult;
        }
        /// <summary>
        /// Logs an insert or update of one request. The new state is read synchronously, and the
        /// request, user code and connection strings are copied into locals, so the background
        /// thread works only from those copies. IsBackground keeps the thread from holding the
        /// process open.
        /// </summary>
        private void LogDataSave(long overTimeRequestId, OverTimeRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;

            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var overTimeRequestReposiroty = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            var newEntity = overTimeRequestReposiroty.GetByIdForLog(overTimeRequestId);
            var thread = new Thread(delegate (object t)
            {
                // A null oldEntity marks an insert, otherwise an update. The English and Arabic
                // remarks both carry the employee id.
                var loggingModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting Overtime request for Employee {0}", newEntity.EmployeeId) : string.Format("Updating Overtime request for Employee {0}", newEntity.EmployeeId),
                    RemarksAr = oldEntity == null ? string.Format("إضافة طلب وقت إضافي للموظف {0}", newEntity.EmployeeId) : string.Format("تعديل طلب وقت إضافي للموظف {0}", newEntity.EmployeeId),
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };
                LogAsync(request, userCode, SystemMenus.OverTimeRequest, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            })
            {
                IsBackground = true
            };
            thread.Start();
        }
        /// <summary>
        /// Computes the payroll period, sets the vacation code when needed, and inserts or updates
        /// the row. An insert writes the new id back into the model; SaveRequest, the signature
        /// methods and the attachment step then use it. Any exception is logged and reported as
        /// GeneralError.
        /// </summary>
        private bool SaveOverTimeRequest(OverTimeRequestModel overTimeRequest, ref string errorMessage)
        {
            try
            {
                using (var overTimeRequestRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage))
                {
                    var startPeriod = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);


                    // Year and period follow the request date's month, unless the day is on or
                    // after WFStartPeriodTransaction and that value is not 1; then they move to
                    // the next month. E.g. with start day 26: the 25th of March is period 3, the
                    // 26th of March is period 4, and the 26th of December is period 1 of the next
                    // year.
                    var requestDate = overTimeRequest.RequestDate.GetValueOrDefault();
                    overTimeRequest.PYear = ((short)requestDate.Year);
                    overTimeRequest.Period = ((byte)requestDate.Month);
                    if (requestDate.Day >= startPeriod && startPeriod != 1)
                    {
                        overTimeRequest.PYear = ((short)requestDate.AddMonths(1).Year);
                        overTimeRequest.Period = ((byte)requestDate.AddMonths(1).Month);
                    }


                    if (Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFOvertimeRelatedIsToVacation").ConfigValue)
                        && overTimeRequest.VacationDate.HasValue)
                    {
                        var overTimeRequestVacationCode = Convert.ToByte(Helper.CommonHelper.GetConfigParameter("WFOvertimeRelatedToVacationCode").ConfigValue);
                        overTimeRequest.VacationCode = overTimeRequestVacationCode;
                    }

                    if (overTimeRequest.OverTimeRequestId.HasValue)
                    {
                        overTimeRequestRepository.Edit(overTimeRequest);
                    }
                    else
                    {
                        overTimeRequest.OverTimeRequestId = overTimeRequestRepository.Add(overTimeRequest);
                    }
                    // An OperationResult of 0 or less after Add or Edit counts as failure,
                    // reported as SaveFailed.
                    if (overTimeRequestRepository.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Overtime Request Error", false);
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }
        /// <summary>
        /// Returns the login name for a user id, used in the inactive-approver messages.
        /// </summary>
        private string GetUserName(int userId)
        {
            var securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            var user = securityUserRepository.GetById(userId);

            return user.UserName;
        }
        /// <summary>
        /// Builds approval signature rows from the request's track and adds each approver it mails
        /// (or that approver's delegate) to lstMailAddresses. Rows are written only for new
        /// requests or when WFDeleteSignatureAndAddInRequestModified is on, but the approver checks
        /// and the mailing list run on every call. On an exception it logs, deletes the request's
        /// attachment through DeleteAttachments and reports GeneralError.
        /// </summary>
        private bool SaveRequestSignatures(OverTimeRequestModel overTimeRequest, bool isAdd, ref string errorMessage,
           ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                var WFDeleteSignatureAndAddInRequestModified = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);

                var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                var track = trackRepository.GetById(overTimeRequest.TrackCode);
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var employeeDelegationRepositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                var requestSignatures = new List<OverTimeRequestSignatureModel>();
                var duplicateEmployeeCount = 0;
                // Ordered track: the lowest step is resolved and checked for delegation and
                // activity, and it is the only approver mailed now. It gets Turn First; the later
                // steps are stored with Turn Second.
                if (track.IsOrdered)
                {
                    var trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();
                    var firstOrderedUser = employeeRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId,
                       trackDetail.UserTypeId, trackDetail.UserId);

                    if (firstOrderedUser == null || firstOrderedUser.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }

                    // GetDelegatorId gives the user standing in for the approver at the request's
                    // RecordAddDate, or null. A delegate with UserId 0, or an inactive delegate,
                    // fails the save. Otherwise the delegate replaces the approver in both the
                    // mail list and the signature.
                    var delegatorFirstOrderedUser = employeeDelegationRepositry.GetDelegatorId(overTimeRequest.RecordAddDate,
                    firstOrderedUser.EmployeeCode, RequestType.OverTimeRequest, overTimeRequest.EmployeeId);

                    if (delegatorFirstOrderedUser != null && delegatorFirstOrderedUser.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    if (delegatorFirstOrderedUser != null && delegatorFirstOrderedUser.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserDelegatorNotActive, GetUserName(delegatorFirstOrderedUser.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }

                    // The approver must be active even when a delegate stands in.
                    if (firstOrderedUser.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(firstOrderedUser.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }

                    lstMailAddresses.Add(delegatorFirstOrderedUser ?? firstOrderedUser);

                    if (isAdd || WFDeleteSignatureAndAddInRequestModified)
                    {
                        var selectedUserId = delegatorFirstOrderedUser?.UserId ?? firstOrderedUser.UserId;
                        requestSignatures.Add(new OverTimeRequestSignatureModel()
                        {
                            UserId = selectedUserId,
                            StepNumber = trackDetail.StepNumber,
                            Turn = (int)OverTimeRequestTurn.First,
                            Approved = (byte)Request_Status.Pending,
                            OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                            UserTypeCode = trackDetail.UserTypeId
                        });
                        // Later steps are neither delegated nor mailed here. A missing or inactive
                        // approver on a Skippable step is dropped, and every later step number
                        // moves down by the count dropped so far; e.g. steps 1 to 4 with step 2
                        // skipped are stored as 1, 2 and 3. A gap on a non-skippable step fails
                        // the save.
                        foreach (var stepDetail in track.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            var otherUser = employeeRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId,
                            stepDetail.UserTypeId, stepDetail.UserId);

                            if (otherUser == null || otherUser.UserId == 0)
                            {
                                if (stepDetail.Skippable)
                                {
                                    duplicateEmployeeCount++;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, stepDetail.UserTypeName);
                                return false;
                            }

                            if (otherUser != null && otherUser.Active == false)
                            {
                                if (stepDetail.Skippable)
                                {
                                    duplicateEmployeeCount++;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(otherUser.UserId.GetValueOrDefault()), stepDetail.UserTypeName);
                                return false;
                            }

                            // With IgnoreDuplicateUser on, an approver who already holds a
                            // signature on this request is not added again. This drop does not
                            // renumber later steps, unlike a skipped step.
                            if (otherUser != null && (!track.IgnoreDuplicateUser || !requestSignatures.Any(x => x.UserId == otherUser.UserId)))
                            {
                                requestSignatures.Add(new OverTimeRequestSignatureModel()
                                {
                                    UserId = otherUser.UserId,
                                    StepNumber = stepDetail.StepNumber - duplicateEmployeeCount,
                                    Approved = (byte)Request_Status.Pending,
                                    Turn = (int)OverTimeRequestTurn.Second,
                                    OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                                    UserTypeCode = stepDetail.UserTypeId
                                });
                            }
                        }
                    }
                }
                else
                {
                    // Unordered track: every step is resolved and mailed at once with Turn First.
                    // Skipped steps renumber later ones the same way as above, and a delegate with
                    // UserId 0 counts as missing.
                    foreach (var trackDetail in track.WF_TrackDetail)
                    {
                        var employee = employeeRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId,
                            trackDetail.UserTypeId, trackDetail.UserId);

                        if (employee == null || employee.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                duplicateEmployeeCount++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                            return false;
                        }
                        var delegatorEmployee = employeeDelegationRepositry.GetDelegatorId(overTimeRequest.RecordAddDate,
                            employee.EmployeeCode, RequestType.OverTimeRequest, overTimeRequest.EmployeeId);

                        if (delegatorEmployee != null && delegatorEmployee.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                duplicateEmployeeCount++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                            return false;
                        }

                        lstMailAddresses.Add(delegatorEmployee ?? employee);
                        if (isAdd || WFDeleteSignatureAndAddInRequestModified)
                        {
                            var selectedUserId = delegatorEmployee?.UserId ?? employee.UserId;
                            requestSignatures.Add(new OverTimeRequestSignatureModel()
                            {
                                UserId = selectedUserId,
                                StepNumber = trackDetail.StepNumber - duplicateEmployeeCount,
                                Approved = (byte)Request_Status.Pending,
                                Turn = (int)OverTimeRequestTurn.First,
                                OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                                UserTypeCode = trackDetail.UserTypeId
                            });
                        }
                    }
                }

                // The rows are stored together. userIdz gets the distinct user ids to notify: only
                // those with StepNumber 1 for an ordered track, all of them otherwise. With
                // nothing to store, the method still succeeds.
                if (requestSignatures.Any())
                {
                    var overTimeRequestSignatureRepository = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    overTimeRequestSignatureRepository.AddRange(requestSignatures);

                    userIdz = requestSignatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1)
                        .Select(x => x.UserId.GetValueOrDefault()).Distinct().ToList();

                    return (overTimeRequestSignatureRepository.OperationResult > 0);
                }

                return true;
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Request Signatures Error", false);

                DeleteAttachments(overTimeRequest);

                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Signature path for a request raised under a section other than the employee's. The
        /// section's manager (or delegate) signs first as step 0, then every track step follows
        /// with its own step number and Turn Second. Only new requests get rows, and only the
        /// manager is added to the mailing list. An exception is logged, the attachment is deleted
        /// and GeneralError is reported.
        /// </summary>
        private bool SaveRequestSignaturesWithSectionApproval(OverTimeRequestModel overTimeRequest, bool isAdd, ref string errorMessage,
          ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
                var section = sectionRepository.GetSectionByCode(overTimeRequest.SectionCode, DropDownTextKinds.English);
                // A section without a ManagerCode cannot give the first approval, so the save
                // fails with a message naming the section code.
                if (!section.ManagerCode.HasValue)
                {
                    errorMessage = string.Format(ValidationMessageRes.ManagerCodeNotFoundForSectionNeedApprove, overTimeRequest.SectionCode);
                    return false;
                }

                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // The manager is resolved by employee code, with user type and user id both passed
                // as 0.
                var employee = employeeRepository.GetEmployeeByUserType(section.ManagerCode.GetValueOrDefault(), 0, 0);

                var duplicateEmployeeCount = 0;

                var requestSignatures = new List<OverTimeRequestSignatureModel>();

                if (employee == null || employee.UserId == 0)
                {
                    errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, employee?.Name);
                    return false;
                }
                var employeeDelegationRepositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
                var delegatorEmployee = employeeDelegationRepositry.GetDelegatorId(overTimeRequest.RecordAddDate,
                  employee.EmployeeCode, RequestType.OverTimeRequest, overTimeRequest.EmployeeId);

                if (delegatorEmployee != null && delegatorEmployee.UserId == 0)
                {
                    errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, employee.Name);
                    return false;
                }
                var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                var track = trackRepository.GetById(overTimeRequest.TrackCode);
                lstMailAddresses.Add(delegatorEmployee ?? employee);
                if (isAdd)
                {
                    var trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();
                    var selectedUserId = delegatorEmployee?.UserId ?? employee.UserId;
                    // Step 0 places the manager before the track's own steps; the UserTypeCode is
                    // borrowed from the track's lowest step.
                    requestSignatures.Add(new OverTimeRequestSignatureModel()
                    {
                        UserId = selectedUserId,
                        StepNumber = 0,
                        Turn = (int)OverTimeRequestTurn.First,
                        Approved = (byte)Request_Status.Pending,
                        OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                        UserTypeCode = trackDetail.UserTypeId
                    });
                    // Missing approvers on Skippable steps are left out, but the remaining steps
                    // keep their original numbers. Delegates are not looked up for these steps.
                    foreach (var stepDetail in track.WF_TrackDetail)
                    {
                        var otherUser = employeeRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId,
                        stepDetail.UserTypeId, stepDetail.UserId);

                        if (otherUser == null || otherUser.UserId == 0)
                        {
                            if (stepDetail.Skippable)
                            {
                                duplicateEmployeeCount++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, stepDetail.UserTypeName);
                            return false;
                        }

                        requestSignatures.Add(new OverTimeRequestSignatureModel()
                        {
                            UserId = otherUser.UserId,
                            StepNumber = stepDetail.StepNumber,
                            Approved = (byte)Request_Status.Pending,
                            Turn = (int)OverTimeRequestTurn.Second,
                            OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                            UserTypeCode = stepDetail.UserTypeId
                        });
                    }


                    if (requestSignatures.Any())
                    {
                        var overTimeRequestSignatureRepository = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
                        overTimeRequestSignatureRepository.AddRange(requestSignatures);

                        // For an ordered track only step 1 users are notified, so the step 0
                        // manager is then left out of userIdz. Otherwise every distinct user is
                        // included.
                        userIdz = requestSignatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1)
                           .Select(x => x.UserId.GetValueOrDefault()).Distinct().ToList();

                        return (overTimeRequestSignatureRepository.OperationResult > 0);
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Replacement Employee Error", false);

                DeleteAttachments(overTimeRequest);

                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Builds the email for a request. The template is fetched for the given code and the
        /// employee's level. Its body and optional short message are filled through RazorParse with
        /// GetTemplateFields, the short message is stripped of HTML, and the subject may get the
        /// employee's name appended.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(OverTimeRequestModel overTimeRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            var signatureLink = GetSignatureLink((int)RequestType.OverTimeRequest, overTimeRequest.OverTimeRequestId.GetValueOrDefault());

            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = employeeRepository.GetEmpInfoForEmailTemplate(overTimeRequest.EmployeeId);
            var currentEmployee = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());
            var emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault(), null);

            var templateFields = GetTemplateFields(signatureLink, overTimeRequest, lstMailAddresses, employee, currentEmployee);
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            if (!string.IsNullOrEmpty(emailTemplate.MessageTemplate))
            {
                emailTemplate.MessageTemplate = emailTemplate.MessageTemplate.RazorParse(templateFields);
                emailTemplate.MessageTemplate = emailTemplate.MessageTemplate.HTMLStripper();
            }

            if (emailTemplate.SubjectAppendCode != null)
            {
                var appendString = string.Empty;
                // SubjectAppendCode selects the Arabic or English name to append after a space.
                // Any other code appends an empty string, which leaves a trailing space.
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeArabicName:
                        appendString = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeEnglishName:
                        appendString = employee.English_Name;
                        break;
                    default:
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + appendString;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Collects the values the email and push templates fill in. These are the employee,
        /// department and section names in both languages, the request date as yyyy-MM-dd, the
        /// minute and hour totals, the signing user, the receiver and the signature link.
        /// </summary>
        private OverTimeRequestFields GetTemplateFields(string signatureLink, OverTimeRequestModel overTimeRequest,
            List<EmployeeModel> lstMailAddresses, EmployeeModel employee, EmployeeModel currentEmployee)
        {
            string receiverUserNameAr;
            string receiverUserNameEn;
            // Several recipients are addressed collectively, with an Arabic collective word and
            // "All"; one recipient is addressed by name; with none, the names are empty.
            if (lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                if (lstMailAddresses.Count == 1)
                {
                    receiverUserNameAr = lstMailAddresses[index: 0].Arabic_Name;
                    receiverUserNameEn = lstMailAddresses[index: 0].English_Name;
                }
                else
                {
                    receiverUserNameAr = string.Empty;
                    receiverUserNameEn = string.Empty;
                }
            }

            return new OverTimeRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = overTimeRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                TotalMinutes = overTimeRequest.MinutesCount.ToString(),
                TotalHours = overTimeRequest.HoursCount.ToString(),
                SignatoryName = currentEmployee == null ? CurrentUser.Name : currentEmployee.English_Name,
                SignatoryNameAr = currentEmployee == null ? CurrentUser.Arabic_Name : currentEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };
        }

        /// <summary>
        /// Copies the model's attachment into the workflow attachment path for this request through
        /// AttachmentHelper; nothing happens without a FileName.
        /// </summary>
        private void SaveRequestFile(OverTimeRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.FileName))
            {
                string attFolderPath;
                var attFilePath = GetWorkFlowPathAttachment(model.FileName, model.OverTimeRequestId.GetValueOrDefault(), RequestType.OverTimeRequest, out attFolderPath);

                AttachmentHelper.SaveRequestFile(attFilePath, attFolderPath, model.FileName);
            }
        }

        /// <summary>
        /// Deletes a request. Only the creator may delete, and only before any approval; unlike
        /// editing, the status is not checked. Attachments are removed inside the scope once the
        /// row delete reports success. The audit log is written only after commit, and the workflow
        /// hub is started on success.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.OverTimeRequestDelete))
                return View(UnAuthorized);

            var operationResult = false;
            string message;
            try
            {
                var overTimeRequestRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
                var entity = overTimeRequestRepository.GetDetailsById(id);

                if (entity.HaveAnyApproval.GetValueOrDefault() == true || entity.RecordAddBy != CurrentUser.UserCode)
                {
                    return Json(new { success = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });
                }
                OverTimeRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The row is read for the audit log before deleting, since it cannot be read
                    // afterwards.
                    oldEntity = overTimeRequestRepository.GetByIdForLog(id);
                }

                using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
                {
                    overTimeRequestRepository.Delete(id);
                    if (overTimeRequestRepository.OperationResult > 0)
                    {
                        DeleteAttachments(entity);
                        operationResult = true;
                    }

                    if (operationResult)
                    {
                        transactionScope.Complete();
                    }
                }

                message = operationResult ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;

                //logging
                if (operationResult && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
            }
            catch (Exception exc)
            {
                operationResult = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Delete Overtime Request Error", false);
            }
            if (operationResult)
                StartWorkFlowHub(RequestType.OverTimeRequest);
            return Json(new { success = operationResult, message });
        }

        /// <summary>
        /// Logs a delete on a background thread, using captured copies of the request, user code
        /// and connection strings.
        /// </summary>
        private void LogDataDelete(OverTimeRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;

            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(delegate (object t)
            {
                var remarks = string.Format("Removing Overtime request for Employee {0}", oldEntity.EmployeeId);
                var remarksAr = string.Format("حذف طلب وقت إضافي للموظف {0}", oldEntity.EmployeeId);

                var loggingModels = new List<LoggingModel>();
                loggingModels.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                // Deleting a cancellation record (one with a CancelRequestNumber) also logs the
                // original request going from Closed true to Closed false.
                if (oldEntity.CancelRequestNumber != null)
                {
                    loggingModels.Add(new LoggingModel
                    {
                        OldEntity = new OverTimeRequestModel
                        {
                            OverTimeRequestId = oldEntity.CancelRequestNumber,
                            Closed = true
                        },
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new OverTimeRequestModel
                        {
                            OverTimeRequestId = oldEntity.CancelRequestNumber,
                            Closed = false
                        }
                    });
                }
                LogAsync(request, userCode, SystemMenus.OverTimeRequest, loggingModels, connectionString, loggingConnectionString);
            })
            {
                IsBackground = true
            };
            thread.Start();
        }
        /// <summary>
        /// Cancels a request by copying it into a new record that points back through
        /// CancelRequestNumber, with fresh pending approvals and no attachment. The copy goes
        /// through the normal track signatures. On success, emails, a push notification, the audit
        /// log and the workflow hub follow.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.OverTimeRequestCancel))
                return View(UnAuthorized);

            bool operationResult;
            var errorMessage = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            List<int> userIdz = new List<int>();
            try
            {
                var overTimeRequestRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
                var overTimeRequest = overTimeRequestRepository.GetById(id);

                // Clearing the id lets CancelOverTime insert the copy as a new row. The remaining
                // assignments reset it as a new, open, pending record, added now by the canceller.
                overTimeRequest.OverTimeRequestId = null;
                overTimeRequest.MainType = 1;
                overTimeRequest.Closed = false;
                overTimeRequest.CancelRequestNumber = id;
                overTimeRequest.RecordAddDate = clientDateTime;
                overTimeRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                overTimeRequest.RecordAddBy = CurrentUser.UserCode;
                overTimeRequest.DepartmentApproval = Request_Status.Pending;
                overTimeRequest.HRApproval = Request_Status.Pending;
                overTimeRequest.FileName = null;
                var toEmailList = new List<EmployeeModel>();
                using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // CancelOverTime returns the new record's id, which the signature rows, email
                    // and push notification then use.
                    overTimeRequest.OverTimeRequestId = overTimeRequestRepository.CancelOverTime(overTimeRequest);
                    if (overTimeRequestRepository.OperationResult > 0)
                    {
                        // isAdd is passed as true, so signature rows are always written for the
                        // cancellation copy.
                        operationResult = SaveRequestSignatures(overTimeRequest, true, ref errorMessage, ref toEmailList, ref userIdz);
                    }
                    else
                    {
                        operationResult = false;
                        errorMessage = OverTimeRequestRes.CancelOverTimeFailed;
                    }
                    if (operationResult)
                    {
                        transactionScope.Complete();
                    }
                }

                if (operationResult)
                {
                    errorMessage = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    var reqTypeObject = requestTypeRepository.GetById(Convert.ToInt32(RequestType.OverTimeRequest));
                    var emailTemplate = GetEmailTemplateForRequest(overTimeRequest, EmailTemplateCodes.CancelOverTimeRequest, toEmailList);
                    SendRequestNotification(reqTypeObject, RequestType.OverTimeRequest, overTimeRequest.TrackCode,
                    toEmailList, null, null, emailTemplate, overTimeRequest.OverTimeRequestId.GetValueOrDefault());

                    if (reqTypeObject.IsMobile)
                    {
                        var masterRequestsSignatureRepository = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
                        // The push notification looks up its first signature through
                        // MasterRequestsSignatureRepository, with the id cast to int.
                        var signatureId = masterRequestsSignatureRepository.GetSignatureIdForNotificationFirstSign((int)overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                        SendFirebaseNotification(overTimeRequest, new FirebaseNotificationCommenModel()
                        {
                            UserIdz = userIdz,
                            RequestType = (int)RequestType.OverTimeRequest,
                            TrackCode = overTimeRequest.TrackCode,
                            MailingList = toEmailList,
                            NotificationTemplateCode = 8,
                            SignatureLink = GetSignatureLink((int)RequestType.OverTimeRequest, overTimeRequest.OverTimeRequestId.GetValueOrDefault()),
                            FirebaseRequestDataModel = new FirebaseRequestDataModel()
                            {
                                RequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                                SignatureId = signatureId,
                                RequestType = (int)RequestType.OverTimeRequest,
                                StepNumber = 1
                            }
                        });
                    }

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Both ids are logged: the original being closed and the new cancellation
                        // record.
                        LogDataCancel(id, overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                    }
                }
            }
            catch (Exception exc)
            {
                operationResult = false;
                errorMessage = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Cancel Overtime Request Error", false);
            }
            if (operationResult)
                StartWorkFlowHub(RequestType.OverTimeRequest);
            return Json(new { success = operationResult, message = errorMessage });
        }
        /// <summary>
        /// Logs a cancellation on a background thread. It records the original request going from
        /// Closed false to Closed true, and the insert of the cancellation record, which is read by
        /// id inside the thread.
        /// </summary>
        private void LogDataCancel(long overtimeRequestId, long overtimeRequestIdCancelled)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;

            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(delegate (object t)
            {
                var overTimeRequestRepository = new OverTimeRequestRepository(connectionString, CurrentLanguage);
                var entity = overTimeRequestRepository.GetByIdForLog(overtimeRequestIdCancelled);
                var remarks = string.Format("Cancelling Overtime request for Employee {0}", entity.EmployeeId);
                var remarksAr = string.Format("إلغاء طلب وقت إضافي للموظف {0}", entity.EmployeeId);

                var loggingModels = new List<LoggingModel>();
                loggingModels.Add(new LoggingModel
                {
                    OldEntity = new OverTimeRequestModel
                    {
                        OverTimeRequestId = overtimeRequestId,
                        Closed = false
                    },
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Update,
                    NewEntity = new OverTimeRequestModel
                    {
                        OverTimeRequestId = overtimeRequestId,
                        Closed = true
                    }
                });
                loggingModels.Add(new LoggingModel
                {
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Insert,
                    NewEntity = entity
                });
                LogAsync(request, userCode, SystemMenus.OverTimeRequest, loggingModels, connectionString, loggingConnectionString);
            })
            {
                IsBackground = true
            };
            thread.Start();
        }
        /// <summary>
        /// Returns what the form needs when an employee is picked: the section code (as data), the
        /// overtime track, the cost center, whether the track can be changed (IsOverloadBudget)
        /// and, when allowed, the hourly salary.
        /// </summary>
        public JsonResult GetEmployeeInfo(int employeeCode)
        {
            var empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var sectionCode = empRepo.GetEmployeeSectionCode(employeeCode);
            var costCenter = empRepo.GetEmployeeCostCenter(employeeCode);
            var employeeTrackRepsitory = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            var employeeTrack = employeeTrackRepsitory.GetEmployeeTrack(employeeCode, (int)RequestType.OverTimeRequest);

            var monthelyWorkingDays = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            var dailytWorkingHours = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            var basicSalaryWithAllowances = empRepo.GetEmployeeBasicSalary(employeeCode);
            var oneHourSalary = basicSalaryWithAllowances / monthelyWorkingDays / dailytWorkingHours;


            // Cost is shown only when the employee is in CurrentUser.UserEmployeesFullOption and
            // WFCanShowCost is on; otherwise OneHourSalary is sent as null.
            var canShowCost = CurrentUser.UserEmployeesFullOption.Contains(employeeCode) && Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFCanShowCost").ConfigValue);

            return Json(new
            {
                data = sectionCode,
                TrackCode = employeeTrack.TrackId,
                TrackName = employeeTrack.TrackName,
                OneHourSalary = canShowCost ? oneHourSalary : (double?)null,
                CanEditTrackCode = employeeTrack.IsOverloadBudget,
                CostCenter = costCenter,
                CanShowCost = canShowCost
            }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Like GetEmployeeInfo but centred on the track. The employee's track lookup with the
        /// extra true flag is tried first, and the section code and, when allowed, the hourly
        /// salary come back with it.
        /// </summary>
        public JsonResult GetEmployeeTrackOverTimeHoursCount(int employeeId)
        {
            var otherEmployeeTrackRepository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
            var employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            var employeeTrack = employeeTrackRepository.GetEmployeeTrack(employeeId, (int)RequestType.OverTimeRequest, true);
            // Only when the first lookup returned no TrackId does the employee fall back to the
            // overload-budget track.
            if (!employeeTrack.TrackId.HasValue)
                employeeTrack = otherEmployeeTrackRepository.GetEmployeeTrackOverLoadBudget(employeeId, (int)RequestType.OverTimeRequest);


            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var sectionCode = employeeRepository.GetEmployeeSectionCode(employeeId);
            var monthelyWorkingDays = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            var dailytWorkingHours = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            var basicSalaryWithAllowances = employeeRepository.GetEmployeeBasicSalary(employeeId);
            var oneHourSalary = basicSalaryWithAllowances / monthelyWorkingDays / dailytWorkingHours;

            return Json(new
            {
                data = employeeTrack.TrackId,
                TrackName = employeeTrack.TrackName,
                OneHourSalary = CurrentUser.UserEmployeesFullOption.Contains(employeeId) && Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFCanShowCost").ConfigValue) ? oneHourSalary : (double?)null,
                IsOverloadBudget = employeeTrack.IsOverloadBudget,
                SectionCode = sectionCode
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Shows the report page, with the SQL filter built from the search placed in
        /// ViewBag.Filter.
        /// </summary>
        public ActionResult OverTimeRequestReport(RequestSearch searchModel)
        {
            var filter = GetOverTimeRequestFilter(searchModel);
            ViewBag.Filter = filter;
            if (Request.IsAjaxRequest())
                return PartialView("OverTimeRequestReport", searchModel);
            return View("OverTimeRequestReport", searchModel);
        }
        /// <summary>
        /// Builds a SQL WHERE clause as text for the report. "where 1=1" lets every condition start
        /// with AND. The first condition limits rows to the current user's own employee and the
        /// employees linked to that user in SecurityUserEmployee; each filled search field then
        /// adds one more condition.
        /// </summary>
        public StringBuilder GetOverTimeRequestFilter(RequestSearch searchModel)
        {
            var filterString = new StringBuilder();
            filterString.AppendLine("where 1=1");
            filterString.AppendLine($@"and([WF_OverTimeRequest].EmployeeId in (select EmployeeCode from SecurityUser where SecurityUserCode ={CurrentUser.UserCode})" +
                $@"or [WF_OverTimeRequest].EmployeeId in(select EmployeeCode from SecurityUserEmployee where SecurityUserCode = {CurrentUser.UserCode}))");

            if (searchModel.SrchEmployeeId.HasValue)
            {
                filterString.AppendLine($@"And  [WF_OverTimeRequest].EmployeeId = {searchModel.SrchEmployeeId}");
            }
            if (searchModel.SrchMainType != null)
            {
                filterString.AppendLine($@"And MainType = {searchModel.SrchMainType}");
            }
            // Creation dates use an exclusive upper bound of the next day, so a to-date of the 5th
            // keeps everything recorded during the 5th; request dates use an inclusive bound.
            // Dates are written as MM/dd/yyyy literals.
            if (searchModel.SrchFromDate != null)
            {
                filterString.AppendLine("AND [WF_OverTimeRequest].RecordAddDate >= '" + searchModel.SrchFromDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }
            if (searchModel.SrchToDate != null)
            {
                filterString.AppendLine("AND [WF_OverTimeRequest].RecordAddDate < '" + searchModel.SrchToDate.GetValueOrDefault().AddDays(1).ToString("MM/dd/yyyy") + "'");
            }
            if (searchModel.SrchRequestFromDate != null)
            {
                filterString.AppendLine("AND [WF_OverTimeRequest].RequestDate >= '" + searchModel.SrchRequestFromDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }
            if (searchModel.SrchRequestToDate != null)
            {
                filterString.AppendLine("AND [WF_OverTimeRequest].RequestDate <= '" + searchModel.SrchRequestToDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }
            if (!string.IsNullOrEmpty(searchModel.SrchSection))
            {
                // Single quotes in the section code are doubled so the value stays inside its SQL
                // string literal.
                filterString.AppendLine("AND Employees.SectionCode = '" + searchModel.SrchSection.Replace("'", "''") + "'");
            }
            // The Pending, Accepted and Refused boxes map to DepartmentApproval 0, 1 and 2. Each
            // of the seven non-empty combinations adds its condition; e.g. Pending with Refused
            // gives (0 or 2). With no box ticked, no approval filter is added.
            if (searchModel.DeptPending && !searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                filterString.AppendLine("And DepartmentApproval = 0 ");
            }
            if (!searchModel.DeptPending && searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                filterString.AppendLine("And DepartmentApproval = 1 ");
            }
            if (!searchModel.DeptPending && !searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                filterString.AppendLine("And DepartmentApproval = 2 ");
            }

            if (searchModel.DeptPending && searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                filterString.AppendLine("And (DepartmentApproval = 0 or DepartmentApproval = 1)");
            }
            if (!searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                filterString.AppendLine("And(DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }
            if (searchModel.DeptPending && !searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                filterString.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 2) ");
            }
            if (searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                filterString.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }

            if (searchModel.SrcGeneralTypeCode != null)
            {
                filterString.AppendLine($@"AND GeneralTypes.GeneralTypeCode = {searchModel.SrcGeneralTypeCode}");
            }

            var methodOfCalculateOverTime = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMethodOFCalculateOvertime").ConfigValue);
            var methodOfCalculateOverTime59 = methodOfCalculateOverTime == (int)OverTimeCalculateMethod.CalculateMethod59;
            // Under calculation method 59, each request appears once, joined either to no final
            // signature or to its latest one (the highest OverTimeRequestFinalSignatureId).
            if (methodOfCalculateOverTime59)
            {
                filterString.AppendLine("and  (OverTimeRequestFinalSignatureId is null or OverTimeRequestFinalSignatureId=(SELECT max(OverTimeRequestFinalSignatureId)  FROM WF_OverTimeRequestFinalSignature where WF_OverTimeRequest.OverTimeRequestId = WF_OverTimeRequestFinalSignature.OverTimeRequestId))");
            }
            return filterString;
        }
        /// <summary>
        /// Stores the request's attachment under the workflow module, keyed by the request type
        /// number padded to three digits and the request id padded to seven (id 42 becomes
        /// "0000042"). copyFile is passed through to SaveRequestFile. With no FileName nothing is
        /// stored and the result is true.
        /// </summary>
        private bool SaveAttachment(OverTimeRequestModel model, bool copyFile)
        {
            if (!string.IsNullOrEmpty(model.FileName))
            {
                var attFilePath = GetWorkFlowPathAttachment(model.FileName,
                    model.OverTimeRequestId.GetValueOrDefault(), RequestType.OverTimeRequest,
                    out string attFolderPath);
                var result = SaveRequestFile(CommonHelper.WorkFlowModuel,
                    ((int)RequestType.OverTimeRequest).ToString("000"),
                    model.OverTimeRequestId.GetValueOrDefault().ToString("0000000"), model.FileName,
                        attFolderPath, attFilePath, copyFile, true);

                return result;
            }
            return string.IsNullOrEmpty(model.FileName);
        }
        /// <summary>
        /// Removes the request's stored attachment, located by the same keys as in SaveAttachment;
        /// requests without a FileName are left alone.
        /// </summary>
        private void DeleteAttachments(OverTimeRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.FileName))
            {
                DeleteRequestFile(CommonHelper.WorkFlowModuel,
                    ((int)RequestType.OverTimeRequest).ToString("000"),
                    model.OverTimeRequestId.GetValueOrDefault().ToString("0000000"));
            }
        }
        /// <summary>
        /// Sends a push notification on a background thread. The connection string, language and
        /// current user are copied onto the notification model first, so the thread builds the
        /// template from those copies. Any exception inside the thread is logged and goes no
        /// further.
        /// </summary>
        private void SendFirebaseNotification(OverTimeRequestModel overTimeRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;

            var thread = new Thread(delegate (object t)
            {
                try
                {
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(overTimeRequest, firebaseNotification);
                    SendFirebaseNotification(firebaseNotification);
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Error send Firebase Notification Thread ");
                }
            })
            {
                IsBackground = true
            };
            thread.Start();
        }
        /// <summary>
        /// Fills the mobile template for the notification's code and request type, in both
        /// languages, through GetTemplateFields. The signer is looked up by employee code and, when
        /// that finds nothing, by user code.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(OverTimeRequestModel overTimeRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            var employeeRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var employee = employeeRepository.GetEmpInfoForEmailTemplate(overTimeRequest.EmployeeId);
            var mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var mobileNotificationTemplate = mobileNotificationTemplateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var currentEmployee = employeeRepository.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());
            if (currentEmployee == null)
                currentEmployee = employeeRepository.GetEmployeeNameByUserCode(firebaseNotification.CurrentUserCode);
            var templateFields = GetTemplateFields(firebaseNotification.SignatureLink, overTimeRequest, firebaseNotification.MailingList, employee, currentEmployee);
            mobileNotificationTemplate.Body = mobileNotificationTemplate.Body.RazorParse(templateFields);
            mobileNotificationTemplate.Arabic_Body = mobileNotificationTemplate.Arabic_Body.RazorParse(templateFields);
            return mobileNotificationTemplate;
        }
        #region Upload File
        /// <summary>
        /// Returns the upload dialog.
        /// </summary>
        public ActionResult OverTimeRequestTemplateUpload()
        {
            return PartialView();
        }
        /// <summary>
        /// Generates the Excel template for one payroll period. Column A holds employee codes, and
        /// each following column header is one day of the period as dd/MM/yyyy.
        /// </summary>
        public ActionResult DownloadFile(int year, int month)
        {
            ExcelPackage.LicenseContext = LicenseContext.Commercial;

            var startPeriod = Convert.ToInt32(AppBranchProperties.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var startDate = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), startPeriod);

            // When today's day of the month is before WFStartPeriodTransaction, the period starts
            // a month earlier. E.g. with start day 26, month April and today the 10th, the period
            // is 26 March to 25 April, giving 31 day columns. The comparison uses today's day, not
            // the requested month.
            if (startPeriod > Convert.ToInt32(DateTime.Now.Day))
                startDate = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), startPeriod).AddMonths(-1);

            var endDate = startDate.AddMonths(1).AddDays(-1);
            // numberOfDays counts both ends, so it is the period's full length in days.
            double numberOfDays = (endDate - startDate).TotalDays + 1;

            using (var excelPackage = new ExcelPackage())
            {
                var sheet = excelPackage.Workbook.Worksheets.Add("Sheet1");
                sheet.Cells[1, 1].Value = "EmployeeCode";

                for (int i = 1; i <= numberOfDays; i++)
                {
                    sheet.Cells[1, i + 1].Value = startDate.AddDays(i - 1).ToString("dd/MM/yyyy");
                }
                using (var stream = new MemoryStream())
                {
                    excelPackage.SaveAs(stream);
                    byte[] excelData = stream.ToArray();

                    return File(excelData, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "OverTimeRequestTemplate.xlsx");
                }
            }
        }
        /// <summary>
        /// Imports overtime from an uploaded sheet stored in the current user's temporary archive
        /// folder. All rows are validated first, and any error stops the import with nothing saved.
        /// Otherwise each row is saved as its own request in its own transaction, and failures are
        /// collected per row.
        /// </summary>
        [HttpPost]
        public ActionResult UploadFile(string fileName)
        {
            ExcelPackage.LicenseContext = LicenseContext.Commercial;
            var overTimeRequestParameter = GetOverTimeRequestParameter();

            // Only a name ending in .xlsx, in any letter case, is accepted.
            if (string.IsNullOrEmpty(fileName) || !Path.GetExtension(fileName).Equals(".xlsx", StringComparison.OrdinalIgnoreCase)) return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            try
            {
                var errorMessage = string.Empty;
                var newEntities = new List<long>();
                // Path.GetFileName keeps only the name part, so the file is always read from the
                // current user's temporary folder.
                var path = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), Path.GetFileName(fileName));

                byte[] bin = System.IO.File.ReadAllBytes(path);

                using (var package = new ExcelPackage(new MemoryStream(bin)))
                {
                    var worksheet = package.Workbook.Worksheets[0];
                    var employeeBasicSalaryLst = GetEmployeeBasicSalary();
                    var errorMessages = string.Empty;
                    // Salaries are loaded once for all employees and matched per row.
                    // ValidateUploadFile records its errors in OverTimeRequestExcelErrorLst and
                    // returns an empty list when there are any.
                    var overTimeRequestModels = ValidateUploadFile(worksheet, employeeBasicSalaryLst);

                    // With validation errors the response carries no text; the client reads the
                    // error rows through OverTimeRequestExcelErrorMsg_Read.
                    if (OverTimeRequestExcelErrorLst.Count > 0)
                    {
                        return Json(new { success = false, message = errorMessages });
                    }
                    bool anyRowFailed = false;
                    int totalRows = 0;
                    foreach (var overTimeRequest in overTimeRequestModels)
                    {
                        totalRows++;
                        // ValueProgressBar counts saved rows against the MaxProgressBar that
                        // ValidateUploadFile set for this phase.
                        Session["ValueProgressBar"] = totalRows;

                        var employeeBasicSalary = employeeBasicSalaryLst.Where(x => x.EmployeeCode == overTimeRequest.EmployeeId).FirstOrDefault();

                        var operationResult = SaveUploadRequest(overTimeRequest.EmployeeId, true, overTimeRequest,
                            ref newEntities, ref errorMessage, overTimeRequestParameter, employeeBasicSalary);
                        // A failed row does not stop later rows, and rows saved before it stay
                        // saved. Its message joins the error list, keyed by employee and date.
                        if (!operationResult)
                        {
                            anyRowFailed = true;
                            OverTimeRequestEmployeeErrorModel error = new OverTimeRequestEmployeeErrorModel();
                            error.EmployeeId = overTimeRequest.EmployeeId.ToString();
                            error.RequestDate = overTimeRequest.RequestDate.GetValueOrDefault();
                            error.MinutesCount = overTimeRequest.MinutesCount;
                            error.ErrorMsg = errorMessage;
                            AddUploadErrorsForEmp(error);
                        }

                    }
                    if (AppSettings.AuditingDataEnabled)
                        LogDataSaveUpload(newEntities);



                    // The hub is started after the loop even when some rows failed. success is
                    // false when any row failed, with a message saying the rest were saved.
                    StartWorkFlowHub(RequestType.OverTimeRequest);
                    return Json(new { success = !anyRowFailed, message = anyRowFailed ? ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows : ValidationMessageRes.SaveSuccess });
                }

            }
            catch (Exception ex)
            {
                // An exception anywhere, including while reading or validating the sheet, is
                // logged and answered with GeneralError.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Over Time Request  Upload File Error", false);
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Logs each imported request as an insert, all on one background thread. Each entry is
        /// attributed to the user linked to the request's employee, or 0 when there is none, and
        /// stamped with the request's RecordAddDate.
        /// </summary>
        private void LogDataSaveUpload(List<long> overtimeRequestIdz)
        {
            var request = HttpContext.Request;

            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var currentLanguage = CurrentLanguage;

            var thread = new Thread(delegate (object t)
            {
                var overTimeRequestRepository = new OverTimeRequestRepository(connectionString, currentLanguage);
                var securityUserRepository = new SecurityUserRepository(connectionString, currentLanguage);

                foreach (var overtimeRequestId in overtimeRequestIdz)
                {
                    var overTimeRequest = overTimeRequestRepository.GetByIdForLog(overtimeRequestId);
                    var userCode = securityUserRepository.GetUserCodeByEmployeeCode(overTimeRequest.EmployeeId);
                    var loggingModel = new LoggingModel
                    {
                        NewEntity = overTimeRequest,
                        Remarks = string.Format("Inserting Overtime request for Employee {0}", overTimeRequest.EmployeeId),
                        RemarksAr = string.Format("إضافة طلب وقت إضافي للموظف {0}", overTimeRequest.EmployeeId),
                        AuditType = AuditTypes.Insert
                    };
                    LogAsync(request, userCode.GetValueOrDefault(), SystemMenus.OverTimeRequest, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString, overTimeRequest.RecordAddDate);
                }

            })
            {
                IsBackground = true
            };
            thread.Start();
        }
        /// <summary>
        /// Saves one validated upload row in its own TransactionScope: cost, then the row, then
        /// standard track signatures. No attachment, email or push notification is sent. When
        /// auditing is on, the id is added to newEntities for the audit log.
        /// </summary>
        private bool SaveUploadRequest(int employeeCode, bool isAdd, OverTimeRequestModel overTimeRequest,
          ref List<long> newEntities, ref string message, OverTimeRequestParameter overTimeParameter, EmployeeBasicSalaryDto employeeBasicSalary)
        {
            var operationResult = false;
            var userIdz = new List<int>();

            using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
            {
                try
                {
                    var toEmailsList = new List<EmployeeModel>();

                    // employeeBasicSalary is read inside the try, so a row whose employee has no
                    // salary entry ends as GeneralError for that row.
                    var basicSalaryWithAllowances = employeeBasicSalary.Amount;
                    var costOfOvertimePerHour = basicSalaryWithAllowances / overTimeParameter.MonthelyWorkingDays / overTimeParameter.DailyWorkingHours;
                    overTimeRequest.Cost = Math.Round(overTimeRequest.HoursCountAfterFactor * costOfOvertimePerHour, 2);

                    overTimeRequest.RequesStatus = (byte)Request_Status.Pending;
                    operationResult = SaveOverTimeRequest(overTimeRequest, ref message);
                    if (!operationResult)
                    {
                        message = message + "(" + WFCommonRes.EmployeeCodeLabel + ":" + employeeCode.ToString() + ")";
                        return false;
                    }
                    if (operationResult)
                    {
                        // Upload rows always use the plain track signatures, never the
                        // section-approval path.
                        operationResult = SaveRequestSignatures(overTimeRequest, isAdd, ref message, ref toEmailsList, ref userIdz);
                    }
                    if (!operationResult)
                    {
                        message = message + "(" + WFCommonRes.EmployeeCodeLabel + ":" + employeeCode.ToString() + ")";
                        return false;
                    }

                    if (AppSettings.AuditingDataEnabled)
                    {
                        newEntities.Add(overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                    }
                    if (operationResult)
                        transactionScope.Complete();

                    message = operationResult ? ValidationMessageRes.SaveSuccessWithSendingEmail : message;
                }
                catch (Exception)
                {
                    message = ValidationMessageRes.GeneralError;
                    return false;
                }
            }
            return operationResult;
        }
        /// <summary>
        /// Reads the sheet, builds one request per filled day cell and validates each. Row 1 holds
        /// the dates, column A the employee codes, and every other cell the minutes for that
        /// employee on that day. Errors are collected per cell, and if any exist the method returns
        /// an empty list so nothing is saved. Session values drive the progress bar in two phases:
        /// StatusLabel "1" while validating and "2" for saving.
        /// </summary>
        public List<OverTimeRequestModel> ValidateUploadFile(ExcelWorksheet worksheet, List<EmployeeBasicSalaryDto> employeeBasicSalaryLst)
        {
            var errorsList = new List<string>();
            // Clears the errors of a previous upload. When TempData holds a list it is emptied in
            // place; otherwise a temporary empty dictionary is cleared.
            OverTimeRequestExcelErrorLst.Clear();
            var overTimeRequestModelLst = new List<OverTimeRequestModel>();
            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employeeData = employeeRepository.GetEmpDataLst();

            // The maximum is the number of data rows: the sheet's last used row minus the header.
            Session["MaxProgressBar"] = worksheet.Dimension.End.Row - 1;
            Session["StatusLabel"] = "1";

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            // Rows with an empty, non-numeric or non-positive employee code are skipped without an
            // error.
            for (var i = 2; i <= worksheet.Dimension.End.Row; i++)
            {
                Session["ValueProgressBar"] = i - 1;
                var number = worksheet.Cells[i, 1].Text;
                if (string.IsNullOrEmpty(number)) continue;

                int employeeCode;
                try
                {
                    employeeCode = Convert.ToInt32(worksheet.Cells[i, 1].Text);
                    if (employeeCode <= 0) continue;

                }
                catch (Exception)
                {
                    continue;
                }
                // An employee outside CurrentUser.UserEmployees gets one error for the whole row,
                // with no date, and none of that row's cells are read.
                var employeeFlag = CurrentUser.UserEmployees.Contains(employeeCode);
                if (!employeeFlag)
                {
                    errorsList.Add(
                        string.Format(OverTimeRequestRes.MsgEmployeeNumberIsInvalidYouAreNotAuthorized, employeeCode));
                    OverTimeRequestEmployeeErrorModel error = new OverTimeRequestEmployeeErrorModel();
                    error.EmployeeId = worksheet.Cells[i, 1].Text;
                    error.ErrorMsg = string.Join("<br/>", errorsList);
                    AddUploadErrorsForEmp(error);
                    errorsList.Clear();
                    continue;
                }
                var employeeBasicSalary = employeeBasicSalaryLst.Where(x => x.EmployeeCode == employeeCode).FirstOrDefault();

                var columns = worksheet.Dimension.Columns;
                // j runs from 1 to Columns − 1 and reads column j + 1, which covers column B
                // through the last used column; empty cells are skipped.
                for (var j = 1; j < columns; j++)
                {
                    OverTimeRequestEmployeeErrorModel error = new OverTimeRequestEmployeeErrorModel();
                    var value = worksheet.Cells[i, j + 1].Text;
                    if (string.IsNullOrWhiteSpace(value)) continue;

                    // Minutes text that is not a whole number throws here, outside any handler in
                    // this method, and ends the import through UploadFile's catch. A zero or
                    // negative value only adds an error.
                    var numberOfMinutes = Convert.ToInt32(worksheet.Cells[i, j + 1].Text ?? "0");
                    if (numberOfMinutes <= 0)
                    {
                        errorsList.Add(string.Format(OverTimeRequestRes.MsgEmployeeCodeThenumberMinutesMustBeGreaterThan, numberOfMinutes));
                    }

                    // The date comes from this column's header cell and is parsed with the current
                    // culture; an empty header adds an error.
                    var weekEndDate = worksheet.Cells[1, j + 1].Value?.ToString();
                    if (string.IsNullOrEmpty(weekEndDate))
                    {
                        errorsList.Add(OverTimeRequestRes.MsgRequestDateRequired);
                    }
                    var endDate = Convert.ToDateTime(weekEndDate);
                    var employee = employeeData.Where(x => x.EmployeeCode == employeeCode).FirstOrDefault();
                    // TrackId is not set here, so the request starts with TrackCode 0 and
                    // ValidateOverTimeRequestFront looks the track up.
                    var model = new OverTimeRequestTemplateExcelDataUpload
                    {
                        EmployeeId = employeeCode,
                        RequestDate = Convert.ToDateTime(weekEndDate),
                        RequestDateTo = endDate,
                        MinutesCount = numberOfMinutes,
                        ClientDateTime = clientDateTime,
                        SectionCode = employee.SectionCode,
                        CostCenter = employee.CostCenter
                    };

                    var overTimeRequest = PrepareOverTimeRequestObject(model);

                    // All messages for one cell are joined with <br/> into one entry, keyed by
                    // employee and date. A cell without errors is kept for saving.
                    ValidateOverTimeRequests(overTimeRequest, ref errorsList, employeeBasicSalary);
                    if (errorsList.Count > 0)
                    {
                        error.EmployeeId = worksheet.Cells[i, 1].Text;
                        error.RequestDate = Convert.ToDateTime(weekEndDate);
                        error.MinutesCount = numberOfMinutes;
                        error.ErrorMsg = string.Join("<br/>", errorsList);
                        AddUploadErrorsForEmp(error);
                        errorsList.Clear();
                    }
                    else if (errorsList.Count == 0)
                    {
                        overTimeRequestModelLst.Add(overTimeRequest);
                    }
                }
            }
            // Any error, in any row, rejects the whole file.
            if (OverTimeRequestExcelErrorLst.Count > 0)
            {
                return new List<OverTimeRequestModel>();
            }
            Session["MaxProgressBar"] = overTimeRequestModelLst.Count;
            Session["ValueProgressBar"] = 0;
            Session["StatusLabel"] = "2";

            return overTimeRequestModelLst;
        }
        /// <summary>
        /// Fills the derived values of an upload request and checks its limits. Minutes are TimeTo
        /// − TimeFrom, set to 0 when negative, plus 1440 when IsNextDay; hours, factored hours and
        /// minutes, and cost follow from that. It always returns true, and problems are only added
        /// to errorsList.
        /// </summary>
        private bool ValidateOverTimeRequestFront(OverTimeRequestModel overTimeRequest, ref List<string> errorsList, EmployeeBasicSalaryDto employeeBasicSalary)
        {
            var startPeriod = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

            var basicSalaryWithAllowances = employeeBasicSalary.Amount;
            var monthelyWorkingDays = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            var dailytWorkingHours = Convert.ToInt32(Helper.CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            var salaryForHour = basicSalaryWithAllowances / monthelyWorkingDays / dailytWorkingHours;

            // E.g. 150 minutes with factor 1.5 gives HoursCount 2.5, HoursCountAfterFactor 3.75
            // and MinutesCountAfterFactor 225; at 25 per hour, Cost is 93.75.
            double minutesCount = overTimeRequest.TimeTo.TotalMinutes - overTimeRequest.TimeFrom.TotalMinutes;

            if (minutesCount < 0)
                minutesCount = 0;

            if (overTimeRequest.IsNextDay)
            {
                var time = new TimeSpan(24, 0, 0);
                minutesCount += time.TotalMinutes;
            }
            overTimeRequest.MinutesCount = minutesCount;
            overTimeRequest.HoursCount = Math.Round(minutesCount / 60, 2);
            overTimeRequest.HoursCountAfterFactor = Math.Round((overTimeRequest.HoursCount * overTimeRequest.Factor).Value, 2);
            overTimeRequest.MinutesCountAfterFactor = Math.Round((minutesCount * overTimeRequest.Factor).Value, 2);
            overTimeRequest.Cost = Math.Round(overTimeRequest.HoursCountAfterFactor * salaryForHour, 2);



            var overTimeParameter = GetOverTimeRequestParameter();
            // The checks form one chain, so at most one of them reports: above
            // WFMaxOverTimeHoursCount, below WFMinOverTimeHoursCount, below the shift hours for
            // ShiftHour, or not above them for ShiftHourAndRest.
            if (overTimeRequest.HoursCount > overTimeParameter.WFMaxOverTimeHoursCount)
            {
                errorsList.Add(string.Format(OverTimeRequestRes.OverTimeRequired, overTimeParameter.WFMaxOverTimeHoursCount));
            }
            else if (overTimeRequest.HoursCount < overTimeParameter.WFMinOverTimeHoursCount)
            {
                errorsList.Add(string.Format(OverTimeRequestRes.MinHourOverTimeRequired, overTimeParameter.WFMinOverTimeHoursCount));
            }
            else if (overTimeRequest.OvertimeEffectCode == (int)OvertimeEffect.ShiftHour &&
                overTimeRequest.HoursCount < overTimeParameter.WFOverTimeNumberShiftHours)
            {
                errorsList.Add(string.Format(OverTimeRequestRes.OvertimeHoursShouldBeMoreThanOrEqualOverTimeShiftHours, overTimeParameter.WFOverTimeNumberShiftHours));
            }
            else if (overTimeRequest.OvertimeEffectCode == (int)OvertimeEffect.ShiftHourAndRest &&
                overTimeRequest.HoursCount <= overTimeParameter.WFOverTimeNumberShiftHours)
            {
                errorsList.Add(string.Format(OverTimeRequestRes.OvertimeHoursShouldBeMoreThanOverTimeShiftHours, overTimeParameter.WFOverTimeNumberShiftHours));
            }

            // A request without a track gets the employee's overtime track. With
            // WFChangeOvertimeTrack on, an overload-budget employee whose hours exceed
            // WFOverTimeHoursCountForChangeTrack and who still has no track falls back to the
            // overload-budget track. Having no track at the end is an error.
            if (overTimeRequest.TrackCode == 0)
            {
                if (overTimeParameter.WFChangeOvertimeTrack)
                {
                    var employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    var otherEmployeeTrackRepository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    var employeeTrack = employeeTrackRepository.GetEmployeeTrack(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest);

                    var isOverloadBudget = employeeTrack.IsOverloadBudget;
                    overTimeRequest.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                    if (isOverloadBudget && overTimeRequest.HoursCount > overTimeParameter.WFOverTimeHoursCountForChangeTrack)
                    {
                        if (overTimeRequest.TrackCode == 0)
                            overTimeRequest.TrackCode = otherEmployeeTrackRepository.GetEmployeeTrackOverLoadBudget(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest).TrackId.GetValueOrDefault();
                    }
                }
                else
                {
                    var employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    overTimeRequest.TrackCode = employeeTrackRepository.GetEmployeeTrack(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest).TrackId.GetValueOrDefault();
                }
                if (overTimeRequest.TrackCode == 0)
                {
                    errorsList.Add(string.Format(WFCommonRes.MsgEmployeeDontHavetrack, overTimeRequest.EmployeeId));
                }
            }
            return true;
        }
        /// <summary>
        /// Runs the derived-value checks and then OverTimeRequestValidation in Excel mode for one
        /// upload request, adding any message to errorsList. An exception becomes GeneralError
        /// tagged with the employee id. The same model instance is returned.
        /// </summary>
        private OverTimeRequestModel ValidateOverTimeRequests(OverTimeRequestModel overTimeRequestsForEmp, ref List<string> errorsList, EmployeeBasicSalaryDto employeeBasicSalary)
        {
            try
            {

                ValidateOverTimeRequestFront(overTimeRequestsForEmp, ref errorsList, employeeBasicSalary);
                string overtimeErrorMessage = string.Empty;
                var isValid = OverTimeRequestValidation(overTimeRequestsForEmp, ref overtimeErrorMessage, true);
                if (!isValid)
                    errorsList.Add(overtimeErrorMessage);

            }
            catch (Exception)
            {
                errorsList.Add(ValidationMessageRes.GeneralError + "_" + overTimeRequestsForEmp.EmployeeId);
            }
            return overTimeRequestsForEmp;
        }
        /// <summary>
        /// Turns one sheet cell into a request model. The header's day becomes both the from and to
        /// date, with Hijri copies. The minutes become a span starting at midnight; e.g. 150
        /// minutes gives TimeFrom 00:00 and TimeTo 02:30. The current user is the creator, and
        /// DependOn is Holiday, so the attendance checks apply when eligibility checking is on.
        /// </summary>
        private OverTimeRequestModel PrepareOverTimeRequestObject(OverTimeRequestTemplateExcelDataUpload excelData)
        {
            var entity = new OverTimeRequestModel();
            entity.EmployeeId = excelData.EmployeeId;
            entity.RequestDate = excelData.RequestDate;
            entity.RequestDateTo = excelData.RequestDateTo;
            entity.RequestDateHijri = DateTimeUtilities.ConvertDateToHijri(excelData.RequestDate);
            entity.RequestDateToHijri = DateTimeUtilities.ConvertDateToHijri(excelData.RequestDateTo);
            entity.TimeFrom = new TimeSpan(0);
            entity.TimeTo = TimeSpan.FromMinutes(excelData.MinutesCount);
            entity.RecordAddDate = excelData.ClientDateTime;
            entity.AddDateHijri = DateTimeUtilities.ConvertDateToHijri(excelData.ClientDateTime);
            entity.RecordAddBy = CurrentUser.UserCode;
            entity.TrackCode = excelData.TrackId.GetValueOrDefault();
            entity.DependOn = (byte)OverDependOn.Holiday;
            entity.OvertimeEffectCode = 0;

            entity.CostCenter = excelData.CostCenter;
            entity.SectionCode = excelData.SectionCode;

            // Uploaded requests always get overtime type code 1 and factor 1.5, so 2 hours count
            // as 3.
            entity.OvertimeTypeCode = 1;
            entity.Factor = 1.5;

            return entity;
        }
        /// <summary>
        /// Adds one error under the key "employeeId_requestDate" and stores the dictionary back
        /// into TempData. Dictionary.Add throws when the key already exists, e.g. when the same
        /// employee and date are reported twice.
        /// </summary>
        public void AddUploadErrorsForEmp(OverTimeRequestEmployeeErrorModel error)
        {
            var updatedInsertedIrregularErrorLst = OverTimeRequestExcelErrorLst;
            updatedInsertedIrregularErrorLst.Add(error.EmployeeId + "_" + error.RequestDate, error);
            OverTimeRequestExcelErrorLst = updatedInsertedIrregularErrorLst;
        }
        /// <summary>
        /// Grid source for the upload errors; an empty list is returned when none are stored.
        /// </summary>
        public ActionResult OverTimeRequestExcelErrorMsg_Read([DataSourceRequest] DataSourceRequest request)
        {
            if (OverTimeRequestExcelErrorLst.Count > 0)
            {
                IEnumerable<OverTimeRequestEmployeeErrorModel> test = OverTimeRequestExcelErrorLst.Select(p => p.Value);

                return Json(test.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

            return Json(new List<OverTimeRequestEmployeeErrorModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Polled by the client during an upload. Returns the session's progress maximum, value and
        /// phase label, which are null until an upload has set them.
        /// </summary>
        public JsonResult GetProgressBarData()
        {
            var MaxProgressBar = Session["MaxProgressBar"];
            var ValueProgressBar = Session["ValueProgressBar"];
            var StatusLabel = Session["StatusLabel"];
            return Json(new { max = MaxProgressBar, value = ValueProgressBar, status = StatusLabel }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the employee code and amount for every employee from Salary_Details joined to
        /// Basis, limited by the query's OutofTotal and BandCode conditions. The upload takes each
        /// row's salary from this list instead of querying per employee.
        /// </summary>
        private List<EmployeeBasicSalaryDto> GetEmployeeBasicSalary()
        {
            var query = new StringBuilder();
            query = query.AppendLine(" SELECT   [EmployeeCode]  ,[Amount] ");
            query = query.AppendLine(" FROM [dbo].[Salary_Details] ");
            query = query.AppendLine(" inner join [dbo].[Basis] on [dbo].[Basis].[BandCode] = [dbo].Salary_Details.BandCode ");
            query = query.AppendLine(" where  [dbo].[Basis].OutofTotal=0 and [dbo].[Basis].BandCode=1");

            return DapperDataLayer.Query<EmployeeBasicSalaryDto>(ConnectionString, query.ToString(), null).ToList();
        }

        #endregion
        #endregion
    }
}
