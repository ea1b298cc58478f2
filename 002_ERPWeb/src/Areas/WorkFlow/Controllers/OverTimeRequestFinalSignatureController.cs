/*
 * Serves the final-signature step of the overtime-request workflow as MVC actions plus private
 * helpers. Read actions load the requests pending for the current user. They recompute each row's
 * attendance window, shift times and actual minutes from attendance records, shift types, overtime
 * types and any linked vacation or permission request. The GET Save builds the same figures for
 * one request's signing form. The POST Save validates each submitted signature, rewrites request
 * figures and saves the signature in its own transaction, and collects successful rows. Only after
 * the whole batch does it hand those rows to background threads for mail, mobile push and audit
 * logging.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Controller for the final overtime signature screens. It holds no instance state of its own,
    /// and every action builds fresh repositories from the base controller's ConnectionString and
    /// CurrentLanguage.
    /// </summary>
    public class OverTimeRequestFinalSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Fixes this controller to the overtime request type. The enum feeds mail and hub calls,
        /// and the int form is used for repository lookups and notification payloads.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.OverTimeRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        /// <summary>
        /// Index only prepares ViewBag data; the grid rows come later from
        /// OverTimeRequestFinal_Read.
        /// </summary>
        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Users without the show-index privilege get the UnAuthorized view instead of the
            // page, before any data is loaded.
            if (!CheckAuthorization((int)UserPrivileges.FinalOverTime_ShowIndexPage))
            {
                return View(UnAuthorized);
            }

            // The request-type record supplies the two flags that tell the view whether a comment
            // is required when refusing or approving.
            var repositoryRequestType = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = repositoryRequestType.GetById(RequestTypeInt);

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            // The config value is parsed with Convert.ToBoolean, so it must hold a boolean text
            // such as "true" or "false"; any other text throws here.
            var workingByAllowanceTypeMoneyAndBalance =
                Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);
            ViewBag.OvertimeEffect = CommonHelper.GetOverTimeAllowanceType(workingByAllowanceTypeMoneyAndBalance);

            // RequestId is put in ViewBag only when the URL carries one, so the view must handle
            // its absence.
            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }

            return View();
        }

        /// <summary>
        /// Serves the Kendo grid from a list cached in TempData. The repository is queried only on
        /// the first page or on an explicit search, and other pages and sorts reuse the cached
        /// list.
        /// </summary>
        public ActionResult OverTimeRequestFinal_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // A search always forces a reload even when the grid is not on page 1, so changed
            // filters never page through stale results.
            if (request.Page == 1 || isSearch == true)
            {
                // The filter is bound to the signed-in user regardless of what the client posted
                // in SrchUserId.
                searchModel.SrchUserId = CurrentUser.UserCode;
                var repository = new OverTimeRequestFinalSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["OverTimeRequestFinalSignatures"] =
                    repository.GetOverTimeRequestFinalsByUser(searchModel);
            }

            // Peek reads without marking the entry for removal, so the cached list survives for
            // the next paging request. If the entry is missing or of another type, the cast yields
            // null.
            var overTimes = TempData.Peek("OverTimeRequestFinalSignatures") as List<OverTimeRequestFinalSignatureModel>;
            return Json(overTimes.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the page that recalculates employees' overtime. The grid data comes from
        /// CalculateEmployeesOvertimeFinal_Read.
        /// </summary>
        public ActionResult CalculateEmployeesOvertime()
        {
            if (!CheckAuthorization((int)UserPrivileges.FinalOverTime_CalculateEmployeesOvertime))
            {
                return View(UnAuthorized);
            }

            var workingByAllowanceTypeMoneyAndBalance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);

            // The allowance-type choices depend on whether the system works with money and balance
            // together, as read from the config flag above.
            ViewBag.AllowanceType = CommonHelper.GetOverTimeAllowanceType(workingByAllowanceTypeMoneyAndBalance);

            return View();
        }

        /// <summary>
        /// Unlike OverTimeRequestFinal_Read, this read has no cache. Each call queries the
        /// repository and recomputes every row's attendance window, shift, overtime type and actual
        /// minutes before paging.
        /// </summary>
        public ActionResult CalculateEmployeesOvertimeFinal_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            searchModel.SrchUserId = CurrentUser.UserCode;
            var repo = new OverTimeRequestFinalSignatureRepository(ConnectionString, CurrentLanguage);
            var overTimeRequestsLst = repo.GetOverTimeCalculateEmployeesOvertime(searchModel);

            // WFStartPeriodTransaction is passed to GetEmployeeOverTimeMinutes for each row.
            // WFOvertimeFinalFromTimeAttandanceOnly decides whether attendance figures replace the
            // requested figures outright.
            var startPeriod = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var overtimeFinalFromTimeAttandance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFOvertimeFinalFromTimeAttandanceOnly").ConfigValue);
            var repositoryOVertimeType = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
            var overTimeRequestRepo = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // Each row is enriched in place, so the returned list carries the computed values and
            // not only what the repository stored.
            foreach (var overTimeRequest in overTimeRequestsLst)
            {
                var attendanceDate = overTimeRequest.RequestDate;
                double attendanceOverMinutesEvening = 0;
                double attendanceOverMinutesMorning = 0;
                double overMinutesEvening = 0;
                double overMinutesMorning = 0;
                // Attendance data for the employee on the request date supplies the actual
                // overtime window as "HH:mm" strings, the shift code and the attendance overtime
                // minutes.
                var employeeOverTime = empRepository.GetEmployeeOverTimeMinutes(overTimeRequest.EmployeeId, attendanceDate, startPeriod);
                var overTimeTo = employeeOverTime.overTimeTo;
                var overTimeFrom = employeeOverTime.overTimeFrom;
                var ShiftCode = employeeOverTime.ShiftCode;
                var overMinutes = employeeOverTime.overMinutes;

                // In attendance-only mode with both attendance times present, the overtime type is
                // re-derived from the actual window. It then replaces the row's stored type code,
                // and a missing factor result becomes 0.
                if (overtimeFinalFromTimeAttandance && !string.IsNullOrEmpty(overTimeFrom) && !string.IsNullOrEmpty(overTimeTo))
                {
                    // Only the first two parts of each time are used, so "17:30" or "17:30:00"
                    // both give 17:30. A value with no colon throws at the index.
                    var valuesFrom = overTimeFrom.Split(':');
                    var timeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);

                    var valuesTo = overTimeTo.Split(':');
                    var timeTo = new TimeSpan(Convert.ToInt32(valuesTo[0]), Convert.ToInt32(valuesTo[1]), 0);

                    var overTimeType = repositoryOVertimeType.GetOverTimeFactor(overTimeRequest.EmployeeId, overTimeRequest.RequestDate, timeFrom, timeTo);
                    overTimeRequest.OvertimeTypeCode = overTimeType.OvertimeTypeCode ?? 0;
                }

                var shiftName = string.Empty;
                var shiftFromTime = string.Empty;
                var shiftToTime = string.Empty;

                // A shift code of 0 or less means no shift, and the shift name and times then stay
                // empty strings.
                if (ShiftCode > 0)
                {
                    var repositoryLookup = new LookupRepository(ConnectionString, CurrentLanguage);
                    var shiftType = repositoryLookup.GetShiftType(ShiftCode);
                    // The display name follows the UI language, Arabic name for Arabic and the
                    // other name otherwise.
                    shiftName = CurrentLanguage == Languages.Arabic ? shiftType.Arabic_Name : shiftType.Name;
                    // Shift time type 1 takes the fixed start and end from the shift definition.
                    // Type 2 derives them from the actual check-in, and the type 2 branch also
                    // needs a non-empty AcTimeIn.
                    if ((int?)shiftType.ShiftTimeTypeCode == 1)
                    {
                        shiftFromTime = shiftType.ShiftTimeFrom;
                        shiftToTime = shiftType.ShiftTimeTo;
                    }
                    else if ((int?)shiftType.ShiftTimeTypeCode == 2 && !string.IsNullOrEmpty(employeeOverTime.AcTimeIn))
                    {
                        // For type 2 the shift starts at check-in and ends WorkingHours later. For
                        // example, AcTimeIn "08:15" with WorkingHours 8 adds 480 minutes, giving
                        // shiftToTime "16:15:00", which also becomes the start of the overtime
                        // window.
                        shiftFromTime = employeeOverTime.AcTimeIn;
                        var valuesFrom = employeeOverTime.AcTimeIn.Split(':');
                        var timeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);
                        shiftToTime = timeFrom.Add(new TimeSpan(0, (int)((shiftType.WorkingHours ?? 0) * 60), 0)).ToString();
                        overTimeFrom = shiftToTime;
                    }
                }

                string msgOverTimeDependOn = null;
                // The stored request is loaded separately because the morning/evening split and
                // the depend-on check need its requested TimeFrom, TimeTo, IsNextDay and link
                // fields.
                var overTimeRequestModel = overTimeRequestRepo.GetById(overTimeRequest.OverTimeRequestId.Value);
                // Only overtime type code 11 is split into morning and evening parts. For other
                // types the two split fields stay as the repository returned them.
                if (overTimeRequest.OvertimeTypeCode == 11)
                {
                    CakOverTimeMorningAndEvening(ref attendanceOverMinutesEvening, ref attendanceOverMinutesMorning, ref overMinutesEvening, ref overMinutesMorning, overTimeTo, overTimeFrom, overTimeRequestModel, repositoryOVertimeType);
                    // Each part takes the attendance figure when attendance-only mode is on.
                    // Otherwise it takes the smaller of attendance and requested, e.g. attendance
                    // 90 and requested 120 give 90, while attendance 150 and requested 120 give
                    // 120.
                    overTimeRequest.ActualMinutesMorning = overtimeFinalFromTimeAttandance || attendanceOverMinutesMorning < overMinutesMorning ? attendanceOverMinutesMorning : overMinutesMorning;
                    overTimeRequest.ActualMinutesEvening = overtimeFinalFromTimeAttandance || attendanceOverMinutesEvening < overMinutesEvening ? attendanceOverMinutesEvening : overMinutesEvening;
                }
                var dependOnTimeFrom = string.Empty;
                var dependOnTimeTo = string.Empty;
                // A non-zero DependOn lets a linked vacation (1) or permission request (2) replace
                // the attendance window and minutes before actual minutes are chosen.
                if (overTimeRequest.DependOn != 0)
                {
                    CheckOverTimeDependOn(overTimeRequestModel, ref overTimeTo, ref overTimeFrom, ref overMinutes, ref msgOverTimeDependOn,
                        ref dependOnTimeFrom, ref dependOnTimeTo, shiftToTime);
                }

                // Same rule for the total: the attendance minutes win in attendance-only mode,
                // otherwise the lower of attendance and requested MinutesCount is taken.
                overTimeRequest.ActualMinutes = overtimeFinalFromTimeAttandance || overMinutes < overTimeRequest.MinutesCount ? overMinutes : overTimeRequest.MinutesCount;

                // Once any signature on the request is done, the values recorded on that signature
                // override everything computed above, so the grid shows what the last signer
                // entered.
                var checkHaveAnySignatureDone = repo.CheckHaveAnySignatureDone(overTimeRequest.OverTimeRequestId.Value);
                if (checkHaveAnySignatureDone)// to get last signatures value
                {
                    var codeSigDone = repo.GetSignatureCodeDone(overTimeRequest.OverTimeRequestId.Value);
                    var signature = repo.GetById(codeSigDone);
                    overTimeRequest.ActualMinutes = signature.ActualMinutes;
                    overTimeRequest.ActualMinutesEvening = signature.ActualMinutesEvening;
                    overTimeRequest.ActualMinutesMorning = signature.ActualMinutesMorning;
                }

                // These assignments run after the override, so the attendance window, minutes and
                // shift data always reflect the fresh computation even when actual minutes came
                // from a signature.
                overTimeRequest.OverMinutes = overMinutes;
                overTimeRequest.OverTimeFromAttandance = overTimeFrom;
                overTimeRequest.OverTimeToAttandance = overTimeTo;
                overTimeRequest.ShiftName = shiftName;
                overTimeRequest.ShiftFromTime = shiftFromTime;
                overTimeRequest.ShiftToTime = shiftToTime;
                // The type name is looked up from the stored request's type code, not from a code
                // re-derived above, and GetById runs once for whichever language branch is taken.
                overTimeRequest.OvertimeTypeName = CurrentLanguage == Languages.Arabic ? repositoryOVertimeType.GetById(overTimeRequestModel.OvertimeTypeCode).Arabic_Name : repositoryOVertimeType.GetById(overTimeRequestModel.OvertimeTypeCode).Name;
            }

            return Json(overTimeRequestsLst.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the signing form for one request. The ids arrive encrypted in the URL and are
        /// decrypted, then the stored request and attendance data are turned into proposed actual
        /// minutes, factors and a balance-day figure. The model is shown as a partial view for AJAX
        /// calls and a full view otherwise.
        /// </summary>
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            if (!CheckAuthorization((int)UserPrivileges.FinalOverTime_SaveSignature))
            {
                return View(UnAuthorized);
            }

            // strId is the final-signature row id and strRequestId the overtime request id. Both
            // must decrypt to numeric text, or Convert throws.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));

            var repository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            var overTimeRequestModel = repository.GetById(requestId);

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employeeInfo = empRepository.GetEmployeeInfo(overTimeRequestModel.EmployeeId);
            // The employee image is fetched asynchronously and attached to the employee info shown
            // at the top of the form.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.OverTimeRequestModel = overTimeRequestModel;

            var currentEgyptianTime = GetClientDateTime(DateTime.UtcNow);
            var startPeriod = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var overtimeFinalFromTimeAttandance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFOvertimeFinalFromTimeAttandanceOnly").ConfigValue);
            double attendanceOverMinutesEvening = 0;
            double attendanceOverMinutesMorning = 0;
            double overMinutesEvening = 0;
            double overMinutesMorning = 0;
            bool cantEdit = false;
            // A request without a date is looked up with DateTime.MinValue, so attendance for it
            // is whatever the repository returns for that date.
            var attendanceDate = overTimeRequestModel.RequestDate ?? DateTime.MinValue;

            var repositoryOVertimeType = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
            var employeeOverTime = empRepository.GetEmployeeOverTimeMinutes(overTimeRequestModel.EmployeeId, attendanceDate, startPeriod);
            var overTimeTo = employeeOverTime.overTimeTo;
            var overTimeFrom = employeeOverTime.overTimeFrom;
            var ShiftCode = employeeOverTime.ShiftCode;
            var overMinutes = employeeOverTime.overMinutes;

            // The before-shift option applies only when the requested end time is at or before the
            // attendance shift start. In that case the window is later rebuilt from check-in to
            // shift start.
            var calculateOvertimeBeforeShift = Convert.ToBoolean(CommonHelper.GetConfigParameter("WfCalculateOvertimeBeforeShift").ConfigValue);
            var isOvertimeBeforeShift = false;

            if (employeeOverTime.ShiftTimeFrom != null)
            {
                var shiftTimeFromVal = employeeOverTime.ShiftTimeFrom.Split(':');
                var shiftTimeFrom = new TimeSpan(Convert.ToInt32(shiftTimeFromVal[0]), Convert.ToInt32(shiftTimeFromVal[1]), 0);

                // For example, a request ending 07:45 with a shift starting 08:00 counts as
                // before-shift when the config flag is on.
                isOvertimeBeforeShift = calculateOvertimeBeforeShift && overTimeRequestModel.TimeTo <= shiftTimeFrom;
            }

            var ShiftName = string.Empty;
            var shiftFromTime = string.Empty;
            var shiftToTime = string.Empty;

            if (ShiftCode > 0)
            {
                var repositoryLookup = new LookupRepository(ConnectionString, CurrentLanguage);
                var shiftType = repositoryLookup.GetShiftType(ShiftCode);
                ShiftName = CurrentLanguage == Languages.Arabic ? shiftType.Arabic_Name : shiftType.Name;
                // Here every shift type other than 2 with a check-in falls to the fixed shift
                // times, whereas the grid read accepts only type 1 for that.
                if ((int?)shiftType.ShiftTimeTypeCode == 2 && !string.IsNullOrEmpty(employeeOverTime.AcTimeIn))
                {
                    shiftFromTime = employeeOverTime.AcTimeIn;

                    var valuesFrom = employeeOverTime.AcTimeIn.Split(':');
                    var timeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);

                    // Shift end is check-in plus WorkingHours, and it also becomes the overtime
                    // start, so the factor lookup below sees the adjusted window.
                    shiftToTime = timeFrom.Add(new TimeSpan(0, (int)((shiftType.WorkingHours ?? 0) * 60), 0)).ToString();
                    overTimeFrom = shiftToTime;
                }
                else
                {
                    shiftFromTime = shiftType.ShiftTimeFrom;
                    shiftToTime = shiftType.ShiftTimeTo;
                }
            }

            // In attendance-only mode, missing attendance times block editing and show a message.
            // The form still renders with whatever values follow.
            if (overtimeFinalFromTimeAttandance && (string.IsNullOrEmpty(overTimeFrom) || string.IsNullOrEmpty(overTimeTo)))
            {
                ViewBag.ErrorMessage = OverTimeRequestRes.MsgOvertimeFinalFromTimeAttandanceNotVaild;
                cantEdit = true;
            }

            if (overtimeFinalFromTimeAttandance && !string.IsNullOrEmpty(overTimeFrom) && !string.IsNullOrEmpty(overTimeTo))
            {
                var valuesFrom = overTimeFrom.Split(':');
                var timeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);

                var valuesTo = overTimeTo.Split(':');
                var timeTo = new TimeSpan(Convert.ToInt32(valuesTo[0]), Convert.ToInt32(valuesTo[1]), 0);

                // The overtime type is re-derived from the attendance window and written onto the
                // loaded request model, so the type name, factor and split below use it.
                var overTimeTypeFactor = repositoryOVertimeType.GetOverTimeFactor(overTimeRequestModel.EmployeeId, overTimeRequestModel.RequestDate, timeFrom, timeTo);
                overTimeRequestModel.OvertimeTypeCode = overTimeTypeFactor.OvertimeTypeCode ?? 0;
            }

            // The morning/evening split fills the four ref variables. For every other type they
            // stay at 0.
            if (overTimeRequestModel.OvertimeTypeCode == 11)
            {
                CakOverTimeMorningAndEvening(ref attendanceOverMinutesEvening, ref attendanceOverMinutesMorning, ref overMinutesEvening, ref overMinutesMorning, overTimeTo, overTimeFrom, overTimeRequestModel, repositoryOVertimeType);
            }

            ViewBag.OvertimeTypeName = CurrentLanguage == Languages.Arabic ? repositoryOVertimeType.GetById(overTimeRequestModel.OvertimeTypeCode).Arabic_Name : repositoryOVertimeType.GetById(overTimeRequestModel.OvertimeTypeCode).Name;

            string msgOverTimeDependOn = null;
            var dependOnTimeFrom = string.Empty;
            var dependOnTimeTo = string.Empty;
            // The depend-on adjustment can replace the window and minutes with those of a linked
            // vacation or permission request and set a message for the view.
            if (overTimeRequestModel.DependOn != 0)
                CheckOverTimeDependOn(overTimeRequestModel, ref overTimeTo, ref overTimeFrom, ref overMinutes, ref msgOverTimeDependOn, ref dependOnTimeFrom, ref dependOnTimeTo, shiftToTime);

            // The before-shift rebuild runs last and so overrides any depend-on result. For
            // example, check-in 06:30 and shift start 08:00 give 90 over-minutes. It needs a
            // non-null AcTimeIn.
            if (isOvertimeBeforeShift)
            {
                overTimeFrom = employeeOverTime.AcTimeIn;
                var valuesFrom = overTimeFrom.Split(':');
                var timeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);

                overTimeTo = employeeOverTime.ShiftTimeFrom;
                var valuesOverTimeTo = overTimeTo.Split(':');
                var overTimeToTime = new TimeSpan(Convert.ToInt32(valuesOverTimeTo[0]), Convert.ToInt32(valuesOverTimeTo[1]), 0);

                overMinutes = (overTimeToTime - timeFrom).TotalMinutes;
            }

            // Both the attendance-based and the requested minutes go to the view so the signer can
            // compare them with the proposed actual values.
            ViewBag.OverMinutes = overMinutes;
            ViewBag.MsgOverTimeDependOn = msgOverTimeDependOn;
            ViewBag.DependOnTimeFrom = dependOnTimeFrom;
            ViewBag.DependOnTimeTo = dependOnTimeTo;

            ViewBag.ShiftName = ShiftName;
            ViewBag.ShiftFromTime = shiftFromTime;
            ViewBag.ShiftToTime = shiftToTime;

            ViewBag.OverMinutesEvening = overMinutesEvening;
            ViewBag.OverMinutesMorning = overMinutesMorning;

            ViewBag.AttandanceOverMinutesEvening = attendanceOverMinutesEvening;
            ViewBag.AttandanceOverMinutesMorning = attendanceOverMinutesMorning;

            // Proposed actual values are computed first and then replaced by the last done
            // signature's values if one exists, matching the grid read.
            var repo = new OverTimeRequestFinalSignatureRepository(ConnectionString, CurrentLanguage);
            var isHaveAnySignatureDone = repo.CheckHaveAnySignatureDone(requestId);

            // Nullable doubles let a previous signature's empty values pass through unchanged.
            // Computed values are never null.
            double? actualMinutes = overtimeFinalFromTimeAttandance || overMinutes < overTimeRequestModel.MinutesCount ? overMinutes : overTimeRequestModel.MinutesCount;
            double? actualMinutesEvening = overtimeFinalFromTimeAttandance || attendanceOverMinutesEvening < overMinutesEvening ? attendanceOverMinutesEvening : overMinutesEvening;
            double? actualMinutesMorning = overtimeFinalFromTimeAttandance || attendanceOverMinutesMorning < overMinutesMorning ? attendanceOverMinutesMorning : overMinutesMorning;


            if (isHaveAnySignatureDone)// to get last signatures value
            {
                var codeSigDone = repo.GetSignatureCodeDone(requestId);
                var signature = repo.GetById(codeSigDone);
                 actualMinutes = signature.ActualMinutes;
                 actualMinutesEvening = signature.ActualMinutesEvening;
                 actualMinutesMorning = signature.ActualMinutesMorning;
            }

            // The request's effect picks the factor: Balance uses BalanceFactor when it is set and
            // positive, and every other case uses Factor.
            var overTimeType = repositoryOVertimeType.GetById(overTimeRequestModel.OvertimeTypeCode);
            var factor = overTimeType.Factor;
            if (overTimeRequestModel.OvertimeEffectCode == (int)OvertimeEffect.Balance && overTimeType.BalanceFactor != null && overTimeType.BalanceFactor > 0)
            {
                factor = overTimeType.BalanceFactor ?? 0;
            }
            ViewBag.Factor = factor;

            // Both split factors default to 0 so the view always has a number, even for types
            // other than 11.
            ViewBag.FactorMorning = 0d;
            ViewBag.FactorEvening = 0d;
            if (overTimeRequestModel.OvertimeTypeCode == 11)
            {
                // For type 11 the morning factor comes from overtime type 8 and the evening factor
                // from type 9, each swapped for its BalanceFactor under the same Balance rule.
                var overTimeTypeMorning = repositoryOVertimeType.GetById(8);
                var overTimeTypeEvening = repositoryOVertimeType.GetById(9);
                ViewBag.FactorMorning = overTimeTypeMorning.Factor;
                ViewBag.FactorEvening = overTimeTypeEvening.Factor;

                if (overTimeRequestModel.OvertimeEffectCode == (int)OvertimeEffect.Balance && overTimeTypeMorning.BalanceFactor != null && overTimeTypeMorning.BalanceFactor > 0)
                {
                    ViewBag.FactorMorning = overTimeTypeMorning.BalanceFactor;
                }
                if (overTimeRequestModel.OvertimeEffectCode == (int)OvertimeEffect.Balance && overTimeTypeEvening.BalanceFactor != null && overTimeTypeEvening.BalanceFactor > 0)
                {
                    ViewBag.FactorEvening = overTimeTypeEvening.BalanceFactor;
                }
            }

            // BalanceDueDay defaults to 1 and is recomputed only when hours are placed against
            // shift hours and the effect is Balance.
            ViewBag.BalanceDueDay = 1;
            var placementOvertimeFinalHoursToShifthours = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFPlacementOvertimeFinalHoursToShifthours").ConfigValue);
            if (placementOvertimeFinalHoursToShifthours && overTimeRequestModel.OvertimeEffectCode == (int)OvertimeEffect.Balance)
            {
                var overTimeNumberShiftHours = Convert.ToDouble(CommonHelper.GetConfigParameter("WFOverTimeNumberShiftHours").ConfigValue);
                if (overTimeRequestModel.OvertimeTypeCode == 11)
                {
                    // Each part is minutes times factor divided by 60 and by the configured shift
                    // hours, rounded to two places. For example, 240 morning minutes at 1.5 with 8
                    // shift hours give 0.75, and 160 evening minutes give 0.5, so the sum is 1.25.
                    var balanceDueDayMorning = Math.Round((actualMinutesMorning.GetValueOrDefault() * ViewBag.FactorMorning / 60 / overTimeNumberShiftHours), 2);
                    var balanceDueDayEvening = Math.Round((actualMinutesEvening.GetValueOrDefault() * ViewBag.FactorEvening / 60 / overTimeNumberShiftHours), 2);

                    ViewBag.BalanceDueDay = Math.Round(balanceDueDayMorning + balanceDueDayEvening, 2);
                }
                else
                {
                    // Single-part case with the same formula, e.g. 240 actual minutes at factor
                    // 1.5 and 8 shift hours: 240*1.5/60/8 = 0.75 days.
                    ViewBag.BalanceDueDay = Math.Round(actualMinutes.GetValueOrDefault() * factor / 60 / overTimeNumberShiftHours, 2);
                }
            }

            // The form model carries the signature id and request id back to the POST Save,
            // together with the proposed minutes, the type and the attendance window.
            var model = new OverTimeRequestFinalSignatureModel
            {
                OverTimeRequestFinalSignatureId = id,
                OverTimeRequestId = requestId,
                ActualMinutes = actualMinutes,
                ActualMinutesMorning = actualMinutesMorning,
                ActualMinutesEvening = actualMinutesEvening,
                OvertimeTypeCode = overTimeRequestModel.OvertimeTypeCode,
                OverTimeFromAttandance = overTimeFrom,
                OverTimeToAttandance = overTimeTo,
                CantEdit = cantEdit
            };

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedcommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // The explicit cast to ActionResult gives both branches of the conditional one common
            // type.
            return Request.IsAjaxRequest() ? PartialView(model) : (ActionResult)View(model);
        }

        /// <summary>
        /// Adjusts the overtime window for requests that depend on another request. DependOn 1 uses
        /// the employee's vacation-by-time in the request's date range. DependOn 2 uses the linked
        /// permission request, trimmed by the shift end. Any other value leaves every ref argument
        /// untouched.
        /// </summary>
        private void CheckOverTimeDependOn(OverTimeRequestModel overTimeRequestModel,
            ref string overTimeTo, ref string overTimeFrom, ref double overMinutes, ref string msgOverTimeDependOn,
            ref string dependOnTimeFrom, ref string dependOnTimeTo, string shiftToTimeStr)
        {
            // With no vacation found, only the message is set, and the window and minutes keep
            // their incoming values.
            if (overTimeRequestModel.DependOn == 1)
            {
                var empVacationRepo =
                    new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
                var employeeVacationRequest = empVacationRepo.CheckIfEmpHaveVacationByTime(
                    overTimeRequestModel.EmployeeId, overTimeRequestModel.RequestDate.GetValueOrDefault(),
                    overTimeRequestModel.RequestDateTo.GetValueOrDefault());

                if (employeeVacationRequest == null)
                {
                    msgOverTimeDependOn = OverTimeRequestRes.MsgEmpDontHaveVacationByTime;
                }
                else
                {
                    // The vacation's own times replace the window, and minutes are its length,
                    // e.g. 13:00 to 15:30 gives 150.
                    overTimeFrom = employeeVacationRequest.TimeFrom.ToString();
                    overTimeTo = employeeVacationRequest.TimeTo.ToString();
                    overMinutes = employeeVacationRequest.TimeTo.GetValueOrDefault().TotalMinutes -
                                  employeeVacationRequest.TimeFrom.GetValueOrDefault().TotalMinutes;
                }
            }
            else if (overTimeRequestModel.DependOn == 2)
            {
                var empPermReqRepo =
                    new PermissionRequestRepository(ConnectionString, CurrentLanguage);
                // A missing PermissionRequestId only sets the message and leaves the window as it
                // was.
                if (overTimeRequestModel.PermissionRequestId == null)
                {
                    msgOverTimeDependOn = OverTimeRequestRes.MsgEmpDontHavePermissionsRequest;
                }
                else
                {
                    var employeePermissionsRequest =
                        empPermReqRepo.GetById(overTimeRequestModel.PermissionRequestId.GetValueOrDefault());
                    // The permission's original times are reported separately as
                    // dependOnTimeFrom/To, before any next-day change.
                    dependOnTimeFrom = employeePermissionsRequest.TimeFrom.ToString();
                    dependOnTimeTo = employeePermissionsRequest.TimeTo.ToString();


                    // The window is cleared first, so if neither case below matches, the result is
                    // an empty window with 0 minutes.
                    overTimeFrom = string.Empty;
                    overTimeTo = string.Empty;
                    overMinutes = 0;

                    // A permission that runs into the next day has 24 hours added to its end, e.g.
                    // 02:30 becomes 26:30, so it compares correctly against same-day times.
                    if (employeePermissionsRequest.IsNextDay)
                    {
                        var timeTo = new TimeSpan(0, employeePermissionsRequest.TimeTo.Hours + 24, employeePermissionsRequest.TimeTo.Minutes, employeePermissionsRequest.TimeTo.Seconds);
                        employeePermissionsRequest.TimeTo = timeTo;
                    }
                    // The variable named permissionEndingTime actually holds the parsed shift end.
                    // When shiftToTimeStr is empty or unparseable it stays at zero.
                    TimeSpan permissionEndingTime = default(TimeSpan);
                    // A shift end strictly inside the permission starts the window at the shift
                    // end. For example, permission 15:00–19:00 with shift end 16:00 gives
                    // 16:00–19:00 and 180 minutes.
                    if (!string.IsNullOrEmpty(shiftToTimeStr) && TimeSpan.TryParse(shiftToTimeStr, out permissionEndingTime) && permissionEndingTime > employeePermissionsRequest.TimeFrom && permissionEndingTime < employeePermissionsRequest.TimeTo)
                    {
                        overTimeFrom = permissionEndingTime.ToString();
                        overTimeTo = employeePermissionsRequest.TimeTo.ToString();
                        overMinutes = employeePermissionsRequest.TimeTo.TotalMinutes - permissionEndingTime.TotalMinutes;
                    }
                    else if (employeePermissionsRequest.TimeFrom >= permissionEndingTime)
                    {
                        // A permission starting at or after the shift end is used whole. This
                        // includes the zero shift end above, so a missing shift end always takes
                        // the full permission. A permission ending at or before the shift end
                        // matches neither case and stays empty.
                        overTimeFrom = employeePermissionsRequest.TimeFrom.ToString();
                        overTimeTo = employeePermissionsRequest.TimeTo.ToString();
                        overMinutes = employeePermissionsRequest.TimeTo.TotalMinutes - employeePermissionsRequest.TimeFrom.TotalMinutes;
                    }
                }
            }
        }

        /// <summary>
        /// Checks one submitted signature before saving and sets errorMessage on failure. It first
        /// checks the comment rules per Approved value and rejects 0, then checks that the stored
        /// signature row is waiting on the current user.
        /// </summary>
        private bool validateSaveSignature(OverTimeRequestFinalSignatureModel dto, ref string errorMessage)
        {
            // An empty comment with Approved 2 fails only when the request type requires a comment
            // on refusal. With a comment present the code skips straight to the turn checks.
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                var repositoryRequestType = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var isMandatory = repositoryRequestType.CheckSignatureRefusedComentMandatory(RequestTypeInt);

                if (isMandatory)
                {
                    errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == 1 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                var repositoryRequestType = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var isMandatory = repositoryRequestType.CheckSignatureApprovedComentMandatory(RequestTypeInt);

                if (isMandatory)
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

            // The stored signature row decides whose turn it is, so this reads the database state
            // rather than trusting the posted Turn.
            var repositoryRequestSignature = new OverTimeRequestFinalSignatureRepository(ConnectionString, CurrentLanguage);
            var overTimeNextSignatureUsersDb = repositoryRequestSignature.GetById(dto.OverTimeRequestFinalSignatureId);

            // Turn 1 is the value the POST Save stamps on signed rows, so a row already at 1
            // cannot be signed again.
            if (overTimeNextSignatureUsersDb.Turn == 1)
            {
                errorMessage = WFCommonRes.SignatureActionTaken;
                return false;
            }

            if (overTimeNextSignatureUsersDb.Turn == 2)
            {
                errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }

            // Even a row in the right turn state is rejected unless it is assigned to the
            // signed-in user.
            if (overTimeNextSignatureUsersDb.UserId != CurrentUser.UserCode)
            {
                errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            // Reaching here means the comment rules passed, Approved is non-zero, the row's Turn
            // is neither 1 nor 2 and it belongs to this user.
            return true;
        }

        /// <summary>
        /// The JsonFilter binds the posted JSON array into the list parameter. fromSaveIndex marks
        /// a save from the grid, where actual minutes are recomputed on the server.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstOverTimeRequestFinalModel", JsonDataType = typeof(List<OverTimeRequestFinalSignatureModel>))]
        public ActionResult Save(List<OverTimeRequestFinalSignatureModel> lstOverTimeRequestFinalModel, bool fromSaveIndex)
        {
            // A missing save privilege returns the UnAuthorized view even though this action
            // otherwise answers with JSON.
            if (!CheckAuthorization((int)UserPrivileges.FinalOverTime_Save))
            {
                return View(UnAuthorized);
            }

            var isError = false;
            var errorMessage = string.Empty;

            // The request type is read once and later decides whether mobile pushes and mails are
            // sent, and it feeds the after-track mail check.
            var repositoryRequestType = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = repositoryRequestType.GetById(RequestTypeInt);

            // Successful rows are only collected here. Mails, pushes and the audit log run after
            // the whole batch, so a failing row never triggers notifications.
            List<OverTimeFinalSendMailThread> overTimeSendMailLst = new List<OverTimeFinalSendMailThread>();
            // This holds the signature rows as they were before saving, for the audit comparison
            // in LogData.
            List<OverTimeRequestFinalSignatureModel> oldRequestSignaturesLst = new List<OverTimeRequestFinalSignatureModel>();
            try
            {
                // These config values are read inside the try, so a missing or malformed one is
                // logged and reported as a save failure rather than thrown.
                var minHourCount = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMinOverTimeHoursCount").ConfigValue);
                var maxOverTimesCount =
                    Convert.ToDouble(CommonHelper.GetConfigParameter("WFMaxOverTimeHoursCount").ConfigValue);
                var overTimeRequestStartPeriodTransaction = CommonHelper.GetConfigParameter("WFStartPeriodTransaction");

                var overTimeNumberShiftHours = Convert.ToDouble(CommonHelper.GetConfigParameter("WFOverTimeNumberShiftHours").ConfigValue);
                var placementOvertimeFinalHoursToShifthours = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFPlacementOvertimeFinalHoursToShifthours").ConfigValue);
                var overtimeFinalFromTimeAttandance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFOvertimeFinalFromTimeAttandanceOnly").ConfigValue);
                var monthelyWorkingDays = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
                var dailyWorkingHours = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
                var calculateOvertimeBeforeShift = Convert.ToBoolean(CommonHelper.GetConfigParameter("WfCalculateOvertimeBeforeShift").ConfigValue);

                var repositoryEmployee = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var repositoryOVertimeType = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
                var repositoryOverTime = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
                var repositoryOverTimeRequestFinalSignature = new OverTimeRequestFinalSignatureRepository(ConnectionString, CurrentLanguage);
                var repositoryLookup = new LookupRepository(ConnectionString, CurrentLanguage);

                // One timestamp is taken from GetClientDateTime for the batch, so every row saved
                // in this call gets the same signature date and time.
                var currentEgyptianTime = GetClientDateTime(DateTime.UtcNow);

                if (AppSettings.AuditingDataEnabled)
                {
                    // The old state must be captured before any row is saved, since LogData later
                    // reads the new state from the database.
                    oldRequestSignaturesLst.AddRange(repositoryOverTimeRequestFinalSignature.GetByRequestIdz(lstOverTimeRequestFinalModel.Select(x => x.OverTimeRequestId).ToList()));
                }

                // All requests in the batch are loaded in one call and matched per row below.
                var overTimeRequestLst = repositoryOverTime.GetByIdz(lstOverTimeRequestFinalModel.Select(x => x.OverTimeRequestId).ToList());

                var hasSigantureDecsion = false;
                // chick all signature turn has been updated
                foreach (var model in lstOverTimeRequestFinalModel)
                {
                    // The message is reset per row, so after the loop it holds only the last
                    // failing row's reason, or empty if the last failure set none.
                    errorMessage = string.Empty;
                    // Validation runs even for Approved 0 rows, but those go to the else branch,
                    // which returns immediately and abandons any remaining rows.
                    hasSigantureDecsion = validateSaveSignature(model, ref errorMessage);
                    if (model.Approved != 0)
                    {
                        if (!hasSigantureDecsion)
                        {
                            isError = true;
                            continue;
                        }
                        var overTimeRequest = overTimeRequestLst.FirstOrDefault(x => x.OverTimeRequestId == model.OverTimeRequestId);
                        // From the grid with no signature done yet, the actual minutes are
                        // recomputed from attendance exactly as the grid read shows them,
                        // overriding the posted values.
                        if (fromSaveIndex && !repositoryOverTimeRequestFinalSignature.CheckHaveAnySignatureDone(model.OverTimeRequestId))
                        {
                            double attendanceOverMinutesEvening = 0;
                            double attendanceOverMinutesMorning = 0;
                            double overMinutesEvening = 0;
                            double overMinutesMorning = 0;
                            var attendanceDate = overTimeRequest.RequestDate ?? DateTime.MinValue;
                            var employeeOverTime = repositoryEmployee.GetEmployeeOverTimeMinutes(overTimeRequest.EmployeeId, attendanceDate, Convert.ToInt32(overTimeRequestStartPeriodTransaction.ConfigValue));
                            var overTimeTo = employeeOverTime.overTimeTo;
                            var overTimeFrom = employeeOverTime.overTimeFrom;
                            var ShiftCode = employeeOverTime.ShiftCode;
                            var overMinutes = employeeOverTime.overMinutes;

                            var isOvertimeBeforeShift = false;
                            if (employeeOverTime.ShiftTimeFrom != null)
                            {
                                var shiftTimeFromVal = employeeOverTime.ShiftTimeFrom.Split(':');
                                var shiftTimeFrom = new TimeSpan(Convert.ToInt32(shiftTimeFromVal[0]), Convert.ToInt32(shiftTimeFromVal[1]), 0);
                                // The before-shift rule here mirrors the GET form: config on and
                                // requested end at or before the attendance shift start.
                                isOvertimeBeforeShift = calculateOvertimeBeforeShift && overTimeRequest.TimeTo <= shiftTimeFrom;
                            }

                            // In attendance-only mode a row without both attendance times is
                            // skipped with a message. Earlier and later rows still proceed.
                            if (overtimeFinalFromTimeAttandance && (string.IsNullOrEmpty(overTimeFrom) || string.IsNullOrEmpty(overTimeTo)))
                            {
                                errorMessage = OverTimeRequestRes.MsgOvertimeFinalFromTimeAttandanceNotVaild;
                                isError = true;
                                continue;
                            }

                            if (isOvertimeBeforeShift)
                            {
                                overTimeFrom = employeeOverTime.AcTimeIn;
                                var valuesFrom = overTimeFrom.Split(':');
                                var timeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);

                                overTimeTo = employeeOverTime.ShiftTimeFrom;
                                var valuesTo = overTimeTo.Split(':');
                                var timeTo = new TimeSpan(Convert.ToInt32(valuesTo[0]), Convert.ToInt32(valuesTo[1]), 0);

                                // Before-shift overtime runs from check-in to shift start, e.g.
                                // 06:30 to 08:00 gives 90 minutes.
                                overMinutes = (timeTo - timeFrom).TotalMinutes;
                            }

                            // The re-derived type and attendance window are written onto both the
                            // loaded request and the posted model, so the transaction below saves
                            // them.
                            if (overtimeFinalFromTimeAttandance && !string.IsNullOrEmpty(overTimeFrom) && !string.IsNullOrEmpty(overTimeTo))
                            {
                                var valuesFrom = overTimeFrom.Split(':');
                                var timeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);

                                var valuesTo = overTimeTo.Split(':');
                                var timeTo = new TimeSpan(Convert.ToInt32(valuesTo[0]), Convert.ToInt32(valuesTo[1]), 0);

                                var overTimeTypeFactor = repositoryOVertimeType.GetOverTimeFactor(overTimeRequest.EmployeeId, overTimeRequest.RequestDate, timeFrom, timeTo);
                                overTimeRequest.OvertimeTypeCode = overTimeTypeFactor.OvertimeTypeCode ?? 0;

                                model.OvertimeTypeCode = overTimeRequest.OvertimeTypeCode;
                                model.OverTimeFromAttandance = overTimeFrom;
                                model.OverTimeToAttandance = overTimeTo;
                            }

                            // Type 11 sets only the morning and evening actual values. The
                            // depend-on adjustment and the total ActualMinutes are computed only
                            // for other types.
                            if (overTimeRequest.OvertimeTypeCode == 11)
                            {
                                CakOverTimeMorningAndEvening(ref attendanceOverMinutesEvening, ref attendanceOverMinutesMorning, ref overMinutesEvening, ref overMinutesMorning, overTimeTo, overTimeFrom, overTimeRequest, repositoryOVertimeType);
                                model.ActualMinutesMorning = overtimeFinalFromTimeAttandance || attendanceOverMinutesMorning < overMinutesMorning ? attendanceOverMinutesMorning : overMinutesMorning;
                                model.ActualMinutesEvening = overtimeFinalFromTimeAttandance || attendanceOverMinutesEvening < overMinutesEvening ? attendanceOverMinutesEvening : overMinutesEvening;
                            }
                            else
                            {
                                string msgOverTimeDependOn = null;
                                string shiftToTime = string.Empty;
                                var dependOnTimeFrom = string.Empty;
                                var dependOnTimeTo = string.Empty;

                                // Shift end is derived for the depend-on check only. The fixed
                                // type needs code 1 and the check-in-based type needs code 2 plus
                                // a non-empty AcTimeIn.
                                if (ShiftCode > 0)
                                {
                                    var shiftType = repositoryLookup.GetShiftType(ShiftCode);
                                    if ((int?)shiftType.ShiftTimeTypeCode == 1)
                                    {
                                        shiftToTime = shiftType.ShiftTimeTo;
                                    }
                                    else if ((int?)shiftType.ShiftTimeTypeCode == 2 && !string.IsNullOrEmpty(employeeOverTime.AcTimeIn))
                                    {
                                        var valuesFrom = employeeOverTime.AcTimeIn.Split(':');
                                        var timeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);

                                        shiftToTime = timeFrom.Add(new TimeSpan(0, (int)((shiftType.WorkingHours ?? 0) * 60), 0)).ToString();
                                        overTimeFrom = shiftToTime;
                                    }
                                }

                                if (overTimeRequest.DependOn != 0)
                                    CheckOverTimeDependOn(overTimeRequest, ref overTimeTo, ref overTimeFrom, ref overMinutes, ref msgOverTimeDependOn, ref dependOnTimeFrom, ref dependOnTimeTo, shiftToTime);

                                // Same choice as on the form: attendance minutes in
                                // attendance-only mode, otherwise the lower of attendance and
                                // requested MinutesCount.
                                model.ActualMinutes = overtimeFinalFromTimeAttandance || overMinutes < overTimeRequest.MinutesCount ? overMinutes : overTimeRequest.MinutesCount;

                            }

                        }
                        else if (fromSaveIndex && repositoryOverTimeRequestFinalSignature.CheckHaveAnySignatureDone(model.OverTimeRequestId))
                        {
                            // From the grid with an earlier signature done, the row reuses that
                            // signature's actual minutes instead of the posted ones.
                            var codeSigDone = repositoryOverTimeRequestFinalSignature.GetSignatureCodeDone(model.OverTimeRequestId);
                            var signature = repositoryOverTimeRequestFinalSignature.GetById(codeSigDone);
                            model.ActualMinutes = signature.ActualMinutes;
                            model.ActualMinutesEvening = signature.ActualMinutesEvening;
                            model.ActualMinutesMorning = signature.ActualMinutesMorning;

                        }

                        // Hour limits are checked only when hours are not placed against shift
                        // hours and the row is not Approved 2. Such rows are saved without the
                        // minimum, maximum and shift-hour checks.
                        if (!placementOvertimeFinalHoursToShifthours && !(model.Approved == 2))
                        {
                            //validation
                            errorMessage = ValidateBeforSave(errorMessage, minHourCount, maxOverTimesCount, overTimeNumberShiftHours, model);
                            // A non-empty result skips this row. Other rows continue and the batch
                            // reports partial success.
                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                isError = true;
                                continue;
                            }

                        }
                        //end validation


                        model.SignatureDate = currentEgyptianTime;
                        // Signature time is stored as 24-hour "HH:mm:ss" text next to the date and
                        // its Hijri form.
                        model.SignatureTime = currentEgyptianTime.ToString("HH:mm:ss");
                        model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(currentEgyptianTime, (int)CalendarTypes.DateWithoutTime);
                        model.UserId = CurrentUser.UserCode;
                        // Turn 1 marks this row as acted on, which is the state
                        // validateSaveSignature rejects on any later attempt.
                        model.Turn = 1;

                        // An Approved 1 row must carry at least one of the three actual-minute
                        // values, or it is skipped.
                        if (model.Approved == 1 && model.ActualMinutes == null && model.ActualMinutesMorning == null && model.ActualMinutesEvening == null)
                        {
                            isError = true;
                            errorMessage = OverTimeRequestRes.MsgShouldBeEnterOverTimeActualMinutes;
                            continue;
                        }

                        // SaveSignature fills these via out parameters with the next signer's
                        // user, the next signature id and the step number, and they are reused in
                        // the notification payload.
                        long nextSignId;
                        int nextUserId, stepNumber;

                        // Each row gets its own required transaction scope, so a saved row stays
                        // committed even if a later row fails or throws.
                        using (var scope = new TransactionScope(TransactionScopeOption.Required))
                        {
                            // A fresh request model carries only the fields
                            // UpdateCostCenterInRequest writes, starting with cost center and
                            // effect from the posted row.
                            var overTimeRequestAfterSaveSig = new OverTimeRequestModel();
                            overTimeRequestAfterSaveSig.OverTimeRequestId = model.OverTimeRequestId;
                            overTimeRequestAfterSaveSig.CostCenter = model.CostCenter;
                            overTimeRequestAfterSaveSig.OvertimeEffectCode = model.OvertimeEffectCode.GetValueOrDefault();

                            // A continue inside the using block disposes the scope without
                            // Complete, so nothing written for this row in the scope is committed.
                            if (overtimeFinalFromTimeAttandance && (string.IsNullOrEmpty(model.OverTimeFromAttandance) || string.IsNullOrEmpty(model.OverTimeToAttandance)))
                            {
                                errorMessage = OverTimeRequestRes.MsgOvertimeFinalFromTimeAttandanceNotVaild;
                                isError = true;
                                continue;
                            }

                            if (overtimeFinalFromTimeAttandance)
                            {
                                var empId = overTimeRequest.EmployeeId;
                                var valuesFrom = model.OverTimeFromAttandance.Split(':');
                                overTimeRequestAfterSaveSig.TimeFrom = new TimeSpan(Convert.ToInt32(valuesFrom[0]), Convert.ToInt32(valuesFrom[1]), 0);

                                var valuesTo = model.OverTimeToAttandance.Split(':');
                                overTimeRequestAfterSaveSig.TimeTo = new TimeSpan(Convert.ToInt32(valuesTo[0]), Convert.ToInt32(valuesTo[1]), 0);

                                overTimeRequestAfterSaveSig.OvertimeTypeCode = model.OvertimeTypeCode;
                                overTimeRequestAfterSaveSig.UpdatedFromFinal = true;
                                // Minutes are end minus start with each rounded first, e.g. 17:00
                                // to 19:30 gives 1170 - 1020 = 150.
                                overTimeRequestAfterSaveSig.MinutesCount = Math.Round(overTimeRequestAfterSaveSig.TimeTo.TotalMinutes) - Math.Round(overTimeRequestAfterSaveSig.TimeFrom.TotalMinutes);

                                // The factor rule matches the form: BalanceFactor when the effect
                                // is Balance and it is positive, otherwise Factor.
                                var overTimeType = repositoryOVertimeType.GetById(model.OvertimeTypeCode);
                                var factor = overTimeType.Factor;
                                if (overTimeRequestAfterSaveSig.OvertimeEffectCode == (int)OvertimeEffect.Balance && overTimeType.BalanceFactor != null && overTimeType.BalanceFactor > 0)
                                {
                                    factor = overTimeType.BalanceFactor ?? 0;
                                }

                                // With 150 minutes at factor 1.5 this gives 225 minutes after
                                // factor, 2.5 hours and 3.75 hours after factor.
                                overTimeRequestAfterSaveSig.MinutesCountAfterFactor = overTimeRequestAfterSaveSig.MinutesCount * factor;
                                overTimeRequestAfterSaveSig.HoursCount = overTimeRequestAfterSaveSig.MinutesCount / 60;
                                overTimeRequestAfterSaveSig.HoursCountAfterFactor = overTimeRequestAfterSaveSig.HoursCount * factor;

                                var basicSalary = repositoryEmployee.GetEmployeeBasicSalary(empId);
                                // Hourly pay is basic salary over configured monthly days and
                                // daily hours, e.g. 6000/30/8 = 25. At 3.75 factored hours the
                                // cost is 93.75 after rounding to two places.
                                var hourSalary = basicSalary / monthelyWorkingDays / dailyWorkingHours;

                                overTimeRequestAfterSaveSig.Cost =
                                    Math.Round(overTimeRequestAfterSaveSig.HoursCountAfterFactor * hourSalary, 2);
                            }

                            // The request is rewritten only in attendance-only mode or when the
                            // signer changed the cost center or effect. The flag tells the
                            // repository whether the time and cost fields are included.
                            if (overtimeFinalFromTimeAttandance || overTimeRequest.CostCenter != model.CostCenter || overTimeRequest.OvertimeEffectCode != model.OvertimeEffectCode.GetValueOrDefault())
                                repositoryOverTimeRequestFinalSignature.UpdateCostCenterInRequest(overTimeRequestAfterSaveSig, overtimeFinalFromTimeAttandance);

                            nextUserId = repositoryOverTimeRequestFinalSignature.SaveSignature(model, out nextSignId, out stepNumber);
                            // Repository success is read from OperationResult after the call, and
                            // any positive value counts as a saved signature.
                            if (((BaseRepository)repositoryOverTimeRequestFinalSignature).OperationResult > 0)
                            {
                                hasSigantureDecsion = true;
                            }
                            else
                            {
                                hasSigantureDecsion = false;
                            }

                            var repositoryTrack = new TrackRepository(ConnectionString, CurrentLanguage);
                            var track = repositoryTrack.GetById(overTimeRequest.FinalApprovalTrackCode ?? 0);
                            // The request is reloaded after saving so the mail check and
                            // notifications see the approval state the signature produced.
                            overTimeRequestAfterSaveSig = repositoryOverTime.GetById(model.OverTimeRequestId);

                            // This check can turn a saved signature into a reported failure when a
                            // required after-track recipient is missing. The signature itself is
                            // still committed below.
                            CheckSendEmailAfterTrackToUserType(ref errorMessage, requestTypes, repositoryEmployee, ref hasSigantureDecsion, track, overTimeRequestAfterSaveSig);

                            if (hasSigantureDecsion)
                            {
                                OverTimeFinalSendMailThread overTimeSendMailModel = new OverTimeFinalSendMailThread();
                                overTimeSendMailModel.OverTimeRequest = overTimeRequestAfterSaveSig;
                                overTimeSendMailModel.RequestSignatureModel = model;
                                overTimeSendMailModel.NextUserId = nextUserId;
                                overTimeSendMailModel.NextSignId = nextSignId;
                                overTimeSendMailModel.StepNumber = stepNumber;
                                // The signature link is built from the request type id and request
                                // id and reaches both mail and push templates.
                                overTimeSendMailModel.SignatureLink = GetSignatureLink(requestTypes.RequestTypeId.GetValueOrDefault(), model.OverTimeRequestId);
                                overTimeSendMailLst.Add(overTimeSendMailModel);
                            }

                            // Complete is called whatever hasSigantureDecsion ended as, so every
                            // row that reaches here is committed. Only its notification entry
                            // depends on the flag.
                            scope.Complete();
                        }

                        // A row that saved but failed the OperationResult or after-track check
                        // counts as an error for the batch message.
                        if (!hasSigantureDecsion) isError = true;
                    }
                    else
                    {
                        // A row with Approved 0 ends the whole call at once. Rows already
                        // committed stay saved, and no notifications or audit log are sent for
                        // them.
                        return Json(new Tuple<bool, string>(false, global::Models.Base.Resources.ValidationMessageRes.SelectAnotherOption));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into a failure flag instead of propagating.
                // Rows committed before the exception remain saved.
                isError = true;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save OverTime Request Final Signature Error");
            }
            // A single-row batch reports failure directly, preferring the specific message over
            // the generic save-failed text.
            if ((isError || !string.IsNullOrEmpty(errorMessage)) && lstOverTimeRequestFinalModel.Count == 1)
            {
                // For larger batches the code never returns false; errors are folded into a
                // success message that mentions failing rows.
                return Json(new Tuple<bool, string>(false, string.IsNullOrEmpty(errorMessage) ? global::Models.Base.Resources.ValidationMessageRes.SaveFailed : errorMessage));
            }
            else
            {
                // Notifications go only to rows collected as successful. Mobile push and mail are
                // each gated by the request type's settings.
                if (requestTypes.IsMobile) SendFirebaseNotification(overTimeSendMailLst);
                if (requestTypes.SendEmailNotification) SendMailInThread(overTimeSendMailLst);
                if (AppSettings.AuditingDataEnabled) LogData(oldRequestSignaturesLst);
                // The workflow hub is notified for this request type on every non-failing exit,
                // even when no row succeeded.
                StartWorkFlowHub(RequestTypeEnum);
                if (isError || !string.IsNullOrEmpty(errorMessage))
                {
                    return Json(new Tuple<bool, string>(true, global::Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
                }
                else
                {
                    return Json(new Tuple<bool, string>(true, global::Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail));
                }
            }
        }

        /// <summary>
        /// Checks, after a signature that puts the request in final approval state 1, that every
        /// user type listed on the track maps to an employee of the request. Any missing one sets
        /// the error and turns status false unless the track allows skipping.
        /// </summary>
        private void CheckSendEmailAfterTrackToUserType(ref string errorMessage, RequestTypeModel requestTypes, EmployeeRepository empRepository, ref bool status, TrackModel track, OverTimeRequestModel overTimeRequestAfterSaveSig)
        {
            if (overTimeRequestAfterSaveSig.FinalApproval == 1 && requestTypes.SendEmailNotification && !string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
            {
                var empRequestOwner = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, CurrentUser.UserCode);

                // The track's list is comma-separated integers. Any non-numeric entry makes
                // int.Parse throw, which the POST Save catch logs as a failure.
                var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                foreach (var userType in userTypes)
                {
                    var user = empRepository.GetEmployeeByUserType(overTimeRequestAfterSaveSig.EmployeeId, userType);
                    if (user == null && !track.SkippSendEmailAfterTrack)
                    {
                        errorMessage = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        status = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the actual hours of a row against the configured limits and returns the message
        /// of the last failing check. The incoming message is returned unchanged when all pass,
        /// which is why the caller's row starts empty.
        /// </summary>
        private static string ValidateBeforSave(string errorMessage, int minHourCount, double maxOverTimesCount, double overTimeNumberShiftHours, OverTimeRequestFinalSignatureModel model)
        {
            // The total falls back to morning plus evening. If either part is null the sum is
            // null, and it then counts as 0 hours below.
            var actualMinutes = model.ActualMinutes ?? model.ActualMinutesMorning + model.ActualMinutesEvening;
            // Minutes become hours rounded to two places, e.g. 100 minutes give 1.67.
            var actualMinutesHours = Math.Round((actualMinutes ?? 0) / 60, 2);
            if (actualMinutesHours < minHourCount)
            {
                errorMessage = OverTimeRequestRes.MsgActualMinuteValidation;
            }
            // Each failing check overwrites the previous message. For example, 1.5 hours with a
            // minimum of 2 and shift hours 8 on a Monetary row ends with the shift-hours message.
            if (actualMinutesHours > maxOverTimesCount)
            {
                errorMessage = string.Format(OverTimeRequestRes.OverTimeRequired, maxOverTimesCount);
            }
            // Only Monetary and Balance effects must reach the configured shift hours. Other
            // effect codes skip this check.
            if ((model.OvertimeEffectCode == (int)OvertimeEffect.Monetary || model.OvertimeEffectCode == (int)OvertimeEffect.Balance) && actualMinutesHours < overTimeNumberShiftHours)
            {
                errorMessage = string.Format(OverTimeRequestRes.OvertimeHoursShouldBeMoreThanOrEqualOverTimeShiftHours, overTimeNumberShiftHours);
            }

            return errorMessage;
        }

        /// <summary>
        /// Sends all workflow mails for the saved rows on a background thread. The thread reads
        /// only dataThread and the passed list, so it uses no per-request controller state after
        /// the action returns.
        /// </summary>
        private void SendMailInThread(List<OverTimeFinalSendMailThread> overTimeSendMailLst)
        {
            // Connection strings, language, user and branch are captured now, on the request
            // thread, for use inside the worker.
            var dataThread = GetSendEmailDataThread();

            var thread = new Thread(t =>
            {
                try
                {
                    // Repositories are created inside the thread from the captured settings rather
                    // than reusing the controller's.
                    var repositoryEmp = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    var repositoryEmailTemplate = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                    var empRequestOwner = repositoryEmp.GetEmployeeByUserType(0, (int)UserTypes.User, dataThread.UserCode);
                    var repository = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    // One exception anywhere stops the mails for all remaining rows, because the
                    // try wraps the whole loop and only logs.
                    foreach (var sendMailThreadModel in overTimeSendMailLst)
                    {
                        var overTimeRequest = sendMailThreadModel.OverTimeRequest;
                        var sig = sendMailThreadModel.RequestSignatureModel;
                        var link = sendMailThreadModel.SignatureLink;
                        var employeeCode = overTimeRequest.EmployeeId;
                        var trackCodeOfOverTimeRequest = overTimeRequest.FinalApprovalTrackCode;
                        // The request date is formatted as yyyy-MM-dd for templates. A null date
                        // formats as the minimum date.
                        var overTimeDate = overTimeRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
                        var addBy = overTimeRequest.RecordAddBy;
                        var empRequestAdd = repositoryEmp.GetEmployeeByUserType(0, (int)UserTypes.User, addBy);

                        // Track-level mails go out only when the saved request is in final
                        // approval.
                        if (overTimeRequest.FinalApproval == (int)FinalApproval.InFinalApproval)
                        {

                            var track = repository.GetById(trackCodeOfOverTimeRequest ?? 0);

                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var userType in userTypes)
                                {
                                    var user = repositoryEmp.GetEmployeeByUserType(employeeCode, userType);
                                    if (user != null)
                                    {
                                        // User-type recipients get the track's after-track
                                        // template, and those without a matching employee are
                                        // silently skipped here.
                                        var mailBodyToUserType = MailBody(link, employeeCode, sig.Approved, empRequestOwner, overTimeDate, user, repositoryEmp, repositoryEmailTemplate, track.EmailUserTypeAfterTrackTemplateCode);
                                        SendMail(user, mailBodyToUserType, overTimeRequest.TrackCode, overTimeRequest.OverTimeRequestId ?? 0, dataThread);
                                    }
                                }
                            }

                            // The track's fixed mail address is sent the standard status template
                            // through a bare employee model that carries only the address.
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                var user = new EmployeeModel();
                                var mailBody = MailBody(link, employeeCode, sig.Approved, empRequestOwner, overTimeDate, null, repositoryEmp, repositoryEmailTemplate);
                                user.EMail = track.SendEmailAfterTrack;
                                SendMail(user, mailBody, overTimeRequest.TrackCode, sig.OverTimeRequestId, dataThread);
                            }
                        }

                        var userIdOfRecordAdded = repositoryEmp.GetUserIdByEmployeeCode(employeeCode);

                        var empInfoRecordAdded = repositoryEmp.GetEmpMiniInfo(employeeCode);

                        // The employee the request is for is always mailed with the template
                        // matching the signer's decision.
                        var mailBodyRecordAdded = MailBody(link, employeeCode, sig.Approved, empRequestOwner, overTimeDate, empInfoRecordAdded, repositoryEmp, repositoryEmailTemplate);
                        SendMail(empInfoRecordAdded, mailBodyRecordAdded, trackCodeOfOverTimeRequest ?? 0, sig.OverTimeRequestId, dataThread);

                        // When another signer follows, that user gets the template for a pending
                        // request.
                        if (sendMailThreadModel.NextUserId != 0)
                        {
                            var empNextSigInRequest = repositoryEmp.GetEmployeeByUserType(0, (int)UserTypes.User, sendMailThreadModel.NextUserId);

                            var mailNextBody = MailBody(link, employeeCode, (byte)ApproveStatuses.Pending, empRequestOwner, overTimeDate, empNextSigInRequest, repositoryEmp, repositoryEmailTemplate);
                            SendMail(empNextSigInRequest, mailNextBody, trackCodeOfOverTimeRequest ?? 0, sig.OverTimeRequestId, dataThread);
                        }

                        // The user who created the request gets a mail on refusal or approval only
                        // when that user is not the employee's own user.
                        if (sig.Approved == (int)ApproveStatuses.Refused && addBy != userIdOfRecordAdded)
                        {
                            var mailBody = MailBody(link, employeeCode, sig.Approved, empRequestOwner, overTimeDate, empRequestAdd, repositoryEmp, repositoryEmailTemplate);

                            SendMail(empRequestAdd, mailBody, trackCodeOfOverTimeRequest ?? 0, sig.OverTimeRequestId, dataThread);
                        }
                        if (sig.Approved == (int)ApproveStatuses.Approved
                            && addBy != userIdOfRecordAdded)
                        {
                            var mailBody = MailBody(link, employeeCode, sig.Approved, empRequestOwner, overTimeDate, empRequestAdd, repositoryEmp, repositoryEmailTemplate);
                            SendMail(empRequestAdd, mailBody, trackCodeOfOverTimeRequest ?? 0, sig.OverTimeRequestId, dataThread);
                        }

                        // A web workflow notification is added when the department decision is
                        // approved or refused and the employee has a user account.
                        if ((overTimeRequest.DepartmentApproval == (int)DepartmentApprovals.Approved || overTimeRequest.DepartmentApproval == (int)DepartmentApprovals.Refused) &&
                            empInfoRecordAdded.UserId > 0)
                        {
                            var mailBody = MailBody(link, employeeCode, sig.Approved, empRequestOwner, overTimeDate, empRequestAdd, repositoryEmp, repositoryEmailTemplate);

                            SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)overTimeRequest.OverTimeRequestId.Value, mailBody, empInfoRecordAdded.UserId.GetValueOrDefault(), dataThread);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error in Send Mail Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }

            });

            // As a background thread it does not keep the process alive, and its failures are only
            // written to the log.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Splits overtime into two parts through GetTimeMorning, whose return value fills the
        /// Morning outputs and whose out value fills the Evening outputs. The split is done once
        /// for the requested window and once for the attendance window. Results are rounded whole
        /// minutes, and the attendance pair is set only when both attendance strings are non-empty.
        /// </summary>
        private static void CakOverTimeMorningAndEvening(ref double attendanceOverMinutesEvening, ref double attendanceOverMinutesMorning, ref double overMinutesEvening, ref double overMinutesMorning, string overTimeTo, string overTimeFrom, OverTimeRequestModel overTimeRequestModel, OvertimeTypeRepository repositoryOVertimeType)
        {
            TimeSpan? eveningtTme;
            // For next-day requests 23:59:59 is added to the requested end before splitting, e.g.
            // 02:00 becomes 1.01:59:59.
            var toTime = overTimeRequestModel.TimeTo;
            if (overTimeRequestModel.IsNextDay)
            {
                toTime = toTime.Add(new TimeSpan(23, 59, 59));
            }
            TimeSpan?
                morningTime = repositoryOVertimeType.GetTimeMorning(overTimeRequestModel.TimeFrom,
                    toTime, out eveningtTme);

            // The boundary checks run on the unshifted requested times, while the split used the
            // shifted end.
            var isFullFromTimeMorning = repositoryOVertimeType.CheckFromAndToTimeMorning(overTimeRequestModel.TimeFrom, overTimeRequestModel.TimeTo);
            bool isFullFrimTimeEvening;

            var isFullToTimeEvening =
                repositoryOVertimeType.CheckFromAndToTimeEvening(overTimeRequestModel.TimeFrom, overTimeRequestModel.TimeTo,
                    out isFullFrimTimeEvening);

            // Overtime type 8's FromTime and ToTime bound the corrections below.
            var eveningOverTimeType = repositoryOVertimeType.GetById(8);

            // A next-day request passing the morning check adds TimeTo minus type 8's FromTime to
            // the morning part. Otherwise, passing both evening checks sets the morning part to
            // type 8's full span.
            if (overTimeRequestModel.IsNextDay && isFullFromTimeMorning)
            {
                morningTime = morningTime + (overTimeRequestModel.TimeTo - eveningOverTimeType.FromTime);

            }
            else if (isFullFrimTimeEvening && isFullToTimeEvening)
            {
                morningTime = eveningOverTimeType.ToTime - eveningOverTimeType.FromTime;
            }

            // A null part counts as 0 minutes.
            overMinutesEvening = eveningtTme == null ? 0 : Math.Round(eveningtTme.Value.TotalMinutes);
            overMinutesMorning = morningTime == null ? 0 : Math.Round(morningTime.Value.TotalMinutes);

            // Without both attendance times the attendance outputs keep the caller's values, which
            // every caller initializes to 0.
            if (!string.IsNullOrEmpty(overTimeFrom) && !string.IsNullOrEmpty(overTimeTo))
            {
                TimeSpan? eveningtTmeAtt;
                // TimeSpan.Parse accepts both "HH:mm" and "HH:mm:ss", so attendance strings and
                // shift-derived times like "16:15:00" both work.
                var morningTimeAtt = repositoryOVertimeType.GetTimeMorning(TimeSpan.Parse(overTimeFrom),
                    TimeSpan.Parse(overTimeTo), out eveningtTmeAtt);
                var isFullFromTimeMorningAtt = repositoryOVertimeType.CheckFromAndToTimeMorning(TimeSpan.Parse(overTimeFrom),
                    TimeSpan.Parse(overTimeTo));
                bool isFullFromTimeEveningAtt;
                var isFullToTimeEveningAtt = repositoryOVertimeType.CheckFromAndToTimeEvening(TimeSpan.Parse(overTimeFrom),
                    TimeSpan.Parse(overTimeTo), out isFullFromTimeEveningAtt);

                // The attendance window is not shifted for next day before splitting, but the same
                // two corrections as for the requested window apply, using the parsed attendance
                // end.
                if (overTimeRequestModel.IsNextDay && isFullFromTimeMorningAtt)
                {
                    morningTimeAtt = morningTimeAtt + (TimeSpan.Parse(overTimeTo) - eveningOverTimeType.FromTime);
                }
                else if (isFullFromTimeEveningAtt && isFullToTimeEveningAtt)
                {
                    morningTimeAtt = eveningOverTimeType.ToTime - eveningOverTimeType.FromTime;
                }
                attendanceOverMinutesEvening = eveningtTmeAtt == null ? 0 : Math.Round(eveningtTmeAtt.Value.TotalMinutes);
                attendanceOverMinutesMorning = morningTimeAtt == null ? 0 : Math.Round(morningTimeAtt.Value.TotalMinutes);
            }
        }
        /// <summary>
        /// Writes the audit trail for a save batch on a background thread, pairing each new
        /// final-signature row with its pre-save copy and adding a request-level entry when final
        /// approval changed.
        /// </summary>
        private void LogData(List<OverTimeRequestFinalSignatureModel> oldFinalSignaturesLst)
        {
            // Context needed for logging, such as the HTTP context and connection strings, is
            // captured before the thread starts.
            var logDataThread = GetLogDataThread();
            
            // The repositories are built on the request thread and used inside the worker.
            var overTimeRequestRepository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            var overTimeRequestSignatureRepository = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var overTimeRequestFinalSignatureRepository = new OverTimeRequestFinalSignatureRepository(ConnectionString, CurrentLanguage);
            // Only requests that had signature rows before saving are audited, because the ids
            // come from the old list.
            var overTimeRequestIdLst =
                oldFinalSignaturesLst.Select(x => x.OverTimeRequestId).Distinct().ToList();
            var thread = new Thread(t =>
            {
                try
                {
                    var overTimeRequestLst = overTimeRequestSignatureRepository.GetRequestWithSigByRequestIdz(overTimeRequestIdLst);
                    var newFinalSignaturesLst = overTimeRequestFinalSignatureRepository.GetAllByRequestIdz(overTimeRequestIdLst);
                    var auditLog = new List<LoggingModel>();

                    foreach (var overTimeRequestId in overTimeRequestIdLst)
                    {
                        var overTimeRequestModel = overTimeRequestLst.FirstOrDefault(p => p.OverTimeRequestId == overTimeRequestId);
                        var newFinalSignaturesLstPerRequest = newFinalSignaturesLst.Where(p => p.OverTimeRequestId == overTimeRequestId).ToList();

                        foreach (var newEntity in newFinalSignaturesLstPerRequest)
                        {
                            // Single throws unless exactly one old row has this id, and the
                            // exception is caught and logged below, ending the audit for the whole
                            // batch.
                            var finalSignature =
                                oldFinalSignaturesLst.Single(p =>
                                    p.OverTimeRequestFinalSignatureId == newEntity.OverTimeRequestFinalSignatureId);
                            auditLog.Add(new LoggingModel
                            {
                                Remarks = "Updating OverTime Request Final Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الموافقة النهائية للعمل الاضافى",
                                AuditType = AuditTypes.OverTimeRequestFinal_SaveSignature,
                                OldEntity = finalSignature,
                                NewEntity = newEntity
                            });
                        }

                        // A non-default final approval is logged as a change from the default
                        // value, not from the request's earlier actual state.
                        if (overTimeRequestModel.FinalApproval != default(byte))
                        {
                            auditLog.Add(new LoggingModel
                            {
                                Remarks = "Updating OverTime Request Final Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الموافقة النهائية للعمل الاضافى",
                                AuditType = AuditTypes.OverTimeRequestFinal_SaveSignature,
                                OldEntity = new OverTimeRequestModel
                                {
                                    OverTimeRequestId = overTimeRequestId,
                                    FinalApproval = default(byte)
                                },
                                NewEntity = new OverTimeRequestModel
                                {
                                    OverTimeRequestId = overTimeRequestId,
                                    FinalApproval = overTimeRequestModel.FinalApproval
                                }
                            });
                        }
                    }

                    // All collected entries are written in one call under this controller's menu.
                    LogAsyncThread(logDataThread.HttpContext,
                        logDataThread.UserCode,
                        SystemMenus.OverTimeRequestFinalSignature,
                        auditLog,
                        logDataThread.ConnectionString,
                        logDataThread.LoggingConnectionString,
                        logDataThread.AppConnectionString,
                        logDataThread.BranchId);
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error,
                        "Error in Log Data Thread from Menu :OverTimeRequestFinalSignature ", logDataThread.AppConnectionString,
                        logDataThread.BranchId, logDataThread.UserCode);
                }

            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Wraps one recipient in a list and sends the template's subject and body through the
        /// shared mail helper, with no attachments and no extra recipients.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long overTimeRequestId, SendEmailDataThread dataThread = null)
        {
            var users = new List<EmployeeModel>() { employee };

            SendMailWithEmbeddedImagesAsync(RequestTypeEnum, trackId, users, null, null, emailTemplate.Subject, emailTemplate.Body, overTimeRequestId, dataThread);
        }

        /// <summary>
        /// Builds a rendered mail template for one recipient. The approval status picks the
        /// template, a track template code can override it, the body is filled from request and
        /// people fields, and the subject may get a name appended.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, int employeeCode, byte emptype,
                                    EmployeeModel signatoryEmployee, string overTimeDate,
                                    EmployeeModel receiverUser, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = null)
        {
            var emp = empRepository.GetEmpInfoForEmailTemplate(employeeCode);
            var tempRepository = emailTemplateRepo;

            EmailTemplateCodes tempCode;
            // Approved and Refused have their own templates. Every other value, including the
            // Pending passed for the next signer, uses the new-request template.
            switch (emptype)
            {
                case (byte)ApproveStatuses.Approved:
                    tempCode = EmailTemplateCodes.RequestApproved;
                    break;
                case (byte)ApproveStatuses.Refused:
                    tempCode = EmailTemplateCodes.RequestRefused;
                    break;
                default:
                    tempCode = EmailTemplateCodes.NewRequest;
                    break;
            }
            // The template is looked up per the employee's level code, and a missing level uses 0.
            var emailTemplate = tempRepository.GetEmailTemplate((int)tempCode, emp.LevelCode.GetValueOrDefault());
            // A given after-track code replaces the status template entirely, ignoring status and
            // level.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }

            var templateFields = GetTemplateFields(signatureLink, signatoryEmployee, overTimeDate, receiverUser, emp);

            // The body is rendered as a Razor template against the fields object, so templates
            // reference those property names.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            if (emailTemplate.SubjectAppendCode != null)
            {
                string templateAppend = string.Empty;
                // Name appends the Arabic name and EmployeeCode appends the English name. Any
                // other code appends an empty string, leaving a trailing space on the subject.
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.Name:
                        templateAppend = emp.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeCode:
                        templateAppend = emp.English_Name;
                        break;
                }
                emailTemplate.Subject += " " + templateAppend;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Copies the employee's names, department and section, the date, the link, and the signer
        /// and receiver names into the template model. A null signer or receiver yields empty
        /// strings, but the employee must not be null.
        /// </summary>
        private static OverTimeRequestFields GetTemplateFields(string signatureLink, EmployeeModel signatoryEmployee, string overTimeDate, EmployeeModel receiverUser, EmployeeModel employee)
        {
            var templateFields = new OverTimeRequestFields();
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;

            templateFields.RequestDate = overTimeDate;
            templateFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            templateFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            templateFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            templateFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;

            templateFields.SignatureLink = signatureLink;

            return templateFields;
        }

        /// <summary>
        /// Shows the final-approval details of one request by its id, as a partial view for AJAX
        /// calls.
        /// </summary>
        public ActionResult Details(long id)
        {
            var repository = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            var overTimeRequestModel = repository.GetFinalDetailsById(id);
            return Request.IsAjaxRequest() ? PartialView(overTimeRequestModel) : (ActionResult)View(overTimeRequestModel);
        }

        /// <summary>
        /// Sends a mobile push for each saved row on a background thread. One shared notification
        /// object is refilled for each row, so its fields must all be reset per iteration.
        /// </summary>
        private void SendFirebaseNotification(List<OverTimeFinalSendMailThread> overTimeSendMailThread)
        {
            var firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;
            // This captured data is used only for error logging. The worker takes its connection
            // settings from firebaseNotification.
            var dataThread = GetSendEmailDataThread();

            var thread = new Thread(t =>
            {
                try
                {
                // arraySignatureId carries the previous row's template code. A row that matches no
                // branch below, such as a pending next signer with a status other than approved or
                // refused, reuses that code, and the first such row uses 0.
                var arraySignatureId = 0;
                foreach (var sendMailThreadModel in overTimeSendMailThread)
                {
                    firebaseNotification.NextUserId = sendMailThreadModel.NextUserId;
                    firebaseNotification.AddBy = sendMailThreadModel.OverTimeRequest.RecordAddBy;
                    firebaseNotification.EmployeeCode = sendMailThreadModel.OverTimeRequest.EmployeeId;
                    firebaseNotification.RequestDate = sendMailThreadModel.OverTimeRequest.RequestDate;
                    firebaseNotification.TrackCode = sendMailThreadModel.OverTimeRequest.FinalApprovalTrackCode ?? 0;
                    firebaseNotification.NotificationTemplateCode = arraySignatureId;

                    // No next signer and not refused means the request finished approved.
                    // Otherwise an approval notifies the next signer and a refusal notifies the
                    // requester.
                    if (sendMailThreadModel.NextUserId == 0 && sendMailThreadModel.RequestSignatureModel.Approved != (int)ApproveStatuses.Refused)
                    {
                        firebaseNotification.NotificationTemplateCode = (int)MobileNotificationsTemplates.NotificationOfRequestApproved;
                        arraySignatureId = (int)MobileNotificationsTemplates.NotificationOfRequestApproved;

                    }
                    else
                    {
                        if (sendMailThreadModel.RequestSignatureModel.Approved == (int)ApproveStatuses.Approved)
                        {
                            firebaseNotification.NotificationTemplateCode = (int)MobileNotificationsTemplates.NotificationUserSecondSignature;
                            arraySignatureId = (int)MobileNotificationsTemplates.NotificationUserSecondSignature;
                        }
                        else if (sendMailThreadModel.RequestSignatureModel.Approved == (int)ApproveStatuses.Refused)
                        {
                            firebaseNotification.NotificationTemplateCode = (int)MobileNotificationsTemplates.NotificationOfRequestRefused;
                            arraySignatureId = (int)MobileNotificationsTemplates.NotificationOfRequestRefused;

                        }
                    }

                    // The payload status is Pending whenever another signer follows. Otherwise it
                    // is this signature's own decision.
                    firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel()
                    {
                        RequestId = sendMailThreadModel.OverTimeRequest.OverTimeRequestId ?? 0,
                        SignatureId = sendMailThreadModel.NextSignId,
                        StepNumber = sendMailThreadModel.StepNumber,
                        RequestStatus = sendMailThreadModel.NextUserId > 0 ? (byte)ApproveStatuses.Pending : sendMailThreadModel.RequestSignatureModel.Approved,
                        RequestType = RequestTypeInt
                    };
                    firebaseNotification.SignatureLink = sendMailThreadModel.SignatureLink;

                    // The template is rendered per row with the receiver chosen from the current
                    // NextUserId.
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(sendMailThreadModel.OverTimeRequest, firebaseNotification);

                    SendFirebaseNotificationSig(firebaseNotification);
                }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }


            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Loads the push template for the chosen notification code and request type, then renders
        /// both its English and Arabic bodies with the same fields used for mail.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(OverTimeRequestModel overTimeRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            var repositoryEmp = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var empRequestOwner = repositoryEmp.GetEmpInfoForEmailTemplate(overTimeRequest.EmployeeId);
            var empRequestSigOwner = repositoryEmp.GetEmployeeByUserType(0, (int)UserTypes.User, firebaseNotification.CurrentUserCode);
            var empRequestEmp = repositoryEmp.GetEmpMiniInfo(overTimeRequest.EmployeeId);
            var repositoryNotificationTemplate = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);

            var notificationTemplate = repositoryNotificationTemplate.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            // The receiver is the next signer when one exists. Otherwise it is the employee the
            // request is for.
            EmployeeModel receiverUser;
            if (firebaseNotification.NextUserId != 0)
            {
                receiverUser = repositoryEmp.GetEmployeeByUserType(0, (int)UserTypes.User, firebaseNotification.NextUserId);
            }
            else
            {
                receiverUser = empRequestOwner;
            }

            var overTimeDate = overTimeRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            var templateFields = GetTemplateFields(firebaseNotification.SignatureLink, empRequestSigOwner, overTimeDate, receiverUser, empRequestOwner);

            // Both language bodies are rendered, so the template must supply a non-null Arabic
            // body as well.
            notificationTemplate.Body = notificationTemplate.Body.RazorParse(templateFields);
            notificationTemplate.Arabic_Body = notificationTemplate.Arabic_Body.RazorParse(templateFields);

            return notificationTemplate;
        }

    }
}
