/*
 * Serves the employee self-service pages of the web app. Each tab action renders a partial view
 * seeded with ViewBag values, and the matching _Read or JSON actions feed its grids and panels
 * from the BLL repositories, shaped for Kendo grids through ToDataSourceResult. The employee being
 * shown comes from TempData through CurrentEmployeeCode, and most actions that accept an employee
 * code pass it through IsAccessibleEmployee before querying. Vacation balances are built in
 * GetVacationDetails from one of two config-selected sources and rounded according to a config
 * flag. Payslip mailing checks the period, records a notification, then sends mails on a single
 * background thread guarded by a static flag and writes one log row per mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Personal;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.Personal.Resources;
using Models.WorkFlow;
using BLL.Base;
using Models.Common.Resources;
using Models.Base.Resources;
using BLL.WorkFlow;
using Models.Security;
using System.Threading;
using System.Drawing;
using ERPWeb.EnumHelper;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// MVC controller for the signed-in user's own and managed employees; every action reaches the
    /// database through the inherited ConnectionString and CurrentLanguage and learns who is asking
    /// from CurrentUser.
    /// </summary>
    public class MyEmployeeController : BaseController
    {
        #region Class Members

        /// <summary>
        /// Shared by every request in the application domain because it is static. It is true while
        /// a payslip mailing thread runs: it is set just before that thread starts and reset in the
        /// thread's finally block, so SendSalaryNotification starts no second thread meanwhile.
        /// </summary>
        private static bool isInitialized;

        #endregion

        #region Properies
        /// <summary>
        /// Code of the employee whose pages are shown. Peek reads TempData without marking the
        /// entry for removal, so a stored value survives later requests; with no entry the getter
        /// falls back to the user's own employee code, or 0 when the user has none.
        /// </summary>
        private int CurrentEmployeeCode
        {
            get
            {
                var key = TempData.Peek("CurrentEmployeeCode");
                if (key == null)
                    key = CurrentUser.EmployeeCode ?? 0;
                // The cast unboxes, so a value stored under this key must be a boxed int or the
                // getter throws InvalidCastException.
                return (int)key;
            }

            set
            {
                // Writes the same TempData key that the getter peeks.
                TempData["CurrentEmployeeCode"] = value;
            }
        }

        /// <summary>
        /// Grants access when the code is the employee currently shown, the user's own employee, or
        /// one listed in CurrentUser.UserEmployees; because of the first test, whatever code sits
        /// in TempData always passes.
        /// </summary>
        private bool IsAccessibleEmployee(int employeeCode)
        {
            return employeeCode == CurrentEmployeeCode || employeeCode == CurrentUser.EmployeeCode || CurrentUser.UserEmployees.Contains(employeeCode);
        }

        #endregion

        /// <summary>
        /// Landing page of the self-service area; tabId reaches the view unchanged, including null.
        /// </summary>
        [Audit]
        public ActionResult Index(int? tabId = null)
        {
            ViewBag.EmpCode = CurrentEmployeeCode;
            ViewBag.TabId = tabId;

            return View();
        }

        #region Vacation

        [HttpGet]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyVacation })]
        public ActionResult GetVacations()
        {
            // Despite its name, this value is compared with a month number below, so it works as
            // the month that closes the vacation year.
            int closingDay = Convert.ToInt32(CommonHelper.GetConfigParameter(CommonConfigParameters.WFMonthOfEndYear).ConfigValue);
            var clientTime = DateTime.UtcNow;
            // The Hijri text is produced from UTC now, while the Gregorian values below use the
            // server's local DateTime.Now.
            string dateAsStr = DateUtilities.ConvertDateToHijri(clientTime, 0);
            var currMonth = DateTime.Now.Month;

            // Gregorian case only: once the current month reaches the closing month the current
            // year is shown, otherwise the previous one. With closing month 12 and current month
            // 5, 12 <= 5 is false, so last year is shown. In Hijri mode both branches give the
            // same Hijri year.
            if (closingDay <= currMonth)
            {
                ViewBag.Year = CommonHelper.IsHijri ? dateAsStr.Substring(0, 4) : DateTime.Now.Year.ToString();
            }
            else
            {
                ViewBag.Year = CommonHelper.IsHijri ? dateAsStr.Substring(0, 4) : (DateTime.Now.Year - 1).ToString();
            }

            // For Hijri text the month is the part between the slash at index 4 and the last
            // slash; for text shaped yyyy/M/dd, LastIndexOf gives 6 and Substring(5, 1) returns
            // the one-digit month. The Gregorian month is the number without padding.
            ViewBag.Month = CommonHelper.IsHijri ? dateAsStr.Substring(5, dateAsStr.LastIndexOf("/", StringComparison.Ordinal) - 5) : DateTime.Now.Month.ToString();

            return PartialView("_MyEmpVacations");
        }

        /// <summary>
        /// Grid source for one employee's leave transactions, filtered by year and vacation code.
        /// An explicit code must pass IsAccessibleEmployee; a null code skips the check and reaches
        /// the repository as 0.
        /// </summary>
        public ActionResult EmployeeVacationWithHijryDate_Read([DataSourceRequest]DataSourceRequest request, int? year,
            int? vacationCode, int? empCode)
        {
            if (empCode.HasValue && !IsAccessibleEmployee(empCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);
            EmployeeRepository rep = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<LeaveTransactionModel> listLeaveTransaction = rep.GetEmployeeVacationLeaveTransaction(empCode.GetValueOrDefault(), year, vacationCode);
            return Json(listLeaveTransaction.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Always queries CurrentEmployeeCode with no year or vacation-code filter and the
        /// repository's last flag set to true.
        /// </summary>
        public ActionResult EmployeeVacation_Read([DataSourceRequest]DataSourceRequest request, int? year)
        {
            EmployeeRepository rep = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<LeaveTransactionModel> listLeaveTransaction = rep.GetEmployeeVacationLeaveTransaction(CurrentEmployeeCode, null, null, true);
            return Json(listLeaveTransaction.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult GetEmployeeVacationBalanceByCode(int? vacEmployeeCode)
        {
            if (vacEmployeeCode == null)
            {
                vacEmployeeCode = CurrentEmployeeCode;
            }
            // The check also runs on the default, which always passes because it equals
            // CurrentEmployeeCode.
            if (!IsAccessibleEmployee(vacEmployeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess);
            // vacEmployeeCode is non-null at this point, so the ?? 0 fallback is never taken.
            VacationsBalancesModel balanceModel = GetVacationDetails(vacEmployeeCode ?? 0);
            return Json(balanceModel);
        }

        /// <summary>
        /// Builds the vacation summary for four types in the order annual, day off, holidays and
        /// other, filling the P, Due, C, Dis and T field groups. A code of 0 or less returns an
        /// empty model. The WFVacationBalanceSource parameter chooses between the
        /// VacationTransaction path, which reads vacation-due data, and a path that aggregates
        /// balance rows. Every figure is either floored or rounded to three decimals, depending on
        /// RemoveDecimalPointVacation.
        /// </summary>
        private VacationsBalancesModel GetVacationDetails(int employeeCode)
        {
            VacationDueRepository vacationDueRepository = new VacationDueRepository(ConnectionString, CurrentLanguage);
            VacationsBalancesModel model = new VacationsBalancesModel();
            if (employeeCode > 0)
            {
                // Client-local now from GetClientDateTime is the end of the period for every
                // balance query below.
                DateTime endDateOfPeriod = GetClientDateTime(DateTime.UtcNow);
                var dateAsStr = DateUtilities.ConvertDateToHijri(endDateOfPeriod, 0);
                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                EmployeeModel employee = employeeRepository.GetById(employeeCode);
                int closingDay = Convert.ToInt32(CommonHelper.GetConfigParameter(CommonConfigParameters.WFMonthOfEndYear).ConfigValue);
                // A missing contract expiry becomes DateTime.MinValue, whose year 1 never matches
                // the current year, so the configured month is used.
                DateTime empContractDate = employee.ContractExpireDate.GetValueOrDefault();
                // The contract month wins only when the contract expires in the current year. For
                // example, a contract ending in month 4 of this year gives closingMonth 4;
                // otherwise the configured month applies.
                int closingMonth = endDateOfPeriod.Date.Year == empContractDate.Date.Year ? empContractDate.Date.Month : closingDay;
                var vacBalanceSource = Convert.ToInt32(CommonHelper.GetConfigParameter(CommonConfigParameters.WFVacationBalanceSource).ConfigValue);
                // When true every figure is floored (2.7 becomes 2, -1.2 becomes -2); when false
                // it is rounded to three decimals with Math.Round's default to-even midpoint rule.
                var remDecimalPoint = Convert.ToBoolean(CommonHelper.GetConfigParameter(CommonConfigParameters.RemoveDecimalPointVacation).ConfigValue);
                // Controls whether consumption is moved out of the carried balances and into the
                // due balances in the new-format path below.
                var reCalcOpenAndAnnualBalanc = Convert.ToBoolean(CommonHelper.GetConfigParameter(CommonConfigParameters.WFReCalcOpenAndAnnualBalanc).ConfigValue);

                if (vacBalanceSource == (int)VacationBalanceSourceEnum.VacationTransaction)
                {
                    #region Vacation Transation

                    // Chooses between four single-value profile queries and one full vacation-due
                    // record.
                    bool vacationDueViewNewFormat = Convert.ToBoolean(CommonHelper.GetConfigParameter(CommonConfigParameters.VacationDueViewNewFormat).ConfigValue);
                    if (!vacationDueViewNewFormat)
                    {
                        // Going by the fields filled, type numbers 1 to 4 stand for annual, day
                        // off, holidays and other; only the P fields are assigned in this format.
                        model.PAnnual = vacationDueRepository.GetEmployeeVacationDueProfile(employeeCode,
                            endDateOfPeriod, dateAsStr, 1, closingMonth);

                        model.PDayOff = vacationDueRepository.GetEmployeeVacationDueProfile(employeeCode,
                            endDateOfPeriod, dateAsStr, 2, closingMonth);

                        model.PHolidays = vacationDueRepository.GetEmployeeVacationDueProfile(employeeCode,
                            endDateOfPeriod, dateAsStr, 3, closingMonth);

                        model.POther = vacationDueRepository.GetEmployeeVacationDueProfile(employeeCode,
                            endDateOfPeriod, dateAsStr, 4, closingMonth);

                        // Null results from the repository count as 0 before rounding.
                        model.PAnnual = remDecimalPoint ? Math.Floor(model.PAnnual ?? 0) : Math.Round(model.PAnnual ?? 0, 3);
                        model.PDayOff = remDecimalPoint ? Math.Floor(model.PDayOff ?? 0) : Math.Round(model.PDayOff ?? 0, 3);
                        model.PHolidays = remDecimalPoint ? Math.Floor(model.PHolidays ?? 0) : Math.Round(model.PHolidays ?? 0, 3);
                        model.POther = remDecimalPoint ? Math.Floor(model.POther ?? 0) : Math.Round(model.POther ?? 0, 3);
                    }
                    else
                    {
                        // Both values are replaced through out parameters by GetYearMonthFromDate,
                        // which receives the branch's IsHijri flag, the date and its Hijri text.
                        int year = endDateOfPeriod.Year;
                        int month = endDateOfPeriod.Month;
                        CommonFunctions.GetYearMonthFromDate(ERPWeb.Helper.AppBranchProperties.IsHijri, endDateOfPeriod, dateAsStr, out year, out month);
                        // One record carries the year's carried balances (Open_Balanc, PYB2 to
                        // PYB4), the totals, consumption, discounts and the per-month balance
                        // fields read below.
                        VacationDueModel balances = vacationDueRepository.GetVacationDue(employeeCode, year);

                        double open = balances.Open_Balanc ?? 0;
                        double annual = balances.Total_Annual ?? 0;
                        double prY2 = balances.PYB2 ?? 0;
                        double dayoff = balances.Total_Dayoff ?? 0;
                        double prY3 = balances.PYB3 ?? 0;
                        double holiday = balances.Total_Holiday ?? 0;

                        // Discounts count as consumption in the recalculation below.
                        double cosumedAnnualFull = (balances.Total_ConsumeAnnual ?? 0) + (balances.Total_DiscountAnnual ?? 0);
                        double cosumedDayoffFull = (balances.Total_ConsumeDayoff ?? 0) + (balances.Total_DiscountDayoff ?? 0);
                        double cosumedHolidaysFull = (balances.Total_ConsumeHoliday ?? 0) + (balances.Total_DiscountHoliday ?? 0);

                        // Consumption is charged to the carried balance first and any excess to
                        // the year's due. Example: open 5, consumed 8 and annual 30 give open -3,
                        // so annual becomes 27 and open 0. A carried balance of zero or less takes
                        // the else branch: open -2, consumed 4 and annual 30 leave open at -2 and
                        // set annual to 24. Day off (PYB2) and holidays (PYB3) follow the same
                        // rule; the fourth type is not recalculated.
                        if (reCalcOpenAndAnnualBalanc)
                        {
                            if (open > 0)
                            {
                                open -= cosumedAnnualFull;
                                if (open < 0)
                                {
                                    annual = open + annual;
                                    open = 0;
                                }
                            }
                            else
                            {
                                // The carried balance is left as it is here, so a negative value
                                // is still reported in PAnnual.
                                annual = annual - (Math.Abs(open) + cosumedAnnualFull);
                            }

                            if (prY2 > 0)
                            {
                                prY2 = prY2 - cosumedDayoffFull;
                                if (prY2 < 0)
                                {
                                    dayoff = prY2 + dayoff;
                                    prY2 = 0;
                                }
                            }
                            else
                            {
                                dayoff = dayoff - (Math.Abs(prY2) + cosumedDayoffFull);
                            }

                            if (prY3 > 0)
                            {
                                prY3 = prY3 - cosumedHolidaysFull;
                                if (prY3 < 0)
                                {
                                    holiday = prY3 + holiday;
                                    prY3 = 0;
                                }
                            }
                            else
                            {
                                holiday = holiday - (Math.Abs(prY3) + cosumedHolidaysFull);
                            }
                        }
                        // The P fields take the recalculated carried balances, or the raw ones
                        // when recalculation is off.
                        model.PAnnual = remDecimalPoint ? Math.Floor(open) : Math.Round(open, 3);
                        model.PDayOff = remDecimalPoint ? Math.Floor(prY2) : Math.Round(prY2, 3);
                        model.PHolidays = remDecimalPoint ? Math.Floor(prY3) : Math.Round(prY3, 3);
                        model.POther = remDecimalPoint ? Math.Floor(balances.PYB4 ?? 0) : Math.Round(balances.PYB4 ?? 0, 3);

                        // The Due fields hold the yearly totals after any reduction; the fourth
                        // type always uses Total_Fourth as read.
                        model.DueAnnual = remDecimalPoint ? Math.Floor(annual) : Math.Round(annual, 3);
                        model.DueDayOff = remDecimalPoint ? Math.Floor(dayoff) : Math.Round(dayoff, 3);
                        model.DueHolidays = remDecimalPoint ? Math.Floor(holiday) : Math.Round(holiday, 3);
                        model.DueOther = remDecimalPoint ? Math.Floor(balances.Total_Fourth ?? 0) : Math.Round(balances.Total_Fourth ?? 0, 3);

                        // Consumed and discounted figures are reported as stored, not as adjusted
                        // by the recalculation.
                        model.CAnnual = remDecimalPoint ? Math.Floor(balances.Total_ConsumeAnnual ?? 0) : Math.Round(balances.Total_ConsumeAnnual ?? 0, 3);
                        model.CDayOff = remDecimalPoint ? Math.Floor(balances.Total_ConsumeDayoff ?? 0) : Math.Round(balances.Total_ConsumeDayoff ?? 0, 3);
                        model.CHolidays = remDecimalPoint ? Math.Floor(balances.Total_ConsumeHoliday ?? 0) : Math.Round(balances.Total_ConsumeHoliday ?? 0, 3);
                        model.COther = remDecimalPoint ? Math.Floor(balances.Total_ConsumeFourth ?? 0) : Math.Round(balances.Total_ConsumeFourth ?? 0, 3);

                        model.DisAnnual = remDecimalPoint ? Math.Floor(balances.Total_DiscountAnnual ?? 0) : Math.Round(balances.Total_DiscountAnnual ?? 0, 3);
                        model.DisDayOff = remDecimalPoint ? Math.Floor(balances.Total_DiscountDayoff ?? 0) : Math.Round(balances.Total_DiscountDayoff ?? 0, 3);
                        model.DisHolidays = remDecimalPoint ? Math.Floor(balances.Total_DiscountHoliday ?? 0) : Math.Round(balances.Total_DiscountHoliday ?? 0, 3);
                        model.DisOther = remDecimalPoint ? Math.Floor(balances.Total_DiscountFourth ?? 0) : Math.Round(balances.Total_DiscountFourth ?? 0, 3);

                        // End-of-year totals are read from the fields ending in 12.
                        model.TAnnualEndYear = remDecimalPoint ? Math.Floor(balances.AnnualBalance12 ?? 0) : Math.Round(balances.AnnualBalance12 ?? 0, 3);
                        model.TDayOffEndYear = remDecimalPoint ? Math.Floor(balances.DayoffBalance12 ?? 0) : Math.Round(balances.DayoffBalance12 ?? 0, 3);
                        model.THolidaysEndYear = remDecimalPoint ? Math.Floor(balances.HolidayBalance12 ?? 0) : Math.Round(balances.HolidayBalance12 ?? 0, 3);
                        model.TOtherEndYear = remDecimalPoint ? Math.Floor(balances.FourthBalance12 ?? 0) : Math.Round(balances.FourthBalance12 ?? 0, 3);

                        // Closing-month totals use the month obtained from GetYearMonthFromDate,
                        // while the end-contract totals below use closingMonth; only the chosen
                        // branch of each conditional calls the repository.
                        model.TAnnualClosingMonth = remDecimalPoint ? Math.Floor(vacationDueRepository.GetAnnualBalanceByMonth(month, balances)) : Math.Round(vacationDueRepository.GetAnnualBalanceByMonth(month, balances), 3);
                        model.TDayOffClosingMonth = remDecimalPoint ? Math.Floor(vacationDueRepository.GetDayoffBalanceByMonth(month, balances)) : Math.Round(vacationDueRepository.GetDayoffBalanceByMonth(month, balances), 3);
                        model.THolidaysClosingMonth = remDecimalPoint ? Math.Floor(vacationDueRepository.GetHolidayBalanceByMonth(month, balances)) : Math.Round(vacationDueRepository.GetHolidayBalanceByMonth(month, balances), 3);
                        model.TOtherClosingMonth = remDecimalPoint ? Math.Floor(vacationDueRepository.GetFourthBalanceByMonth(month, balances)) : Math.Round(vacationDueRepository.GetFourthBalanceByMonth(month, balances), 3);

                        model.TAnnualEndContract = remDecimalPoint ? Math.Floor(vacationDueRepository.GetAnnualBalanceByMonth(closingMonth, balances)) : Math.Round(vacationDueRepository.GetAnnualBalanceByMonth(closingMonth, balances), 3);
                        model.TDayOffEndContract = remDecimalPoint ? Math.Floor(vacationDueRepository.GetDayoffBalanceByMonth(closingMonth, balances)) : Math.Round(vacationDueRepository.GetDayoffBalanceByMonth(closingMonth, balances), 3);
                        model.THolidaysEndContract = remDecimalPoint ? Math.Floor(vacationDueRepository.GetHolidayBalanceByMonth(closingMonth, balances)) : Math.Round(vacationDueRepository.GetHolidayBalanceByMonth(closingMonth, balances), 3);
                        model.TOtherEndContract = remDecimalPoint ? Math.Floor(vacationDueRepository.GetFourthBalanceByMonth(closingMonth, balances)) : Math.Round(vacationDueRepository.GetFourthBalanceByMonth(closingMonth, balances), 3);
                    }
                    #endregion
                }
                else
                {
                    #region _MyEmpBalanceGrid

                    // This is the month after the closing month, wrapping 13 to 1. With closing
                    // month 12 it gives 1, so the test below is true in every month.
                    int nextMonth = (closingDay + 1);
                    if (nextMonth == 13)
                        nextMonth = 1;

                    // When the test is true, closingMonth becomes the contract month if the
                    // contract ends next year, and the configured month otherwise; when it is
                    // false, closingMonth keeps the value set above. Example: closing month 6
                    // gives 7, so from month 7 on, a contract ending in month 3 of next year sets
                    // closingMonth to 3.
                    if (DateTime.Now.Month >= nextMonth)
                        closingMonth = (endDateOfPeriod.Date.Year + 1) == empContractDate.Date.Year ? empContractDate.Date.Month : closingDay;

                    // The balance rows are fetched once and passed to each of the calls that
                    // follow.
                    List<VacationsBalancesModel> empCodeVacationBalances = vacationDueRepository.GetEmployeeVacationBalances(employeeCode);

                    // Each result below is applied only when it is non-null, so missing data
                    // leaves those fields unassigned.
                    VacationsBalancesModel openbalance = vacationDueRepository.GetEmployeeVacationBalanceOpenBalance(empCodeVacationBalances, endDateOfPeriod, dateAsStr, closingDay);
                    if (openbalance != null)
                    {
                        model.PAnnual = remDecimalPoint ? Math.Floor(openbalance.PAnnual ?? 0) : Math.Round(openbalance.PAnnual ?? 0, 3);
                        model.PDayOff = remDecimalPoint ? Math.Floor(openbalance.PDayOff ?? 0) : Math.Round(openbalance.PDayOff ?? 0, 3);
                        model.PHolidays = remDecimalPoint ? Math.Floor(openbalance.PHolidays ?? 0) : Math.Round(openbalance.PHolidays ?? 0, 3);
                        model.POther = remDecimalPoint ? Math.Floor(openbalance.POther ?? 0) : Math.Round(openbalance.POther ?? 0, 3);
                    }

                    List<VacationsBalancesModel> balancesFromStart = vacationDueRepository.GetEmployeeVacationBalanceFromStart(empCodeVacationBalances, endDateOfPeriod, dateAsStr, closingDay);
                    if (balancesFromStart != null)
                    {
                        // Due, consumed and discounted figures are summed over every row returned
                        // from the start; Sum skips null entries.
                        model.DueAnnual = balancesFromStart.Select(x => x.DueAnnual).Sum() ?? 0;
                        model.DueDayOff = balancesFromStart.Select(x => x.DueDayOff).Sum() ?? 0;
                        model.DueHolidays = balancesFromStart.Select(x => x.DueHolidays).Sum() ?? 0;
                        model.DueOther = balancesFromStart.Select(x => x.DueOther).Sum() ?? 0;

                        model.CAnnual = balancesFromStart.Select(x => x.CAnnual).Sum() ?? 0;
                        model.CDayOff = balancesFromStart.Select(x => x.CDayOff).Sum() ?? 0;
                        model.CHolidays = balancesFromStart.Select(x => x.CHolidays).Sum() ?? 0;
                        model.COther = balancesFromStart.Select(x => x.COther).Sum() ?? 0;

                        model.DisAnnual = balancesFromStart.Select(x => x.DisAnnual).Sum() ?? 0;
                        model.DisDayOff = balancesFromStart.Select(x => x.DisDayOff).Sum() ?? 0;
                        model.DisHolidays = balancesFromStart.Select(x => x.DisHolidays).Sum() ?? 0;
                        model.DisOther = balancesFromStart.Select(x => x.DisOther).Sum() ?? 0;

                        // Rounding is applied once to each total after summing, not to each row.
                        model.DueAnnual = remDecimalPoint ? Math.Floor(model.DueAnnual ?? 0) : Math.Round(model.DueAnnual ?? 0, 3);
                        model.DueDayOff = remDecimalPoint ? Math.Floor(model.DueDayOff ?? 0) : Math.Round(model.DueDayOff ?? 0, 3);
                        model.DueHolidays = remDecimalPoint ? Math.Floor(model.DueHolidays ?? 0) : Math.Round(model.DueHolidays ?? 0, 3);
                        model.DueOther = remDecimalPoint ? Math.Floor(model.DueOther ?? 0) : Math.Round(model.DueOther ?? 0, 3);

                        model.CAnnual = remDecimalPoint ? Math.Floor(model.CAnnual ?? 0) : Math.Round(model.CAnnual ?? 0, 3);
                        model.CDayOff = remDecimalPoint ? Math.Floor(model.CDayOff ?? 0) : Math.Round(model.CDayOff ?? 0, 3);
                        model.CHolidays = remDecimalPoint ? Math.Floor(model.CHolidays ?? 0) : Math.Round(model.CHolidays ?? 0, 3);
                        model.COther = remDecimalPoint ? Math.Floor(model.COther ?? 0) : Math.Round(model.COther ?? 0, 3);

                        model.DisAnnual = remDecimalPoint ? Math.Floor(model.DisAnnual ?? 0) : Math.Round(model.DisAnnual ?? 0, 3);
                        model.DisDayOff = remDecimalPoint ? Math.Floor(model.DisDayOff ?? 0) : Math.Round(model.DisDayOff ?? 0, 3);
                        model.DisHolidays = remDecimalPoint ? Math.Floor(model.DisHolidays ?? 0) : Math.Round(model.DisHolidays ?? 0, 3);
                        model.DisOther = remDecimalPoint ? Math.Floor(model.DisOther ?? 0) : Math.Round(model.DisOther ?? 0, 3);
                    }

                    // The argument 1, 2 or 3 picks which projected total comes back, filling the
                    // closing-month, end-year and end-contract fields respectively; all three use
                    // the same closingMonth.
                    VacationsBalancesModel closingMonthEmp = vacationDueRepository.GetEmployeeVacationBalanceProfile(empCodeVacationBalances, endDateOfPeriod, dateAsStr, closingMonth, 1, closingDay);
                    if (closingMonthEmp != null)
                    {
                        model.TAnnualClosingMonth = remDecimalPoint ? Math.Floor(closingMonthEmp.TAnnual ?? 0) : Math.Round(closingMonthEmp.TAnnual ?? 0, 3);
                        model.TDayOffClosingMonth = remDecimalPoint ? Math.Floor(closingMonthEmp.TDayOff ?? 0) : Math.Round(closingMonthEmp.TDayOff ?? 0, 3);
                        model.THolidaysClosingMonth = remDecimalPoint ? Math.Floor(closingMonthEmp.THolidays ?? 0) : Math.Round(closingMonthEmp.THolidays ?? 0, 3);
                        model.TOtherClosingMonth = remDecimalPoint ? Math.Floor(closingMonthEmp.TOther ?? 0) : Math.Round(closingMonthEmp.TOther ?? 0, 3);
                    }

                    VacationsBalancesModel endYearEmp = vacationDueRepository.GetEmployeeVacationBalanceProfile(empCodeVacationBalances, endDateOfPeriod, dateAsStr, closingMonth, 2, closingDay);
                    if (endYearEmp != null)
                    {
                        model.TAnnualEndYear = remDecimalPoint ? Math.Floor(endYearEmp.TAnnual ?? 0) : Math.Round(endYearEmp.TAnnual ?? 0, 3);
                        model.TDayOffEndYear = remDecimalPoint ? Math.Floor(endYearEmp.TDayOff ?? 0) : Math.Round(endYearEmp.TDayOff ?? 0, 3);
                        model.THolidaysEndYear = remDecimalPoint ? Math.Floor(endYearEmp.THolidays ?? 0) : Math.Round(endYearEmp.THolidays ?? 0, 3);
                        model.TOtherEndYear = remDecimalPoint ? Math.Floor(endYearEmp.TOther ?? 0) : Math.Round(endYearEmp.TOther ?? 0, 3);
                    }

                    VacationsBalancesModel endContractEmp = vacationDueRepository.GetEmployeeVacationBalanceProfile(empCodeVacationBalances, endDateOfPeriod, dateAsStr, closingMonth, 3, closingDay);
                    if (endContractEmp != null)
                    {
                        model.TAnnualEndContract = remDecimalPoint ? Math.Floor(endContractEmp.TAnnual ?? 0) : Math.Round(endContractEmp.TAnnual ?? 0, 3);
                        model.TDayOffEndContract = remDecimalPoint ? Math.Floor(endContractEmp.TDayOff ?? 0) : Math.Round(endContractEmp.TDayOff ?? 0, 3);
                        model.THolidaysEndContract = remDecimalPoint ? Math.Floor(endContractEmp.THolidays ?? 0) : Math.Round(endContractEmp.THolidays ?? 0, 3);
                        model.TOtherEndContract = remDecimalPoint ? Math.Floor(endContractEmp.TOther ?? 0) : Math.Round(endContractEmp.TOther ?? 0, 3);
                    }
                    #endregion
                }
            }
            return model;
        }
        #endregion

        #region Attendance

        /// <summary>
        /// Renders the attendance tab with the current payroll period bounds, the Hijri or
        /// Gregorian year and month, the client time, and the shown employee's medical insurance
        /// data as the view model.
        /// </summary>
        public ActionResult GetMyAttendance()
        {
            // get start date of payroll processing
            ConfigParameterModel startDayPayRoll = CommonHelper.GetConfigParameter(CommonConfigParameters.WFStartPeriodTransaction);

            DateTime endDateOfPeriod;
            // Period start and end come from the configured start day; DtBeginDate holds the
            // month-boundary rule.
            DateTime dtBegin = DtBeginDate(out endDateOfPeriod, Convert.ToInt32(startDayPayRoll.ConfigValue));
            ViewBag.BeginDate = dtBegin.Date;
            ViewBag.EndDate = endDateOfPeriod.Date;

            var dateAsStr = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            ViewBag.Year = CommonHelper.IsHijri ? dateAsStr.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.Month = CommonHelper.IsHijri ? dateAsStr.Substring(5, dateAsStr.LastIndexOf("/", StringComparison.Ordinal) - 5) : DateTime.Now.Month.ToString();
            DateTime eventDate = GetClientDateTime(DateTime.UtcNow);
            ViewBag.EventDate = eventDate;
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            MyProfileModel model = employeeRepository.GetMedicalInsurance(CurrentEmployeeCode);
            return PartialView("_MyEmpAttendance", model);
        }

        [HttpPost]
        public ActionResult GetEmployeeAttendanceInfo(int? year, int? month, int? empCode)
        {
            if (empCode.HasValue && !IsAccessibleEmployee(empCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<TimeAttendanceModel> timeAttendanceList = employeeRepository.GetEmployeeAttendance(empCode.GetValueOrDefault(), year ?? DateTime.Now.Year, month ?? DateTime.Now.Month);
            // With no rows an empty profile is returned, and the lookups below are not loaded.
            if (timeAttendanceList.Count == 0)
                return Json(new EmployeeAttandanceProfile());

            BLL.WorkFlow.LookupRepository rep = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> vacationTypes = rep.GetAllVacationTypes();
            List<TimePermissionsTypeModel> timePermissionsTypes = rep.GetTimePermissionsType();

            // The vacation and time-permission type lists go to the repository together with the
            // rows to build the profile.
            EmployeeAttandanceProfile empAttandanceProfile = employeeRepository.EmployeeAttendanceInfo(timeAttendanceList, vacationTypes, timePermissionsTypes);

            return Json(empAttandanceProfile);
        }

        /// <summary>
        /// Grid source for attendance rows: one employee's month, or, when isSerchEmployee is above
        /// 0, rows for the chosen dates and sections in the latest closed period.
        /// </summary>
        public ActionResult EmployeeAttendance_Read([DataSourceRequest]DataSourceRequest request, int? year, int? month,
            int? empCode, byte isSerchEmployee, List<string> dateList, List<string> sections)
        {
            List<TimeAttendanceModel> employeeAttendanceList = new List<TimeAttendanceModel>();
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (isSerchEmployee > 0)
            {
                CommonRepository commonRepository = new CommonRepository(ConnectionString, CurrentLanguage);
                var closingModel = commonRepository.GetMaxClosingYearMonth();
                int startDay = Convert.ToInt32(CommonHelper.GetConfigParameter(CommonConfigParameters.WFStartPeriodTransaction).ConfigValue);

                // The period runs from the configured start day of the closing month to the day
                // before that day in the next month. Period 3 with start day 20 gives the 20th of
                // month 3 to the 19th of month 4, so the end date's year and month are queried. A
                // start day past the month's length makes the DateTime constructor throw
                // ArgumentOutOfRangeException.
                DateTime startDate = new DateTime(closingModel.PYear, closingModel.Period, startDay);
                DateTime endDate = startDate.AddMonths(1).AddDays(-1);
                employeeAttendanceList = employeeRepository.GetEmployeeAttendanceBySectionAndDate(endDate.Year, endDate.Month, dateList, sections);
            }
            else
            {
                if (empCode.HasValue && !IsAccessibleEmployee(empCode.Value))
                    return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);
                employeeAttendanceList = employeeRepository.GetEmployeeAttendance(empCode.GetValueOrDefault(), year ?? DateTime.Now.Year, month ?? DateTime.Now.Month);
            }
            // Status is computed for rows from either branch before names are attached.
            employeeAttendanceList = employeeRepository.EmployeeAttendanceStatus(employeeAttendanceList);
            // Add Name
            var attendanceEmployeeNameList = employeeRepository.GetEmployeeNameByIdz(employeeAttendanceList.Select(p => p.EmployeeCode ?? 0).ToList());
            // Each row gets "code - name" using the Arabic or the other name by language, or null
            // when no name matches its code.
            employeeAttendanceList.ForEach(p => p.EmployeeName =
                attendanceEmployeeNameList.Where(x => x.EmployeeCode == p.EmployeeCode)
                    .Select(x => CurrentLanguage == Languages.Arabic
                        ? x.EmployeeCode + " - " + x.Arabic_Name
                        : x.EmployeeCode + " - " + x.Name).FirstOrDefault());
            return Json(employeeAttendanceList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region SalaryMultiSelectDate

        /// <summary>
        /// Lists every day of the latest closed period as numbered items, from the configured start
        /// day to the day before it a month later. For example, start day 20 in a 30-day month
        /// gives 30 items with Ids 1 to 30. In the format string the slash is the current culture's
        /// date separator.
        /// </summary>
        public JsonResult GetMultiSelectDate()
        {
            CommonRepository commonRepository = new CommonRepository(ConnectionString, CurrentLanguage);
            var closingModel = commonRepository.GetMaxClosingYearMonth();
            int startDay = Convert.ToInt32(CommonHelper.GetConfigParameter(CommonConfigParameters.WFStartPeriodTransaction).ConfigValue);
            DateTime startDate = new DateTime(closingModel.PYear, closingModel.Period, startDay);
            DateTime endDate = startDate;
            endDate = endDate.AddMonths(1).AddDays(-1);
            List<DateListModel> dateList = new List<DateListModel>();
            int dateID = 1;
            while (startDate <= endDate)
            {
                DateListModel item = new DateListModel
                {
                    Id = dateID,
                    StringDate = startDate.ToString("yyyy/MM/dd")
                };
                dateList.Add(item);
                startDate = startDate.AddDays(1);
                dateID++;
            }
            return Json(dateList, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Permission
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyAttendance })]
        public ActionResult GetAttendance()
        {
            MyProfileModel myProfileModel = new MyProfileModel();
            myProfileModel.EmpCode = CurrentEmployeeCode;

            var dateAsStr = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            ViewBag.Year = CommonHelper.IsHijri ? dateAsStr.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.Month = CommonHelper.IsHijri ? dateAsStr.Substring(5, dateAsStr.LastIndexOf("/", StringComparison.Ordinal) - 5) : DateTime.Now.Month.ToString();
            return PartialView("_EmpAttendance", myProfileModel);
        }

        [HttpGet]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyLeave })]
        public ActionResult GetBalanceCheck(int? employeeCode, int? year)
        {
            if (employeeCode.HasValue && !IsAccessibleEmployee(employeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);

            EmployeeRepository rep = new EmployeeRepository(ConnectionString, CurrentLanguage);
            DateTime endDateOfPeriod = GetClientDateTime(DateTime.UtcNow);
            // A missing code defaults to the shown employee, which always passes
            // IsAccessibleEmployee.
            var vacEmployeeCode = employeeCode != null ? employeeCode : CurrentEmployeeCode;

            // Get Default Year
            var vacYear = year != null ? year : endDateOfPeriod.Date.Year;

            VacationDueModel balanceCheckModel = rep.GetEmployeeBalanceCheck(vacEmployeeCode, vacYear);
            // When no record exists an empty model is used, so the view always receives an
            // instance.
            if (balanceCheckModel == null)
                balanceCheckModel = new VacationDueModel();

            if (employeeCode != null && year != null)
            {
                return PartialView("_MyEmpBalanceCheckTabels", balanceCheckModel);
            }
            else
            {

                var dateAsStr = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
                ViewBag.Year = CommonHelper.IsHijri ? dateAsStr.Substring(0, 4) : DateTime.Now.Year.ToString();
                return PartialView("_MyEmpBalanceCheck", balanceCheckModel);
            }
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyPermission })]
        public ActionResult Permission()
        {
            var dateAsStr = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            ViewBag.Year = CommonHelper.IsHijri ? dateAsStr.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.EmployeeCode = CurrentEmployeeCode;
            return PartialView("_MyEmpPermissions");
        }

        /// <summary>
        /// Grid source for time permissions. Without a code it returns a plain empty list, not a
        /// DataSourceResult; otherwise access is checked and the nullable filters are passed on
        /// unchanged.
        /// </summary>
        public ActionResult EmployeesPermission_Read([DataSourceRequest]DataSourceRequest request, int? employeeCode, byte? timePermissionTypeCode, int? year)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (!employeeCode.HasValue)
            {
                return Json(new List<EmployeesPermissionsView>(), JsonRequestBehavior.AllowGet);
            }
            if (!IsAccessibleEmployee(employeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);
            List<EmployeesPermissionsView> EmployeesPermissions =
                empRepository.GetEmployeesPermissions(employeeCode, timePermissionTypeCode, year);
            return Json(EmployeesPermissions.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Employee Tasks

        [HttpGet]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyTasks })]
        public ActionResult EmployeeTask()
        {
            if (!CheckAuthorization((int)SecurityPermissions.ShowMyTasks))
                return View(UnAuthorized);
            // The date text is built without zero padding, so month 3, day 5 appears as -3-5 after
            // the year.
            ViewBag.Date = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day;
            return PartialView("MyEmployeesTask");
        }

        /// <summary>
        /// Grid source for one employee's task categories; null dates reach the repository as
        /// DateTime.MinValue through GetValueOrDefault.
        /// </summary>
        public ActionResult gridCategoryTask_Read([DataSourceRequest]DataSourceRequest request, DateTime? dtTaskFromDate, DateTime? dtTaskToDate, int? employeeCode)
        {
            if (employeeCode == null)
            {
                return Json(new List<TaskModel>(), JsonRequestBehavior.AllowGet);
            }

            BLL.Personal.TaskRepository taskReposatory = new BLL.Personal.TaskRepository(ConnectionString, CurrentLanguage);
            List<CategoryTaskModel> categoryTaskModel = taskReposatory.GetCategoryTask(employeeCode.GetValueOrDefault(), dtTaskFromDate.GetValueOrDefault(), dtTaskToDate.GetValueOrDefault());
            return Json(categoryTaskModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists employees with tasks for the task board. The employee set is the user's
        /// UserEmployees when neither a code nor a division is given, the single code when a code
        /// is given, and otherwise the division's employees in the user's location; the remaining
        /// arguments filter inside GetEmployeesHaveTasks.
        /// </summary>
        public async Task<ActionResult> EmployeeAssignedTask_Read([DataSourceRequest]DataSourceRequest request, int? employeeCode, string divitionCode, bool active, string departmentCode, string sectionCode, bool empNotTask, DateTime? taskDate)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<int> userEmployee = new List<int>();
            if (!employeeCode.HasValue && string.IsNullOrEmpty(divitionCode))
                userEmployee = CurrentUser.UserEmployees;
            else if (employeeCode.HasValue)
                userEmployee.Add(employeeCode.GetValueOrDefault());
            else
                userEmployee.AddRange(empRepository.GetEmployeesByDivitionCodeCode(CurrentUser.LocationCode, divitionCode));

            List<EmployeeModel> empHaveTasksList = empRepository.GetEmployeesHaveTasks(userEmployee, CurrentCountry, active, departmentCode, sectionCode, empNotTask, taskDate);

            // Images are awaited one at a time, so the request takes the sum of all image loads.
            foreach (EmployeeModel emp in empHaveTasksList)
            {
                emp.UserImage = await GetEmployeeImage(emp.EmployeeCode);
            }

            return Json(empHaveTasksList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Both the employee and the category are required, otherwise an empty list is returned;
        /// sortType is passed through to the repository.
        /// </summary>
        public ActionResult gridEmployeeTask_Read([DataSourceRequest]DataSourceRequest request, DateTime? dtTaskFromDate, DateTime? dtTaskToDate, int? employeeCode, int? categoryTaskCode, byte sortType)
        {
            if (employeeCode == null || categoryTaskCode == null)
            {
                return Json(new List<TaskModel>(), JsonRequestBehavior.AllowGet);
            }

            BLL.Personal.TaskRepository taskReposatory = new BLL.Personal.TaskRepository(ConnectionString, CurrentLanguage);
            List<TaskModel> taskModel = taskReposatory.GetEmployeeCategoryTask(employeeCode.GetValueOrDefault(), dtTaskFromDate.GetValueOrDefault(), dtTaskToDate.GetValueOrDefault(), categoryTaskCode.GetValueOrDefault(), sortType);
            return Json(taskModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Promotion
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyPromotion })]
        public ActionResult Promotion()
        {
            ViewBag.EmployeeCode = CurrentEmployeeCode;
            return PartialView("_MyEmployeesPromotions");
        }

        /// <summary>
        /// Grid source for promotions. It returns an empty list when no code is given or when the
        /// ReadTimeAttandancePayRoll parameter is false, and checks access only after that.
        /// </summary>
        public ActionResult EmployeesPromotionView_Read([DataSourceRequest]DataSourceRequest request, int? employeeCode)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (!employeeCode.HasValue || !Convert.ToBoolean(CommonHelper.GetConfigParameter(CommonConfigParameters.ReadTimeAttandancePayRoll).ConfigValue))
            {
                return Json(new List<EmployeesPromotionsView>(), JsonRequestBehavior.AllowGet);
            }
            if (!IsAccessibleEmployee(employeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);

            List<EmployeesPromotionsView> EmployeesPermissions =
                empRepository.GetEmployeesPromotionView(employeeCode);
            return Json(EmployeesPermissions.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion Promotion

        #region Qualifications

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyQualifications })]
        public ActionResult Qualification()
        {
            ViewBag.EmployeeCode = CurrentEmployeeCode;
            return PartialView("_MyEmployeesQualifications");
        }

        /// <summary>
        /// Same gating as EmployeesPromotionView_Read: no code or a false ReadTimeAttandancePayRoll
        /// gives an empty list before the access check.
        /// </summary>
        public ActionResult EmployeesQualificationView_Read([DataSourceRequest]DataSourceRequest request, int? employeeCode)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (!employeeCode.HasValue || !Convert.ToBoolean(CommonHelper.GetConfigParameter(CommonConfigParameters.ReadTimeAttandancePayRoll).ConfigValue))
            {
                return Json(new List<EmployeesQualificationsView>(), JsonRequestBehavior.AllowGet);
            }
            if (!IsAccessibleEmployee(employeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);

            List<EmployeesQualificationsView> EmployeesPermissions =
                empRepository.GetEmployeesQualificationView(employeeCode);
            return Json(EmployeesPermissions.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion Qualifications

        #region Sub Contracts

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyContracts })]
        public ActionResult EmployeesSubContract()
        {
            // The subcontracts view receives the shown employee's code as its model.
            return PartialView("_MyEmployeesSubContracts", CurrentEmployeeCode);
        }

        #endregion

        #region MyHealth

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMyHealth })]
        public ActionResult MedicalCare()
        {

            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            ViewBag.Employees = employeeRepository.GetAll();

            ViewBag.EmployeeCode = CurrentEmployeeCode;
            return PartialView("_MyEmpMedicalCareData");
        }

        // Medical Care Read List
        public ActionResult MedicalCareData_Read([DataSourceRequest]DataSourceRequest request, int? employeeCode, int? medicalTypeCode)
        {
            // A missing code yields an empty list before any repository work.
            if (!employeeCode.HasValue)
                return Json(new List<MedicalCareModel>(), JsonRequestBehavior.AllowGet);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (!IsAccessibleEmployee(employeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);
            var model = employeeRepository.GetMedicalCareData(employeeCode, medicalTypeCode);
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion MyHealth

        #region Sub Contract

        /// <summary>
        /// Grid source for subcontracts. Access requires the code to be in
        /// CurrentUser.UserEmployees; the shown-employee and own-code cases that
        /// IsAccessibleEmployee allows are not applied here.
        /// </summary>
        public ActionResult EmployeesSubContractsView_Read([DataSourceRequest]DataSourceRequest request, int? employeeCode)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (!employeeCode.HasValue)
                return Json(new List<EmployeesSubContractsView>(), JsonRequestBehavior.AllowGet);
            if (!CurrentUser.UserEmployees.Contains(employeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);

            List<EmployeesSubContractsView> employeesSubContracts = empRepository.GetAllEmployeesSubContractsView(employeeCode);

            return Json(employeesSubContracts.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }

        #endregion

        #region MyTeamWork

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.TeamWork })]
        public ActionResult GetMyTeamWork()
        {
            BLL.Common.VacationTypeRepository vacationTypeRepository = new BLL.Common.VacationTypeRepository(ConnectionString, CurrentLanguage);
            VacationTypeModel vacationType = vacationTypeRepository.GetByVacationCollectCode(VacationTypeEnum.Holiday);
            // A missing colour becomes 0, which converts to 000000.
            ViewBag.HolidayColor = GetColoRHexaFromDecimal(vacationType.MYColor ?? 0);
            DateTime clientTime = GetClientDateTime(DateTime.UtcNow);
            ViewBag.ClientDateTime = clientTime;
            ViewBag.IsMobileDevice = Request.Browser.IsMobileDevice;
            return PartialView("_MyTeamWorkView");
        }

        /// <summary>
        /// Splits the number into base-256 digits (0x10000 is 65536, 0x100 is 256), then passes the
        /// lowest digit as red, so the text lists the low byte first. Example: 255 gives red 0,
        /// green 0, blue 255 from the divisions, then FromArgb(0, 255, 0, 0) yields R 255 and the
        /// text FF0000. The int casts truncate fractions, and a value above 16777215 gives a digit
        /// over 255, which makes FromArgb throw.
        /// </summary>
        private string GetColoRHexaFromDecimal(double color)
        {
            var red = (int)(color / 0x10000);
            var green = (int)((color - red * 0x10000) / 0x100);
            var blue = (int)(color - red * 0x10000 - green * 0x100);
            System.Drawing.Color myColor = System.Drawing.Color.FromArgb(0, blue, green, red);
            return myColor.R.ToString("X2") + myColor.G.ToString("X2") + myColor.B.ToString("X2");
        }

        /// <summary>
        /// Team members of the shown employee with their images, loaded one after another.
        /// </summary>
        public async Task<ActionResult> MyTeamWorkView_Read([DataSourceRequest]DataSourceRequest request)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> employeeList = empRepository.GetTeamWork(CurrentEmployeeCode);


            foreach (EmployeeModel emp in employeeList)
            {
                emp.UserImage = await GetEmployeeImage(emp.EmployeeCode);
            }

            return Json(employeeList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Events of the shown employee's team for the calendar.
        /// </summary>
        public ActionResult MyTeamWorkEvent_Read([DataSourceRequest]DataSourceRequest request)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EventModel> events = empRepository.GetTeamWorkEvents(CurrentEmployeeCode);

            return Json(events.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Attendance Statistics
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowAttendanceStatistics })]
        public ActionResult AttendanceStatistics()
        {
            var dateAsStr = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            ViewBag.Year = CommonHelper.IsHijri ? dateAsStr.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.Month = CommonHelper.IsHijri ? dateAsStr.Substring(5, dateAsStr.LastIndexOf("/", System.StringComparison.Ordinal) - 5) : DateTime.Now.Month.ToString();
            return PartialView("_EmpAttendanceStatistics");
        }

        /// <summary>
        /// Builds one statistics row per employee in the user's scope for a month. Attendance for
        /// all of them is read in one query and split per employee, and employees with no rows or
        /// no employee record are left out. When nothing is found at all, the empty list goes back
        /// as plain JSON rather than as a DataSourceResult.
        /// </summary>
        public ActionResult EmployeesAttendanceStatistics_Read([DataSourceRequest]DataSourceRequest request, int? year, int? month, byte? locationCode)
        {
            List<EmployeesAttendanceStatisticsView> employeesAttendanceStatisticsView = new List<EmployeesAttendanceStatisticsView>();
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<int> employeeCodes = GetUserEmployes(locationCode);
            List<TimeAttendanceModel> timeAttendanceList = employeeRepository.GetEmployeesAttendanceStatistics(employeeCodes, year ?? DateTime.Now.Year, month ?? DateTime.Now.Month);
            if (timeAttendanceList.Count == 0)
                return Json(employeesAttendanceStatisticsView);


            BLL.WorkFlow.LookupRepository rep = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> vacationTypes = rep.GetAllVacationTypes();
            List<TimePermissionsTypeModel> timePermissionsTypes = rep.GetTimePermissionsType();
            List<EmployeeModel> empModels = employeeRepository.GetByIdz(employeeCodes);
            foreach (int employee in employeeCodes)
            {
                List<TimeAttendanceModel> empTimeAttendanceList = timeAttendanceList.Where(p => p.EmployeeCode == employee).ToList();
                if (empTimeAttendanceList.Count <= 0)
                    continue;

                // The status rows drive the late and short counts, while the profile supplies the
                // totals.
                List<TimeAttendanceModel> empTimeAttendanceListStatus = employeeRepository.EmployeeAttendanceStatus(empTimeAttendanceList);
                EmployeeAttandanceProfile empAttandanceProfile = employeeRepository.EmployeeAttendanceInfo(empTimeAttendanceList, vacationTypes, timePermissionsTypes);
                EmployeeModel empModel = empModels.FirstOrDefault(p => p.EmployeeCode == employee);
                if (empModel != null)
                {
                    // Late and short counts include only days up to now whose status flag equals
                    // 1.
                    employeesAttendanceStatisticsView.Add(new EmployeesAttendanceStatisticsView()
                    {
                        EmployeeCode = employee,
                        EmployeeName = CurrentLanguage == Languages.Arabic ? empModel.Arabic_Name : empModel.Name,
                        DepartmentName = empModel.DepartmentName,
                        SectionName = empModel.SectionName,
                        PositionName = empModel.PositionName,
                        HiringDate = empModel.HiringDate,
                        ComeLateHSum = empAttandanceProfile.ComeLateHSum,
                        PercentageWorking = empAttandanceProfile.PercentageWorking,
                        DaysCount = empAttandanceProfile.DaysCount,
                        RemainingHours = empAttandanceProfile.RemainingHoursTime,
                        RequiredWorkingHours = empAttandanceProfile.RequiredWorkingHours,
                        TotalTime = empAttandanceProfile.TotalTime,
                        ComeLateCounts = empTimeAttendanceListStatus.
                            Where(p => p.Date <= DateTime.Now).
                             Count(p => p.ComeLateHStrStatus == 1),
                        ShortCount = empTimeAttendanceListStatus.
                            Where(p => p.Date <= DateTime.Now).
                            Count(p => p.ShortHStrStatus == 1)
                    });
                }
            }

            return Json(employeesAttendanceStatisticsView.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Resolves the codes of employees the user may see from the user's sections, own code,
        /// assigned employees and locations, narrowed to locationCode when one is given; the
        /// trailing arguments are passed to GetEmployees as they stand.
        /// </summary>
        private List<int> GetUserEmployes(byte? locationCode)
        {
            EmployeeRepository rep = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeSearch empSrch = new EmployeeSearch(true);
            empSrch.SectionCode = CurrentUser.UserSections;
            empSrch.EmpCode = CurrentUser.EmployeeCode;
            empSrch.UserEmployees = CurrentUser.UserEmployees;
            empSrch.LocationCode = locationCode;
            empSrch.SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList();
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> EmployeesData = empRepository.GetEmployees(empSrch, CurrentCountry, null, string.Empty, 0, 0);

            return EmployeesData.Select(p => p.EmployeeCode).ToList();
        }

        /// <summary>
        /// Finds the payroll period containing today, starting on day startPeriod. Before that day
        /// it is the period that began last month: with start 20 and today the 10th, begin is the
        /// 20th of last month and end the 19th of this month. On or after that day, begin is the
        /// 20th of this month and end the 19th of next month. AddMonths clamps to a month's last
        /// day, and a start day beyond the current month's length makes the DateTime constructor
        /// throw.
        /// </summary>
        private DateTime DtBeginDate(out DateTime dtEndDate, int startPeriod)
        {
            var startDay = startPeriod;
            int currDay; DateTime dtBegin;
            var currDate = DateTime.Now;
            currDay = Convert.ToInt32(currDate.Day);
            if (startDay > currDay)
            {
                currDate = DateTime.Now;
                currDate = new DateTime(currDate.Year, currDate.Month, startDay);
                dtBegin = currDate.AddMonths(-1);
                currDate = dtBegin.AddMonths(1);
                dtEndDate = currDate.AddDays(-1);
            }
            else
            {
                currDate = DateTime.Now;
                dtBegin = new DateTime(currDate.Year, currDate.Month, startDay);
                currDate = dtBegin.AddMonths(1);
                dtEndDate = currDate.AddDays(-1);
            }
            return dtBegin;
        }
        #endregion

        #region Salary
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.ShowMySalarydetail })]
        public ActionResult SalaryDetails()
        {
            CommonRepository commonRepository = new CommonRepository(ConnectionString, CurrentLanguage);

            bool salHaveMoreCalc = Convert.ToBoolean(CommonHelper.GetConfigParameter(CommonConfigParameters.SalHaveMoreCalc).ConfigValue);
            var closingModel = commonRepository.GetMaxClosingYearMonthForMyEmpSalaryDetail(salHaveMoreCalc);
            ViewBag.Year = closingModel.PYear.ToString();
            ViewBag.Month = closingModel.Period.ToString();


            MyProfileModel myProfileModel = new MyProfileModel();
            myProfileModel.EmpCode = CurrentUser.EmployeeCode ?? 0;

            return PartialView("_MyEmpSalaryDetails", myProfileModel);
        }


        /// <summary>
        /// Grid source for salary items. Nothing is returned until a notification is recorded for
        /// the year and month (AddPaySlipNotifications writes one); null year or month are checked
        /// as 0.
        /// </summary>
        public ActionResult EmployeeSalary_Read([DataSourceRequest]DataSourceRequest request, int? empcode, int? year, int? month,
            byte? calculateNo, bool? iseffect)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (!empRepository.CheckSendedNotificationForSalary(year ?? 0, month ?? 0))
            {
                return Json(new List<SalaryItemDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            // The column name is Results, then the year, then the two-digit month; month 3 gives
            // the suffix 03, a missing month gives 01, and a missing year uses the server's
            // current year.
            string filterColumn = "Results" + (year ?? DateTime.Now.Year) + (month.HasValue ? month.Value.ToString("00") : "01");
            if (empcode.HasValue && !IsAccessibleEmployee(empcode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);
            // A null code reaches the repository as 0; calculateNo and iseffect default to 0 and
            // false.
            List<SalaryItemDetailModel> empSalaryDetailsList = empRepository.GetEmpSalaryDetails(empcode.GetValueOrDefault(), filterColumn, calculateNo ?? 0, iseffect ?? false);
            return Json(empSalaryDetailsList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Tells the client whether a notification has already been recorded for the month.
        /// </summary>
        public ActionResult CheckSendedNotificationBefor(int year, int month)
        {
            EmployeeRepository rep = new EmployeeRepository(ConnectionString, CurrentLanguage);
            bool model = rep.CheckSendedNotificationForSalary(year, month);
            return Json(model, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region SendPaySlip

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.SendSalarySlip })]
        public ActionResult OpenSendSalaryNotification()
        {
            CommonRepository commonRepository = new CommonRepository(ConnectionString, CurrentLanguage);
            ClosingModel closingModel = commonRepository.GetMaxClosingYearMonthByConfig();
            ViewBag.Year = closingModel.PYear.ToString();
            ViewBag.Month = closingModel.Period.ToString();

            return PartialView("_SendSalaryNotification");
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.SendSalarySlip })]
        public ActionResult SendSalaryNotification(int year, int month)
        {
            var repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Read on the request thread and captured by the thread's lambda, as are the template,
            // mail settings and folder below.
            int usercode = CurrentUser.UserCode;
            try
            {
                if (!CurrentUser.IsSendMail)
                    return Json(new ResultModel<bool, string>(result: false, message: MyProfileRes.MsgCantSendEmailSendMailIsOFF));
                // check if selected date net calculate and closing
                bool isSelectedDateAuthorized = repository.CheckClosingPeriod(year, month);
                if (!isSelectedDateAuthorized)
                    return Json(new ResultModel<bool, string>(result: false, message: MyProfileRes.MonthNotAvailableMsg));

                var sendEmailFirstTime = true;
                List<ResultNetModel> employeeNetSalaryList = new List<ResultNetModel>();
                // check if mail Was sent Before since add PaySlip Notifications and Salary Notification for employee
                var checkMailisSentBefor = repository.CheckMailisSentBefore(year, month);
                // Employee Net Salary where EmailSent = false
                if (!checkMailisSentBefor)
                {
                    // get Salary All Employee For Emploees mode For current user
                    employeeNetSalaryList = repository.GetEmployeeNetSalaryCheckPeriod(year, month, CurrentUser.UserCode);
                    // An empty list ends the request before any notification is recorded.
                    if (employeeNetSalaryList == null || employeeNetSalaryList.Count == 0)
                        return Json(new ResultModel<bool, string>(result: false, message: MyProfileRes.DataForTheMonthNotAvailableMsg));

                    // Add Notification for Payden
                    AddPaySlipNotifications(year, month);
                }
                else
                {
                    // A repeat send targets only employees whose earlier mail was not sent, so an
                    // empty list means all were sent.
                    sendEmailFirstTime = false;
                    employeeNetSalaryList = repository.GetEmployeeNetSalaryNotSendMail(year, month, CurrentUser.UserCode);
                    if (employeeNetSalaryList == null || employeeNetSalaryList.Count == 0)
                        return Json(new ResultModel<bool, string>(result: false, message: MyProfileRes.SalaryHasAlreadyBeenSentMSg));
                }


                // Mail server settings are read from config parameters once per request.
                var sendPaySlipMailConfig = GetPaySlipMailConfig();
                var emailPaySlipLogs = new List<EmailPaySlipLogModel>();

                // get email template
                BLL.Common.EmailTemplateRepository emailTemplateRepository = new BLL.Common.EmailTemplateRepository(ConnectionString, CurrentLanguage);
                var emailTemplate = emailTemplateRepository.GetEmailTemplate(EmailPaymentType.Salary_Notification);

                // Override The Mail Adress with General Mail Adress
                if (CurrentUser.IsGeneralPassword)
                {
                    // Every recipient address is replaced by the AlternateReceiveEmail parameter,
                    // so all mails of this run go to that one address.
                    OverrideMailAdress(ref employeeNetSalaryList);
                }

                // Mapped to a physical path here, where the request's Server object is available.
                var emailFilesFolder = Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "");
                // When a mailing thread is already running nothing new starts, yet the method
                // still returns the success message below.
                if (!isInitialized)
                {
                    // sending payslip
                    var tr = new Thread((p) =>
                    {
                        try
                        {
                            // Only addresses accepted by IsValidEmailAddress get a mail and a log
                            // row, and each mail is sent and logged before the next one.
                            employeeNetSalaryList.Where(x => IsValidEmailAddress(x.EMail)).ToList().ForEach((x) =>
                            {
                                var logRes = SendEmail(x, year, month, usercode, emailTemplate, sendPaySlipMailConfig, emailFilesFolder);
                                // First sends insert log rows; repeat sends update the existing
                                // rows.
                                if (sendEmailFirstTime)
                                {
                                    repository.SaveEmailPaySlipLog(logRes);
                                }
                                else
                                {
                                    repository.UpdateEmailPaySlipLog(logRes);
                                }
                            });
                        }
                        finally
                        {
                            // Reset in finally so the flag clears even when a send or a log write
                            // throws.
                            isInitialized = false;
                        }

                    })
                    {
                        // A background thread does not keep the process alive at shutdown, so
                        // mails not yet sent are dropped then.
                        IsBackground = true
                    };
                    // Set before Start so the flag is already true when the thread can finish and
                    // reset it.
                    isInitialized = true;
                    tr.Start();
                }
            }
            catch (Exception ex)
            {
                // Errors raised before the thread starts are logged and reported as a general
                // error; errors inside the thread do not reach this catch.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Send Salary Notification");
                return Json(new ResultModel<bool, string>(result: false, message: ValidationMessageRes.GeneralError));
            }

            return Json(new ResultModel<bool, string>(result: true, message: MyProfileRes.EmailsAreBeingSentMsg));
        }

        /// <summary>
        /// Records that payslips for the month were sent, by which user, and at the client's local
        /// time.
        /// </summary>
        private void AddPaySlipNotifications(int year, int month)
        {
            BLL.Common.PaySlipNotificationRepository paySlipNotificationRepository = new BLL.Common.PaySlipNotificationRepository(ConnectionString, CurrentLanguage);

            DateTime clientTime = GetClientDateTime(DateTime.UtcNow);
            PaySlipNotificationModel paySlip = new PaySlipNotificationModel()
            {
                PYear = year,
                Period = month,
                SendBy = CurrentUser.UserCode,
                SendDate = clientTime,
            };
            paySlipNotificationRepository.Add(paySlip);
        }

        /// <summary>
        /// Changes each item in place, so the caller's list sees the new address.
        /// </summary>
        private void OverrideMailAdress(ref List<ResultNetModel> resultNetModels)
        {
            string aternateReceiveEmail =
            CommonHelper.GetConfigParameter(CommonConfigParameters.AlternateReceiveEmail).ConfigValue;
            resultNetModels.ForEach(x => x.EMail = aternateReceiveEmail);
        }

        /// <summary>
        /// Builds and sends one payslip mail and returns its log entry; failures become entries
        /// with Status false, so the method does not throw to its caller.
        /// </summary>
        public EmailPaySlipLogModel SendEmail(ResultNetModel model, int year, int month, int actionBy, EmailTemplateModel emailTemplate, SendPaySlipMailConfig sendPaySlipMailConfig, string emailFilesFolder)
        {
            try
            {
                string errorMessage = "";
                // Custom
                SendSalaryNotificationFields emailFiles = new SendSalaryNotificationFields();
                // The template body is rendered with the net salary and the month name in Arabic
                // and English.
                emailFiles.SalaryNet = model.Net.ToString();
                emailFiles.MonthNameArabic = CommonFunctions.GetMonthName(Convert.ToInt32(month));
                emailFiles.MonthNameEnglish = CommonFunctions.GetMonthName(Convert.ToInt32(month), Languages.English);
                string body = emailTemplate.Body.RazorParse(emailFiles);

                // MailAddress throws FormatException on a malformed address, and the outer catch
                // then records the full exception text.
                List<System.Net.Mail.MailAddress> sendTo = new List<System.Net.Mail.MailAddress>()
                {
                    new System.Net.Mail.MailAddress (model.EMail ),
                };
                // Preset success text that the sender may replace through the ref argument.
                errorMessage = "Email Sent successfully";
                var sendSuccess = true;
                try
                {
                    sendSuccess = ExtentionMethods.SendPaySlipMailWithEmbeddedImages(sendTo, null, null, null, emailTemplate.Subject, body, emailFilesFolder,
                    sendPaySlipMailConfig, ref errorMessage);
                }
                catch (Exception e)
                {
                    // Send failures keep only the exception message, unlike the outer catch, which
                    // stores the full exception text.
                    errorMessage = e.Message;
                    sendSuccess = false;
                }

                return EmailPaySlipLog(model.EMail, model.EmployeeCode, model.Net, month, year, actionBy, errorMessage, sendSuccess);
            }
            catch (Exception ex)
            {
                var log = EmailPaySlipLog(model.EMail, model.EmployeeCode, model.Net, month, year,
                 actionBy, ex.ToString(), false);
                return log;
            }
        }

        /// <summary>
        /// Collects SMTP settings from config parameters. All but CanWorkBy465 stay as strings, and
        /// Convert.ToBoolean on that one throws FormatException for any text other than true or
        /// false.
        /// </summary>
        private SendPaySlipMailConfig GetPaySlipMailConfig()
        {
            SendPaySlipMailConfig sendPaySlipMailConfig = new SendPaySlipMailConfig();
            sendPaySlipMailConfig.HostName = CommonHelper.GetConfigParameter(CommonConfigParameters.PaySlipMailHost).ConfigValue;
            sendPaySlipMailConfig.UserName = CommonHelper.GetConfigParameter(CommonConfigParameters.PaySlipMailUserName).ConfigValue;
            sendPaySlipMailConfig.Password = CommonHelper.GetConfigParameter(CommonConfigParameters.PaySlipMailPassword).ConfigValue;
            sendPaySlipMailConfig.Port = CommonHelper.GetConfigParameter(CommonConfigParameters.PaySlipMailPort).ConfigValue;
            sendPaySlipMailConfig.DisplayName = CommonHelper.GetConfigParameter(CommonConfigParameters.PaySlipMailSenderName).ConfigValue;
            sendPaySlipMailConfig.IsEnableSSL = CommonHelper.GetConfigParameter(CommonConfigParameters.PaySlipMailIsEnableSSL).ConfigValue;
            sendPaySlipMailConfig.CanWorkBy465 = Convert.ToBoolean(CommonHelper.GetConfigParameter(CommonConfigParameters.WorkByPort465).ConfigValue);
            return sendPaySlipMailConfig;
        }

        /// <summary>
        /// Maps one send result onto a log model; toUsers is the single recipient address.
        /// </summary>
        private static EmailPaySlipLogModel EmailPaySlipLog(string toUsers, int employeeCode, double net,
             int month, int Year, int actionBy, string errorMessage, bool sendSuccess)
        {
            return new EmailPaySlipLogModel
            {
                ToUser = toUsers,
                EmployeeCode = employeeCode,
                Month = month,
                Year = Year,
                Status = sendSuccess,
                ErrorMessage = errorMessage,
                CreatedBy = actionBy,
                Net = net
            };
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.SendSalarySlip })]
        public ActionResult GetEmailPaySlipLogDate_Read([DataSourceRequest]DataSourceRequest request, int year, int month)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            List<EmailPaySlipLogModel> emailPaySlipLog = empRepository.GetEmailPaySlipLog(year, month);
            return Json(emailPaySlipLog.ToDataSourceResult(request),
                JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Employee Health Card
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.OpenMyHealthCard })]
        public ActionResult GetEmployeeHealthCard()
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var model = empRepository.GetEmployeeHealthCard(CurrentEmployeeCode);
            if (model == null)
                model = new HealthCardModel();
            return PartialView("_MyEmployeesHealthCard", model);
        }

        [HttpPost]
        public ActionResult GetEmployeeHealthCardData(int? employeeCode)
        {
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (employeeCode.HasValue && !IsAccessibleEmployee(employeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess);
            HealthCardModel employeeHealthCardModel = employeeRepository.GetEmployeeHealthCard(employeeCode ?? 0);
            if (employeeHealthCardModel == null)
                employeeHealthCardModel = new HealthCardModel();
            return Json(employeeHealthCardModel);
        }
        #endregion

        #region Employee Cooperation Health Insurance
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPermissions.OpenMyComprehensiveHealthInsurance })]
        public ActionResult OpenComprehensiveHealthInsurance()
        {
            return PartialView("_ComprehensiveHealthInsurance");
        }

        /// <summary>
        /// Returns the insurance data partial for one employee; a null code skips the access check
        /// and reads code 0, and a missing record gives an empty model.
        /// </summary>
        public ActionResult GetEmployeeComprehensiveHealthInsurance(int? employeeCode)
        {
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (employeeCode.HasValue && !IsAccessibleEmployee(employeeCode.Value))
                return Json(ValidationMessageRes.MsgUnauthorizedAccess, JsonRequestBehavior.AllowGet);
            ComprehensiveHealthInsuranceModel comprehensiveHealthModel = employeeRepository.GetComprehensiveHealthInsuranceData(employeeCode ?? 0);
            if (comprehensiveHealthModel == null)
                comprehensiveHealthModel = new ComprehensiveHealthInsuranceModel();
            return PartialView("_MyEmpsComprehensiveHealthInsuranceData", comprehensiveHealthModel);
        }
        #endregion Employee Cooperation Health Insurance
    }
}
