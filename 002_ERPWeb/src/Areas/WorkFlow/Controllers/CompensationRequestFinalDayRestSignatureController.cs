/*
 * Handles the final-signature step of compensation requests for a day of rest. It lists the
 * current user's pending final signatures, prepares a form for one signature with computed
 * compensation amounts, and saves one or many signature decisions. The GET Save finds hours worked
 * in one of three ways: a fixed day length, a mission permission window or attendance minutes. It
 * passes them to CalcCompensationRequestFinal, unless an earlier completed signature already holds
 * amounts, which are then reused. The POST Save repeats that per row, checks the action and the
 * turn, and writes each signature inside a transaction. Committed rows are queued for email and
 * Firebase threads that start after the loop, and an audit thread compares signatures read before
 * and after the save.
 */
#region Imports

using BLL.Base;
using BLL.Personal;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using static BLL.Base.LogInterface;
using ERPWeb.Helper;
using BLL.WorkFlow;
using Models.Personal;
using Models.WorkFlow;
using System.Configuration;
using Models.Attendance;
using Models.Attendance.Shifts;
using Models.Common;
using BLL.Common;

#endregion

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class CompensationRequestFinalDayRestSignatureController : WorkFlowBaseController
    {
        // GET: WorkFlow/CompensationRequestFinalDayRestSignature
        const global::Models.Base.RequestType RequestTypeEnum = (global::Models.Base.RequestType)RequestTypeInt;
        /// <summary>
        /// Both constants name the same request type. The integer form is what the repositories,
        /// signature links, mail sender and Firebase payloads receive, and the enum form is built
        /// by casting it.
        /// </summary>
        private const int RequestTypeInt = (int)global::Models.Base.RequestType.CompensationRequestFinalDayRest;

        #region Index

        /// <summary>
        /// Returns the unauthorized view when the index permission check fails. Otherwise it loads
        /// this request type's settings, so the view knows whether a comment is required on refuse
        /// and on approve.
        /// </summary>
        [Audit]
        public ActionResult Index(int? requestId)
        {
            if (!CheckAuthorization((int)global::Models.Base.Permissions.CompensationRequestFinalSignatureIndex))
            {
                return View(UnAuthorized);
            }
            var requestTypeRep = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRep.GetById(RequestTypeInt);
            
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.AllowanceType = CommonHelper.GetAllowanceType();

            // RequestId is set only when the caller passes one, which lets the view open on a
            // specific request. Otherwise ViewBag.RequestId is left unset.
            if (requestId != null) ViewBag.RequestId = requestId;

            return View();
        }

        #endregion

        /// <summary>
        /// Kendo grid read. The repository is queried only on page 1 or on an explicit search, and
        /// later pages reuse the list cached in TempData. Peek keeps the entry alive for the next
        /// request, so paging through results costs one query per search.
        /// </summary>
        public ActionResult CompensationRequestFinal_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {

            if (request.Page == 1 || (isSearch ?? false))
            {
                // The search is always limited to the signed-in user's code, which overwrites any
                // SrchUserId the client sent.
                searchModel.SrchUserId = CurrentUser.UserCode;

                CompensationRequestFinalDayRestSignatureRepository repo =
                new CompensationRequestFinalDayRestSignatureRepository(ConnectionString, CurrentLanguage);

                TempData["CompensationRequestFinalSignatures"] = repo.GetCompensationRequestFinalsByUser(searchModel);
            }
            var data = TempData.Peek("CompensationRequestFinalSignatures") as List<CompensationRequestFinalDayRestSignatureModel>;
            // ToDataSourceResult applies the grid's paging, sorting and filtering in memory to the
            // cached list.
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #region Save

        /// <summary>
        /// Builds the form for one pending final signature. Both ids arrive encrypted in the URL
        /// and are decrypted, then converted. A decrypted value that is not numeric makes Convert
        /// throw a FormatException before anything is loaded.
        /// </summary>
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {

            if (!CheckAuthorization((int)global::Models.Base.Permissions.CompensationRequestFinalSignatureAdd))
                return View(UnAuthorized);

            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));

            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));

            CompensationRequestForADayOfRestRepository repository = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);
            CompensationRequestForADayOfRestModel compensationRequestModel = repository.GetDetailsById(requestId);

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employeeMiniInfo = empRepository.GetEmployeeInfo(compensationRequestModel.EmployeeCode);
            // The photo is fetched asynchronously and attached to the employee model shown in the
            // view's header.
            employeeMiniInfo.UserImage = await GetEmployeeImage(employeeMiniInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeMiniInfo;
            ViewBag.CompensationRequestModel = compensationRequestModel;
            // The four amounts start at zero. They are then replaced either by a fresh calculation
            // or by the amounts stored on an earlier completed signature.
            double? compensationDayAfterFactor = 0;
            double? compensationBalanceAfterFactor = 0;
            double? compensationMoneyAfterFactor = 0;
            double? compensationOverTimeAfterFactor = 0;

            // WFDailyWorkingHours is read from configuration as an integer number of hours. It is
            // the default day length used for the day fractions in CalcCompensationRequestFinal.
            int dailyWorkingHours = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            double workFromAttendance;

            // Employees flagged OutofattendanceMachine have no punches to read. They are credited
            // with exactly one configured working day, and the time-in and time-out fields stay
            // blank.
            if(employeeMiniInfo.OutofattendanceMachine)
            {
                ViewBag.WorkingHourAttandance = dailyWorkingHours; // موظف خارج الحضور والانصراف
                ViewBag.acTimeIn = string.Empty;
                ViewBag.acTimeOut = string.Empty;
                workFromAttendance = dailyWorkingHours;
            }
            else
            {
                string workHours = "";
                double workMinutes = 0;
                // WFStartPeriodTransaction is only passed through to the attendance query; nothing
                // here interprets it.
                int startPeriod = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
                DateTime attendanceDate = compensationRequestModel.RequestDate;
                string msgCompensationDependOn = "";
                string acTimeIn ;
                string acTimeOut ;

                // When DependOn is 1, worked minutes come from the employee's mission permission
                // on the request date. Any other value reads attendance punches for that date.
                if(compensationRequestModel.DependOn == 1)
                {
                    // When no mission permission is found, msgCompensationDependOn receives a
                    // message for the view, and workMinutes and both times come back empty or 0.
                    workMinutes = GetEmployeeOverTimeMinutesFromMissionPermission(compensationRequestModel, ref msgCompensationDependOn , out acTimeIn , out acTimeOut);
                    TimeSpan spcompensationMin = TimeSpan.FromMinutes(workMinutes);
                    // The hh:mm format shows only the hours part within a day, so 510 minutes
                    // displays as 08:30. The calculation uses workMinutes, not this string.
                    workHours = spcompensationMin.ToString("hh\\:mm");        
                }
                else
                {
                    EmployeeWorkMinuteDto empWorkMinutes = empRepository.GetEmployeeWorkMinutes(compensationRequestModel.EmployeeCode , attendanceDate , startPeriod);
                    workMinutes = empWorkMinutes.WorkMinutes;
                    acTimeIn = empWorkMinutes.AcTimeIn;
                    acTimeOut = empWorkMinutes.AcTimeOut;
                    TimeSpan spWorkMin = TimeSpan.FromMinutes(workMinutes);
                    workHours = spWorkMin.ToString("hh\\:mm");
                }
                ViewBag.msgCompensationDependOn = msgCompensationDependOn;
                ViewBag.WorkingHourAttandance = workHours;
                ViewBag.acTimeIn = acTimeIn;
                ViewBag.acTimeOut = acTimeOut;
                // Minutes become fractional hours for the calculation, e.g. 510 minutes gives 8.5.
                workFromAttendance = workMinutes / 60;
            }
            CompensationRequestFinalDayRestSignatureRepository repo = new CompensationRequestFinalDayRestSignatureRepository(ConnectionString, CurrentLanguage);

            // If any signature on this request is already done, its stored amounts are shown
            // instead of a recalculation, so later signers see the same figures.
            bool isHaveAnySignatureDone = repo.CheckHaveAnySignatureDone(requestId);

            // This condition and the next are exact opposites, so exactly one of calculate or
            // reuse runs.
            if (!isHaveAnySignatureDone)
                compensationDayAfterFactor = CalcCompensationRequestFinal(compensationRequestModel, out compensationBalanceAfterFactor, out compensationMoneyAfterFactor, out compensationOverTimeAfterFactor, dailyWorkingHours ,workFromAttendance);

            if (isHaveAnySignatureDone)
            {
                // The completed signature's id is returned as a long and narrowed to int for
                // GetById.
                long code = repo.GetCodeSignatureDone(requestId);
                CompensationRequestFinalDayRestSignatureModel oldSig = repo.GetById((int)code);
                compensationDayAfterFactor = oldSig.CompensationDayAfterFactor;
                compensationBalanceAfterFactor = oldSig.CompensationBalanceAfterFactor;
                compensationMoneyAfterFactor = oldSig.CompensationMoneyAfterFactor;
                compensationOverTimeAfterFactor = oldSig.CompensationOverTimeAfterFactor;
            }

            // The model carries the decrypted ids and the chosen amounts into the view, which
            // posts them back to the POST Save.
            CompensationRequestFinalDayRestSignatureModel model = new CompensationRequestFinalDayRestSignatureModel
            {
                CompensationRequestFinalDayRestSignatureId = id,
                CompensationRequestForADayOfRestId = requestId,
                CompensationDayAfterFactor = compensationDayAfterFactor,
                CompensationBalanceAfterFactor = compensationBalanceAfterFactor,
                CompensationMoneyAfterFactor = compensationMoneyAfterFactor,
                CompensationOverTimeAfterFactor = compensationOverTimeAfterFactor
            };

            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The comment-mandatory flags here come from the CompensationRequestForDayOfRest
            // request type, while Index and ValidateSaveSignature use the final-day-rest type in
            // RequestTypeInt.
            var requestType = requestTypeRepository.GetById((int)global::Models.Base.RequestType.CompensationRequestForDayOfRest);

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            return View(model);
        }

        /// <summary>
        /// Returns the length in minutes of the employee's mission permission on the request date,
        /// and outputs its start and end times as strings. When none exists, it sets the message
        /// and returns 0 with empty times. A permission ending the next day gets 24 hours added to
        /// its end, so 22:00 to 02:00 becomes 1560 − 1320 = 240 minutes.
        /// </summary>
        private double GetEmployeeOverTimeMinutesFromMissionPermission(CompensationRequestForADayOfRestModel compensationRequestModel , ref string msgCompensationDependOn , out string dependOnTimeFrom , out string dependOnTimeTo)
        {
            double workMinutes = 0;
            dependOnTimeFrom = string.Empty;
            dependOnTimeTo = string.Empty;

            PermissionRequestRepository permissionRepo = new PermissionRequestRepository(ConnectionString, CurrentLanguage);
            var permission = permissionRepo.checkIfEmpHaveMissionPermissionsRequest(compensationRequestModel.EmployeeCode, compensationRequestModel.RequestDate);
            if (permission == null)
            {
                msgCompensationDependOn = Models.WorkFlow.Resources.CompensationRequestForADayOfRestRes.MsgEmpDontHaveMissionPermissionRequest;
            }
            else
            {
                // The times are captured before the next-day adjustment, so the view shows the
                // real end time rather than one past 24 hours.
                dependOnTimeFrom = permission.TimeFrom.ToString();
                dependOnTimeTo = permission.TimeTo.ToString();
                
                if (permission.IsNextDay)
                {
                    // The TimeSpan constructor accepts more than 23 hours, so hours + 24 yields a
                    // span longer than a day. It replaces TimeTo on the loaded permission object.
                    TimeSpan timeNextDay = new TimeSpan(0 , permission.TimeTo.Hours + 24 , permission.TimeTo.Minutes, permission.TimeTo.Seconds);
                    permission.TimeTo = timeNextDay;
                }

                workMinutes = permission.TimeTo.TotalMinutes - permission.TimeFrom.TotalMinutes;
            }
            return workMinutes;
        }

        /// <summary>
        /// Turns hours worked into compensation amounts. The day length is the configured value,
        /// unless the allowance type names a shift, whose WorkingHours replace it. Worked hours are
        /// then capped, raised or zeroed against that length according to WorkingHourExchangeCode,
        /// and scaled by Factor according to AllowanceType and FactorTypeCode. The day or leave
        /// amount is returned; balance, money and overtime come back through out parameters, each 0
        /// unless set.
        /// </summary>
        private double? CalcCompensationRequestFinal(CompensationRequestForADayOfRestModel compensationRequestModel, out double? compensationBalanceAfterFactor, out double? compensationMoneyAfterFactor, out double? compensationOverTimeAfterFactor , int dailyWorkingHours , double workFromAttendance)
        {
            double? compensationDayAfterFactor = 0;
            compensationBalanceAfterFactor = 0;

            compensationMoneyAfterFactor = 0;
            compensationOverTimeAfterFactor = 0;

            var allowanceTypeRep = new CompensationAllowanceTypeRepository(ConnectionString, CurrentLanguage);
            CompensationAllowanceTypesModel allowanceType = allowanceTypeRep.GetById(compensationRequestModel.CompensationAllowanceTypeCode);
            double dailyWorkingHour = dailyWorkingHours;
            var repo = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            if (allowanceType.ShiftCode != null && allowanceType.ShiftCode > 0)
            {
                ShiftTypeModel shiftType = repo.GetShiftType((int)allowanceType.ShiftCode);
                // A shift with null WorkingHours gives a day length of 0. The double divisions
                // below then yield Infinity or NaN rather than throwing.
                dailyWorkingHour = shiftType.WorkingHours ?? 0;
            }

            // Unless the type is AllHours, hours beyond the day length are capped at it, and the
            // excess becomes overtime only when DeserveOverTime is set. For example, 10 hours
            // against an 8-hour day gives overtime 2 and 8 counted. Under Days a short day is
            // raised to a full day, under Hours a short day counts as 0, and AllHours keeps the
            // hours as worked.
            if (allowanceType.WorkingHourExchangeCode != (int)WorkingHourExchange.AllHours && workFromAttendance > dailyWorkingHour)
            {
                if (allowanceType.DeserveOverTime) {
                    compensationOverTimeAfterFactor = workFromAttendance - dailyWorkingHour;
                    }
                workFromAttendance = dailyWorkingHour;
            }
            else if (allowanceType.WorkingHourExchangeCode == (int)WorkingHourExchange.Days && workFromAttendance < dailyWorkingHour)
            {
                workFromAttendance = dailyWorkingHour;
            }
            else if (allowanceType.WorkingHourExchangeCode == (int)WorkingHourExchange.Hours && workFromAttendance < dailyWorkingHour)
            {
                workFromAttendance = 0;
            }

            // For Time allowances the result is the fraction of a day times Factor, rounded to two
            // places. For example, 6 hours of an 8-hour day with Factor 2 gives 1.5.
            if (compensationRequestModel.AllowanceType == (int)CompensationAllowanceTypesEnum.Time)
            {
                compensationDayAfterFactor = Math.Round(workFromAttendance / dailyWorkingHour * compensationRequestModel.Factor, 2);
            }

            // Leave allowances scale by unit: Hour multiplies hours by Factor, Minute multiplies
            // hours × 60 by Factor, and Day uses the day fraction. Any other factor type returns
            // Factor unchanged as a flat amount. Unlike Time and Money, these values are not
            // rounded.
            if (compensationRequestModel.AllowanceType == (int)CompensationAllowanceTypesEnum.Leave)
            {
                if (compensationRequestModel.FactorTypeCode == (int)CompensationRequestDayFactorTypes.Hour)
                {
                    compensationDayAfterFactor = workFromAttendance * compensationRequestModel.Factor;
                }
                else
                {
                    if (compensationRequestModel.FactorTypeCode == (int)CompensationRequestDayFactorTypes.Minute)
                    {
                        compensationDayAfterFactor = workFromAttendance * 60 * compensationRequestModel.Factor;
                    }
                    else
                    {
                        if (compensationRequestModel.FactorTypeCode == (int)CompensationRequestDayFactorTypes.Day)
                        {
                            compensationDayAfterFactor = workFromAttendance / dailyWorkingHour * compensationRequestModel.Factor;
                        }
                        else
                        {
                            compensationDayAfterFactor = compensationRequestModel.Factor;
                        }
                    }
                }
            }
            else if (compensationRequestModel.AllowanceType == (int)CompensationAllowanceTypesEnum.Money)
            {
                // Money follows the same unit rules as leave but rounds to two places and sets the
                // money out value instead of the returned one. For example, 8.5 hours at Factor 20
                // per hour gives 170, and the flat case is not rounded.
                if (compensationRequestModel.FactorTypeCode == (int)CompensationRequestDayFactorTypes.Hour)
                {
                    compensationMoneyAfterFactor = Math.Round(workFromAttendance * (compensationRequestModel.Factor),2);
                }
                else
                {
                    if (compensationRequestModel.FactorTypeCode == (int)CompensationRequestDayFactorTypes.Minute)
                    {
                        compensationMoneyAfterFactor = Math.Round(workFromAttendance * 60 * (compensationRequestModel.Factor),2);
                    }
                    else
                    {
                        if (compensationRequestModel.FactorTypeCode == (int)CompensationRequestDayFactorTypes.Day)
                        {
                            compensationMoneyAfterFactor = Math.Round(workFromAttendance / dailyWorkingHour * compensationRequestModel.Factor , 2);
                        }
                        else
                        {
                            compensationMoneyAfterFactor = compensationRequestModel.Factor;
                        }
                    }
                }

                // Only money allowances also get a balance amount, hours × BalanceFactor, with a
                // null BalanceFactor treated as 0. For example, 8 hours with BalanceFactor 0.5
                // gives 4.
                compensationBalanceAfterFactor = Math.Round(workFromAttendance * (compensationRequestModel.BalanceFactor ?? 0),2);
            }

            // For money allowances the returned day amount stays at 0.
            return compensationDayAfterFactor;
        }

        /// <summary>
        /// Saves a batch of signature decisions posted as JSON. Each row is handled on its own: a
        /// failing row sets isError and its message, and the loop moves on. fromSaveIndex decides
        /// whether amounts are recalculated or copied on the server, or taken from the posted form.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstCompensationRequestFinalModel", JsonDataType = typeof(List<CompensationRequestFinalDayRestSignatureModel>))]
        public ActionResult Save(List<CompensationRequestFinalDayRestSignatureModel> lstCompensationRequestFinalModel, bool fromSaveIndex)
        {

            if (!CheckAuthorization((int)global::Models.Base.Permissions.CompensationRequestFinalSignatureEdit))
                return View(UnAuthorized);

            bool isError = false;
            string errorMessage = string.Empty;

            CompensationRequestFinalDayRestSignatureRepository repo =
                new CompensationRequestFinalDayRestSignatureRepository(ConnectionString, CurrentLanguage);

            CompensationRequestForADayOfRestRepository compensationRequestRepo =
                new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);

            // Configuration values and the request type are read once before the loop and shared
            // by every row.
            int dailyWorkingHours = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            int startPeriod = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var requestTypeRep = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRep.GetById(RequestTypeInt);
            List<CompensationRequestFinalDayRestSendMailThread> compensationRequestSendMailLst = new List<CompensationRequestFinalDayRestSendMailThread>();
            // One timestamp, converted to client time, stamps every row signed in this batch.
            DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
            var oldFinalSignatures = new List<CompensationRequestFinalDayRestSignatureModel>();
            // The earlier state is captured before any write, so the audit thread can compare it
            // with what was saved.
            if (AppSettings.AuditingDataEnabled)
            {
                oldFinalSignatures.AddRange(repo.GetAllFinalByRequestIdz(lstCompensationRequestFinalModel.Select(x => x.CompensationRequestForADayOfRestId).ToList()));
            }
            foreach (CompensationRequestFinalDayRestSignatureModel dto in lstCompensationRequestFinalModel)
            {
                // errorMessage is reset for each row, so after the loop it holds only the last
                // row's message. The single-row response below relies on that.
                errorMessage = string.Empty;
                try
                {
                    // A zero Approved value is rejected with the SelectAnotherOption message, and
                    // nothing is saved for that row.
                    if (dto.Approved != 0)
                    {
                        bool canSave = false;
                        canSave = ValidateSaveSignature(dto, out errorMessage);
                        if (canSave)
                        {

                            double? compensationDayAfterFactor = 0;
                            double? compensationBalanceAfterFactor = 0;
                            double? compensationMoneyAfterFactor = 0;
                            double? compensationOverTimeAfterFactor = 0;

                            // The request id is narrowed to int for this lookup.
                            bool isHaveAnySignatureDone = repo.CheckHaveAnySignatureDone((int)dto.CompensationRequestForADayOfRestId);

                            // From the index with no completed signature, amounts are recalculated
                            // the same way as in the GET Save. From the index with one, its
                            // amounts are copied. From the form with one, the posted day amount
                            // may not fall to zero when the previous signature's was above zero.
                            // From the form without one, the posted values are kept.
                            if (fromSaveIndex && !isHaveAnySignatureDone)
                            {
                                CompensationRequestForADayOfRestModel compensationRequestModel = compensationRequestRepo.GetDetailsById(dto.CompensationRequestForADayOfRestId);

                                EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                                EmployeeModel employee = empRepository.GetEmployeeInfo(compensationRequestModel.EmployeeCode);

                                double workHours;

                                if(employee.OutofattendanceMachine) // موظف خارج الحضور والانصراف
                                {
                                    workHours = dailyWorkingHours;
                                }
                                else
                                {
                                    DateTime attendanceDate = compensationRequestModel.RequestDate;
                                    string acTimeIn;
                                    string acTimeOut;
                                    

                                    if(compensationRequestModel.DependOn == 1)
                                    {
                                        string msgCompensationDependOn= "";
                                        double workMinutes = GetEmployeeOverTimeMinutesFromMissionPermission(compensationRequestModel, ref msgCompensationDependOn, out acTimeIn, out acTimeOut);
                                        // Hours are minutes / 60 as in the GET path, so both paths
                                        // give the calculation the same input. The permission
                                        // message is discarded here.
                                        workHours = workMinutes/60;
                                    }
                                    else
                                    {
                                        EmployeeWorkMinuteDto empWorkMinutes = empRepository.GetEmployeeWorkMinutes(compensationRequestModel.EmployeeCode , attendanceDate , startPeriod);
                                        double workMinutes = empWorkMinutes.WorkMinutes;
                                        acTimeIn = empWorkMinutes.AcTimeIn;
                                        acTimeOut = empWorkMinutes.AcTimeOut;
                                        workHours = workMinutes / 60;
                                    }
                                }

                                compensationDayAfterFactor = CalcCompensationRequestFinal(compensationRequestModel, out compensationBalanceAfterFactor, out compensationMoneyAfterFactor, out compensationOverTimeAfterFactor, dailyWorkingHours ,workHours);
                                dto.CompensationDayAfterFactor = compensationDayAfterFactor;
                                dto.CompensationBalanceAfterFactor = compensationBalanceAfterFactor;
                                dto.CompensationMoneyAfterFactor = compensationMoneyAfterFactor;
                                dto.CompensationOverTimeAfterFactor = compensationOverTimeAfterFactor;
                            }
                            else if(isHaveAnySignatureDone && fromSaveIndex)
                            {
                                long code = repo.GetCodeSignatureDone((int)dto.CompensationRequestForADayOfRestId);
                                CompensationRequestFinalDayRestSignatureModel oldSignature = repo.GetById((int)code);
                                dto.CompensationDayAfterFactor = oldSignature.CompensationDayAfterFactor;
                                dto.CompensationBalanceAfterFactor = oldSignature.CompensationBalanceAfterFactor;
                                dto.CompensationMoneyAfterFactor = oldSignature.CompensationMoneyAfterFactor;
                                dto.CompensationOverTimeAfterFactor = oldSignature.CompensationOverTimeAfterFactor;
                            }

                            else if(isHaveAnySignatureDone && !fromSaveIndex)
                            {
                                CompensationRequestFinalDayRestSignatureModel compensationRequestFinalDayRestSignaturePervious = repo.GetCompensationRequestFinalSignaturePrevious(dto.CompensationRequestFinalDayRestSignatureId);
                                
                                if (compensationRequestFinalDayRestSignaturePervious != null)
                                {
                                    if (compensationRequestFinalDayRestSignaturePervious.CompensationDayAfterFactor > 0 && (dto.CompensationDayAfterFactor ?? 0) == 0)
                                    {
                                        isError = true;
                                        errorMessage = Models.WorkFlow.Resources.CompensationRequestForADayOfRestRes.MsgCompensationDayAfterFactorValidation;
                                        // continue skips saving this row. It jumps to the next row
                                        // with isError already set, leaving this row's message in
                                        // errorMessage.
                                        continue;
                                    }
                                }
                            }

                            // Signature metadata is set on the server and overwrites anything
                            // posted. Turn is set to 1 before SaveSignature runs.
                            dto.SignatureDate = currentDate;
                            dto.SignatureTime = currentDate.ToString("HH:mm:ss");
                            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(currentDate, 0);
                            dto.UserId = CurrentUser.UserCode;
                            dto.Turn = 1;
                            // The link is built before the transaction and later embedded in the
                            // emails and push notifications for this row.
                            var signatureLink = GetSignatureLink(RequestTypeInt, dto.CompensationRequestForADayOfRestId);
                            int nextUserId = 0;
                            long nextSignId = 0;

                            // The signature write, the cost-center update and the user-type check
                            // share one ambient transaction. If Complete is not reached, disposing
                            // the scope rolls the writes back.
                            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required))
                            {
                                // Returns the next signer's user id and outputs the next signature
                                // id. The mail and Firebase code treat a next user id of 0 as no
                                // further signer.
                                nextUserId = repo.SaveSignature(dto, out nextSignId);

                                // The cost center on the request is updated only when the save
                                // reported a positive OperationResult.
                                if (repo.OperationResult > 0)
                                {
                                    int updResult = repo.UpdateCostCenterInRequest(dto);
                                    canSave = true;
                                }

                                var requestRepo = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);
                                var request = requestRepo.GetById(dto.CompensationRequestForADayOfRestId);
                                var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                                // A null FinalApprovalTrackCode becomes 0 for the track lookup.
                                var trackModel = trackRepo.GetById(request.FinalApprovalTrackCode.GetValueOrDefault());
                                var empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);

                                // When the request has reached final approval and the track lists
                                // user types to email, each type must resolve to an employee. A
                                // missing one fails the row and rolls back its signature, unless
                                // the track sets SkippSendEmailAfterTrack. The list is split on
                                // commas, e.g. "3,5" gives 3 and 5, and a non-numeric entry makes
                                // int.Parse throw into the catch below.
                                if (request.FinalApproval == 1 && requestType.SendEmailNotification && !string.IsNullOrEmpty(trackModel.SendEmailAfterTrackToUserTypes))
                                {
                                    //Send Email To Administrator (Human Resources Officer)
                                    EmployeeModel administrator = empRepo.GetEmployeeByUserType(0, (int)EmpUserTypes.Administrator, CurrentUser.UserCode);
                                    //Send Email To User Types Setting In Track
                                    List<int> userTypesList = trackModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                    foreach (var item in userTypesList)
                                    {
                                        EmployeeModel empTypeModel = empRepo.GetEmployeeByUserType(request.EmployeeCode, item);
                                        if (empTypeModel == null && !trackModel.SkippSendEmailAfterTrack)
                                        {
                                            errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                                            canSave = false;
                                        }
                                    }

                                }

                                if (canSave)
                                {
                                    if (canSave)
                                    {
                                        // The step number of the next signature is read inside the
                                        // transaction, before the commit.
                                        int stepNumber = repo.GetSignatureStepNumber(nextSignId);

                                        CompensationRequestFinalDayRestSendMailThread compensationRequestSendMail
                                            = new CompensationRequestFinalDayRestSendMailThread
                                            {
                                                CompensationRequestForADayOfRest = request,
                                                RequestSignatureModel = dto,
                                                NextUserId = nextUserId,
                                                NextSignId = nextSignId,
                                                StepNumber = stepNumber,
                                                SignatureLink = signatureLink
                                            };

                                        // Only rows that reach this point are queued, so
                                        // notifications go out only for committed signatures.
                                        compensationRequestSendMailLst.Add(compensationRequestSendMail);
                                    }

                                    transactionScope.Complete();
                                }
                            }
                        }

                        // A row that failed validation or the user-type check is flagged here, and
                        // its message stays in errorMessage.
                        if (!canSave) isError = true;
                    }
                    else
                    {
                        isError = true;
                        errorMessage = Models.Base.Resources.ValidationMessageRes.SelectAnotherOption;
                    }
                }

                catch (Exception ex)
                {
                    // Exceptions are logged and flag the row but set no message, so a single
                    // failing row reports the generic SaveFailed text.
                    isError = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save Compensation Request  Final Signature Error", false);
                }

            }

            // Only a one-row batch returns failure. Larger batches report partial success, and
            // notifications still go out for the rows that saved.
            if (isError && lstCompensationRequestFinalModel.Count == 1) //single signature action , error is found
            {
                return Json(new { isSuccess = false, error = string.IsNullOrEmpty(errorMessage) ? Models.Base.Resources.ValidationMessageRes.SaveFailed : errorMessage });
            }
            else
            {
                // Firebase and email run on background threads after every row is processed, and
                // both use the queue of committed rows.
                if (requestType.IsMobile)
                {
                    SendFirebaseNotification(compensationRequestSendMailLst);
                }

                if (requestType.SendEmailNotification)
                    SendMailInThread(compensationRequestSendMailLst);

                if (AppSettings.AuditingDataEnabled)
                    LogDataLstSave(oldFinalSignatures);

                // The workflow hub is signalled for this request type whenever the batch is not a
                // failed single row, even if no row saved.
                StartWorkFlowHub((global::Models.Base.RequestType)RequestTypeInt);
                if (isError)
                {
                    return Json(new { isSuccess = true, error = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                else
                    return Json(new { isSuccess = true, error = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
            }
        }

        /// <summary>
        /// First checks the chosen action against the comment rules, then checks the stored
        /// signature: it must not be Done, must not be waiting on other signatures, and must belong
        /// to the current user. Because the comment checks come first, a missing comment is
        /// reported before any turn error.
        /// </summary>
        private bool ValidateSaveSignature(CompensationRequestFinalDayRestSignatureModel dto, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (dto.Approved == (byte)SignatureActions.Refuse && string.IsNullOrEmpty(dto.SignatureComment))
            {
                // The refuse-comment flag is read from the database only when a refusal arrives
                // without a comment.
                BLL.WorkFlow.RequestTypeRepository requestTypeRep = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool signatureRefusedComentMandatory = requestTypeRep.CheckSignatureRefusedComentMandatory(RequestTypeInt);
                if (signatureRefusedComentMandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }

            // The else below runs whenever this condition is false. Since Approve is neither
            // Inverse nor Pending, only other actions can fail there.
            if (dto.Approved == (byte)SignatureActions.Approve && string.IsNullOrEmpty(dto.SignatureComment))
            {
                BLL.WorkFlow.RequestTypeRepository requestTypeRep = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool signatureApprovedCommentMandatory = requestTypeRep.CheckSignatureApprovedComentMandatory(RequestTypeInt);
                if (signatureApprovedCommentMandatory)
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }
            }
            else
            {
                // Inverse always needs a comment, whatever the request type settings say, and
                // Pending can never be submitted as the action.
                if (dto.Approved == (byte)SignatureActions.Inverse && string.IsNullOrEmpty(dto.SignatureComment))
                {
                    errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureCommentInverseRequired;
                    return false;
                }
                else
                {
                    if (dto.Approved == (byte)SignatureActions.PENDING)
                    {
                        errorMessage = Models.WorkFlow.Resources.WFCommonRes.ApprovedActionCantBePending;
                        return false;
                    }
                }
            }

            CompensationRequestFinalDayRestSignatureRepository repo =
                new CompensationRequestFinalDayRestSignatureRepository(ConnectionString, CurrentLanguage);
            // The stored signature is loaded by the posted id, and the checks below use its stored
            // Turn and UserId rather than the posted ones.
            CompensationRequestFinalDayRestSignatureModel oldSignature = repo.GetById(dto.CompensationRequestFinalDayRestSignatureId);

            if (oldSignature.Turn == (byte)SignatureTurnStatus.Done)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureActionTaken;
                return false;
            }

            if (oldSignature.Turn == (byte)SignatureTurnStatus.WaitingOtherSignatures)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }

            if (oldSignature.UserId != CurrentUser.UserCode)
            {
                errorMessage = Models.WorkFlow.Resources.WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;
        }

        #region SendMail

        /// <summary>
        /// SendMailInThread
        /// </summary>
        /// <param name="compensationRequestSendMailLst"></param>            
        private void SendMailInThread(List<CompensationRequestFinalDayRestSendMailThread> compensationRequestSendMailLst)
        {
            // Values the thread needs are captured in dataThread before it starts. The thread
            // builds its repositories from dataThread's connection string and language rather than
            // from the controller's properties.
            var dataThread = GetSendEmailDataThread();

            //Mail Thread
            System.Threading.Thread mailThread = new System.Threading.Thread(delegate (object t)
            {
                try
                {
                    EmployeeRepository empRepository =
                        new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                    EmailTemplateRepository emailTemplateRepo =
                        new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                    TrackRepository trackRepo =
                        new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                    // The administrator linked to the acting user is looked up once and passed to
                    // every template as the signatory.
                    EmployeeModel administrator = empRepository.GetEmployeeByUserType(0, (int)EmpUserTypes.Administrator, dataThread.UserCode);

                    foreach (CompensationRequestFinalDayRestSendMailThread item in compensationRequestSendMailLst)
                    {
                        CompensationRequestForADayOfRestModel request = item.CompensationRequestForADayOfRest;
                        CompensationRequestFinalDayRestSignatureModel signature = item.RequestSignatureModel;
                        string signatureLink = item.SignatureLink;
                        int employeeCode = request.EmployeeCode;
                        int? finalApprovalTrackCode = request.FinalApprovalTrackCode;

                        string requestDate = request.RequestDate.ToString("yyyy-MM-dd");

                        //Send Email To Administrator (Human Resources Officer)
                        if (request.FinalApproval == 1)
                        {
                            // For final approvals, emails go to each user type listed on the
                            // track, using the track's after-track template. They also go to the
                            // SendEmailAfterTrack address when it is set, using the default
                            // template.
                            var track = trackRepo.GetById(finalApprovalTrackCode ?? 0);
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                //Send Email To User Types Setting In Track
                                List<int> userTypesList = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var item2 in userTypesList)
                                {
                                    EmployeeModel emp = empRepository.GetEmployeeByUserType(employeeCode, item2);
                                    // User types with no matching employee are skipped here,
                                    // because the POST Save already decided whether that blocks
                                    // the save.
                                    if (emp != null)
                                    {
                                        EmailTemplateModel mailBodyDataUserTypeSetting = MailBody(signatureLink, employeeCode, signature.Approved, administrator, requestDate, emp, empRepository, emailTemplateRepo, track.EmailUserTypeAfterTrackTemplateCode);
                                        SendMail(emp, mailBodyDataUserTypeSetting, request.TrackCode, request.CompensationRequestForADayOfRestId ?? 0, dataThread);
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                // A blank EmployeeModel carrying only the track's address acts as
                                // the recipient.
                                EmployeeModel employee = new EmployeeModel();
                                EmailTemplateModel mailBodyDataUserTypeSetting = MailBody(signatureLink, employeeCode, signature.Approved, administrator, requestDate, null, empRepository, emailTemplateRepo);
                                employee.EMail = track.SendEmailAfterTrack;
                                SendMail(employee, mailBodyDataUserTypeSetting, request.TrackCode, signature.CompensationRequestForADayOfRestId, dataThread);
                            }
                        }

                        // requestCreator is found from the user who recorded the request, while
                        // requestCreatorUserCode is the user linked to the requested employee.
                        // They are compared below to decide whether the creator gets a separate
                        // email.
                        EmployeeModel requestCreator = empRepository.GetEmployeeByUserType(0, (int)EmpUserTypes.Administrator, request.RecordAddBy);
                        int? requestCreatorUserCode = empRepository.GetUserIdByEmployeeCode(request.EmployeeCode);

                        EmployeeModel employeeMiniInfo = empRepository.GetEmpMiniInfo(employeeCode);

                        int actionTrackCode = finalApprovalTrackCode ?? 0;

                        var mailBodyData = MailBody(signatureLink, employeeCode, signature.Approved, administrator, requestDate, employeeMiniInfo,
                                                                    empRepository,emailTemplateRepo);
                        // The requested employee always gets an email for the action taken, with
                        // the final approval track code.
                        SendMail(employeeMiniInfo, mailBodyData, actionTrackCode, signature.CompensationRequestForADayOfRestId, dataThread);

                        // A non-zero next user gets a pending-action email. PENDING matches
                        // neither Approve nor Refuse in MailBody, so the default template is used.
                        if (item.NextUserId != 0)
                        {
                            EmployeeModel nextEmployee = empRepository.GetEmployeeByUserType(0, (int)EmpUserTypes.Administrator, item.NextUserId);
                            var nextUserMailBody = MailBody(signatureLink, employeeCode, (int)SignatureActions.PENDING, administrator,
                                                                                                requestDate, nextEmployee, empRepository, emailTemplateRepo);
                            SendMail(nextEmployee, nextUserMailBody, actionTrackCode, signature.CompensationRequestForADayOfRestId, dataThread);
                        }

                        // The request creator is emailed about approvals and refusals only when
                        // the recording user differs from the employee's own user.
                        if (signature.Approved == (byte)SignatureActions.Refuse && request.RecordAddBy != requestCreatorUserCode)
                        {
                            var mailBody = MailBody(signatureLink, employeeCode, signature.Approved, administrator,
                                                                                                requestDate, requestCreator, empRepository, emailTemplateRepo);
                            SendMail(requestCreator, mailBody, actionTrackCode, signature.CompensationRequestForADayOfRestId, dataThread);
                        }
                        if (signature.Approved == (byte)SignatureActions.Approve && request.RecordAddBy != requestCreatorUserCode)
                        {
                            var mailBody = MailBody(signatureLink, employeeCode, signature.Approved, administrator,
                                                                                                requestDate, requestCreator, empRepository, emailTemplateRepo);
                            SendMail(requestCreator, mailBody, actionTrackCode, signature.CompensationRequestForADayOfRestId, dataThread);
                        }

                        // section approvals: send notification to employee
                        if ((request.DepartmentApproval == (int)RequestDepartmentApprovalTypes.SectionApproval || request.DepartmentApproval == (int)RequestDepartmentApprovalTypes.DepartmentManagerApproval) && dataThread.UserCode > 0)
                        {
                            // For section or department-manager approval types, an in-app workflow
                            // notification also goes to the employee's user, and only when
                            // dataThread holds a user code above 0.
                            var mailBody = MailBody(signatureLink, request.EmployeeCode, signature.Approved, administrator,
                                                                                                        requestDate, requestCreator, empRepository, emailTemplateRepo);
                            SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)request.CompensationRequestForADayOfRestId, mailBody, employeeMiniInfo.UserId.GetValueOrDefault(), dataThread);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the loop, so later items in the batch get no email. It is
                    // logged with the connection values captured before the thread started.
                    BLL.Base.LogInterface.WriteLogThread(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web,
                            "Error in Send Mail Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }

            });

            //CallThread
            mailThread.IsBackground = true;
            // A background thread does not keep the process alive, and Start returns at once, so
            // the action responds without waiting for the mail.
            mailThread.Start();
        }

        #endregion

        #region LogData
        /// <summary>
        /// Writes audit entries comparing the signatures captured before the save with those read
        /// after it. The request ids come from the old list, so a request that had no signatures
        /// before the save is not audited.
        /// </summary>
        private void LogDataLstSave(List<CompensationRequestFinalDayRestSignatureModel> oldFinalSignatures)
        {
            var logDataThread = GetLogDataThread();
            var requestRepo = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);
            var finalRepository = new CompensationRequestFinalDayRestSignatureRepository(ConnectionString, CurrentLanguage);
            //do in thread
            var CompensationRequestForADayofRestIdLst = oldFinalSignatures.Select(x => x.CompensationRequestForADayOfRestId).Distinct().ToList();
            System.Threading.Thread threadLogData = new System.Threading.Thread(delegate (object t)
            {
                try
                {
                    // Both lookups run inside the thread and read the state left after the save
                    // loop.
                    var compensationRequestForADayOfRests = requestRepo.GetRequestWithSignByRequestIdz(CompensationRequestForADayofRestIdLst);
                    var newFinalSignatures = finalRepository.GetAllFinalByRequestIdz(CompensationRequestForADayofRestIdLst);
                    var resultList = new List<Models.Base.LoggingModel>();
                    foreach (long compensationRequestForADayOfRestId in CompensationRequestForADayofRestIdLst)
                    {
                        var requestData = compensationRequestForADayOfRests.FirstOrDefault(p => p.CompensationRequestForADayOfRestId == compensationRequestForADayOfRestId);
                        var newSignatures = newFinalSignatures.Where(p => p.CompensationRequestForADayOfRestId == compensationRequestForADayOfRestId).ToList();
                        foreach (var newEntity in newSignatures)
                        {
                            // Single throws if no old signature, or more than one, has this id.
                            // The catch below then logs the error and no entries are written.
                            var oldEntity = oldFinalSignatures.Single(p => p.CompensationRequestFinalDayRestSignatureId == newEntity.CompensationRequestFinalDayRestSignatureId);
                            resultList.Add(new Models.Base.LoggingModel
                            {
                                Remarks = "Updating Compensation Request Final Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الموافقة النهائية للتعويض عن يوم",
                                AuditType = Models.Base.AuditTypes.Updated,
                                OldEntity = oldEntity,
                                NewEntity = newEntity
                            });
                        }
                        // GetHashCode on an enum yields its underlying integer, which is compared
                        // here. When FinalApproval is no longer Pending, an extra entry records
                        // the status in DepartmentApproval, with Pending as the old value.
                        if (requestData.FinalApproval != Models.WorkFlow.RequestSignatureStatus.Pending.GetHashCode())
                        {
                            resultList.Add(new Models.Base.LoggingModel
                            {
                                Remarks = "Updating Compensation Request Final Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الموافقة النهائية للتعويض عن يوم",
                                AuditType = Models.Base.AuditTypes.Updated,
                                OldEntity = new CompensationRequestForADayOfRestModel
                                {
                                    CompensationRequestForADayOfRestId = compensationRequestForADayOfRestId,
                                    DepartmentApproval = (byte)Models.WorkFlow.RequestSignatureStatus.Pending
                                },
                                NewEntity = new CompensationRequestForADayOfRestModel
                                {
                                    CompensationRequestForADayOfRestId = compensationRequestForADayOfRestId,
                                    DepartmentApproval = requestData.FinalApproval
                                }
                            });
                        }
                    }
                    // Nothing is logged when no entries were built.
                    if (resultList.Count > 0)
                        LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, Models.Base.SystemMenus.CompensationRequestFinalSignatureController, resultList, logDataThread.ConnectionString, logDataThread.LoggingConnectionString, logDataThread.AppConnectionString, logDataThread.BranchId);
                }
                catch (Exception ex)
                {

                    BLL.Base.LogInterface.WriteLogThread(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web,
                            "Log Data Error From Menu:CompensationRequestFinalSignature", logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
                }
            });
            //CallThread
            threadLogData.IsBackground = true;
            threadLogData.Start();
        }
        #endregion
        #region Email
        /// <summary>
        /// Wraps one recipient in a list and hands the subject and body to the shared async sender,
        /// with this request type and the given track and request id.
        /// </summary>
        void SendMail(EmployeeModel employee, Models.Common.EmailTemplateModel emailTemplate, int trackId, long compensationRequestForADayOfRestId, Models.Common.SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> empList = new List<EmployeeModel> { employee };
            SendMailWithEmbeddedImagesAsync((Models.Base.RequestType)RequestTypeInt, trackId, empList, null, null, emailTemplate.Subject, emailTemplate.Body, compensationRequestForADayOfRestId, dataThread);
        }

        /// <summary>
        /// Builds the email for one recipient. empType is the signature action: Approve and Refuse
        /// each pick their own template, and any other value, such as PENDING, picks the general
        /// one. The template is chosen by the employee's level, and a given after-track template
        /// code replaces it entirely. The body is rendered with Razor against the template fields,
        /// and the subject may get the employee's name appended.
        /// </summary>
        EmailTemplateModel MailBody(string signatureLink, int employeeCode, byte empType, EmployeeModel signatoryEmployee, string compensationRequestDate, EmployeeModel receiverUser, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = default)
        {
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(employeeCode);

            Models.Base.EmailTemplateCodes code;
            switch (empType)
            {
                case (byte)SignatureActions.Approve:
                    code = Models.Base.EmailTemplateCodes.CompensationRequestForADayOfRestApprove;
                    break;
                case (byte)SignatureActions.Refuse:
                    code = Models.Base.EmailTemplateCodes.CompensationRequestForADayOfRestRefuse;
                    break;
                default:
                    code = Models.Base.EmailTemplateCodes.CompensationRequestForADayOfRest;
                    break;
            }

            // A null LevelCode is passed as 0.
            Models.Common.EmailTemplateModel emailTemplate = emailTemplateRepo.GetEmailTemplate((int)code, employee.LevelCode.GetValueOrDefault(), null);
            // The level-based template is fetched first even when it is replaced here.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }
            Models.Common.CompensationRequestDayFields fields = GetTemplateFields(signatureLink, signatoryEmployee, compensationRequestDate, receiverUser, employee);
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);

            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendExtra = String.Empty;
                switch ((Models.Base.SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case Models.Base.SubjectAppendItems.EmployeeNameArabic:
                        appendExtra = employee.Arabic_Name;
                        break;
                    case Models.Base.SubjectAppendItems.EmployeeNameEnglish:
                        appendExtra = employee.English_Name;
                        break;
                    default:
                        break;
                }
                // A space is always added, even when appendExtra stays empty for an unmatched
                // SubjectAppendCode.
                emailTemplate.Subject = emailTemplate.Subject + " " + appendExtra;
            }

            return emailTemplate;
        }
        #endregion

        #endregion

        #region Details

        /// <summary>
        /// Shows a request only to users who have the index permission and hold at least one final
        /// signature on it. The id here is a request id, not a signature id.
        /// </summary>
        public ActionResult Details(long id)
        {
            if (!CheckAuthorization((int)global::Models.Base.Permissions.CompensationRequestFinalSignatureIndex) ||
                !new CompensationRequestFinalDayRestSignatureRepository(ConnectionString, CurrentLanguage).GetAllFinalByRequestIdz(new List<long> { id }).Any(s => s.UserId == CurrentUser.UserCode))
            {
                return View(UnAuthorized);
            }

            CompensationRequestForADayOfRestRepository repo = new CompensationRequestForADayOfRestRepository(ConnectionString, CurrentLanguage);
            CompensationRequestForADayOfRestModel request = repo.GetDetailsById(id);

            // Ajax calls get the partial view for embedding; other calls get the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(request);
            }
            else
            {
                return View(request);
            }
        }

        #endregion

        #region Firebase

        /// <summary>
        /// Sends push notifications for the queued rows on a background thread. One notification
        /// model is created before the thread, changed for each item and passed to
        /// SendFirebaseNotificationSig. Its template code depends on whether a next signer exists
        /// and on the action taken.
        /// </summary>
        private void SendFirebaseNotification(List<CompensationRequestFinalDayRestSendMailThread> compensationRequestForADayOfRestSendMail)
        {
            var firebaseNotification = new Models.WorkFlow.FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;
            // dataThread is used only by the catch below; the repositories use the connection
            // values copied into firebaseNotification.
            var dataThread = GetSendEmailDataThread();
            //Mail Thread
            System.Threading.Thread mailThread = new System.Threading.Thread(delegate (object t)
            {
                try
                {
                int notificationTemplateCode = 0;
                foreach (var item in compensationRequestForADayOfRestSendMail)
                {
                    firebaseNotification.NextUserId = item.NextUserId;
                    firebaseNotification.AddBy = item.CompensationRequestForADayOfRest.RecordAddBy;
                    firebaseNotification.EmployeeCode = item.CompensationRequestForADayOfRest.EmployeeCode;
                    firebaseNotification.RequestDate = item.CompensationRequestForADayOfRest.RequestDate;
                    firebaseNotification.TrackCode = item.CompensationRequestForADayOfRest.FinalApprovalTrackCode ?? 0;
                    // NotificationTemplateCode is first set to the previous item's code, then
                    // overwritten by whichever branch matches. If none matches, for example a next
                    // signer exists and the action is Inverse, the previous code carries over,
                    // which is 0 for the first item.
                    firebaseNotification.NotificationTemplateCode = notificationTemplateCode;
                    if (item.NextUserId == 0 && item.RequestSignatureModel.Approved != (byte)SignatureActions.Refuse)
                    {
                        notificationTemplateCode = notificationTemplateCode = firebaseNotification.NotificationTemplateCode = 81;//Final Approval
                    }
                    else if (item.RequestSignatureModel.Approved == (byte)SignatureActions.Approve)
                    {
                        notificationTemplateCode = notificationTemplateCode = firebaseNotification.NotificationTemplateCode = 82;//Approved
                    }
                    else if (item.RequestSignatureModel.Approved == (byte)SignatureActions.Refuse)
                    {
                        notificationTemplateCode = notificationTemplateCode = firebaseNotification.NotificationTemplateCode = 83;//Refused
                    }
                    firebaseNotification.FirebaseRequestDataModel = new Models.WorkFlow.FirebaseRequestDataModel
                    {
                        RequestId = item.CompensationRequestForADayOfRest.CompensationRequestForADayOfRestId ?? 0,
                        SignatureId = item.NextSignId,
                        StepNumber = item.StepNumber,
                        RequestStatus = (item.NextUserId > 0 ? (byte)0 : item.RequestSignatureModel.Approved),
                        RequestType = RequestTypeInt
                    };
                    firebaseNotification.SignatureLink = item.SignatureLink;
                    // The template is rendered after the code is chosen, because the template
                    // lookup reads NotificationTemplateCode.
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(item.SignatureLink, item.CompensationRequestForADayOfRest, firebaseNotification);
                    SendFirebaseNotificationSig(firebaseNotification);
                }
                }
                catch (Exception ex)
                {
                    BLL.Base.LogInterface.WriteLogThread(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error,
                            "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            }); 
            //CallThread
            mailThread.IsBackground = true;
            mailThread.Start();
        }
        /// <summary>
        /// Loads the mobile template for the chosen notification code and request type, then
        /// renders both the English and Arabic bodies. The receiver is the next signer when there
        /// is one, otherwise the requested employee. The signatory is the administrator found for
        /// the current user. It reads connections from firebaseNotification, so it works inside the
        /// thread.
        /// </summary>
        private Models.Common.MobileNotificationTemplateModel GetNotificationFieldForRequest(string signatureLink, CompensationRequestForADayOfRestModel compensationRequestForADayOfRest, Models.WorkFlow.FirebaseNotificationCommenModel firebaseNotification)
        {

            EmployeeRepository empRepository =
                       new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel administrator = empRepository.GetEmployeeByUserType(0, (int)EmpUserTypes.Administrator, firebaseNotification.CurrentUserCode);
            EmployeeModel empModel = empRepository.GetEmpInfoForEmailTemplate(compensationRequestForADayOfRest.EmployeeCode);

            EmployeeModel employeeMiniInfo = empRepository.GetEmpMiniInfo(compensationRequestForADayOfRest.EmployeeCode);
            EmployeeModel nextEmployee;
            MobileNotificationTemplateRepository notificationTemplateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var templateModel = notificationTemplateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            if (firebaseNotification.NextUserId != 0)
            {
                nextEmployee = empRepository.GetEmployeeByUserType(0, (int)EmpUserTypes.Administrator, firebaseNotification.NextUserId);
            }
            else
            {
                nextEmployee = empModel;
            }
            string compensationRequestDate = compensationRequestForADayOfRest.RequestDate.ToString("yyyy-MM-dd");
            var templateFields = GetTemplateFields(firebaseNotification.SignatureLink, administrator, compensationRequestDate, nextEmployee, empModel);

            templateModel.Body = templateModel.Body.RazorParse(templateFields);
            templateModel.Arabic_Body = templateModel.Arabic_Body.RazorParse(templateFields);
            return templateModel;
        }

        #endregion

        #region FillEditorContent Request

        /// <summary>
        /// Copies the requested employee's names, department and section into the template fields,
        /// together with the date and link. A null signatory or receiver gives empty names, but
        /// employee must not be null, because its members are read directly.
        /// </summary>
        private static Models.Common.CompensationRequestDayFields GetTemplateFields(string signatureLink, EmployeeModel signatoryEmployee, string compensationRequestDate, EmployeeModel receiverUser ,EmployeeModel employee)
        {
            Models.Common.CompensationRequestDayFields compensationRequestFields = new Models.Common.CompensationRequestDayFields();
            compensationRequestFields.EmployeeName = employee.English_Name;
            compensationRequestFields.EmployeeNameAr = employee.Arabic_Name;
            compensationRequestFields.DepartmentName = employee.DepartmentName;
            compensationRequestFields.DepartmentNameAr = employee.DepartmentNameAr;
            compensationRequestFields.SectionName = employee.SectionName;
            compensationRequestFields.SectionNameAr = employee.SectionNameAr;

            compensationRequestFields.RequestDate = compensationRequestDate;
            compensationRequestFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            compensationRequestFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            compensationRequestFields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            compensationRequestFields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            compensationRequestFields.SignatureLink = signatureLink;

            return compensationRequestFields;
        }
        #endregion
    }
}
