/*
 * Shows the employee status statistics page with a default date range that covers the current
 * transaction period. DtBeginDate reads the period start day from configuration and works out the
 * begin and end of the period that contains today. Index writes both dates to ViewBag as
 * year-month-day strings, without zero padding.
 */
using System;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using Models.Base;
using ERPWeb.Controllers;
using EmployeeStatus = BLL.ConsolidatedDashboard.EmployeeStatus;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Helper;
using Models.Common;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class EmployeesStatusStaticsController : BaseController
    {
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.EmployeesStatusStaticsPage))
                return View(UnAuthorized);
            DateTime dtEndDate;
            var dtFrom = DtBeginDate(out dtEndDate);
            ViewBag.BeginDate = dtFrom.Year + "-" + dtFrom.Month + "-" + dtFrom.Day;
            ViewBag.EndDate = dtEndDate.Year + "-" + dtEndDate.Month + "-" + dtEndDate.Day;
            return View();
        }

        /// <summary>
        /// Takes the start day from the WFStartPeriodTransaction configuration value. Today is read
        /// from the server's local clock, not the client's time. The period end is the day before
        /// the same start day one month later.
        /// </summary>
        private DateTime DtBeginDate(out DateTime dtEndDate)
        {
            ConfigParameterModel cm = CommonHelper.GetConfigParameter(ConfigKeys.WFStartPeriodTransaction.ToString());
            int iStartPeriodTransaction = Convert.ToInt32(cm.ConfigValue);
            int iDay = Convert.ToInt32(DateTime.Now.Day);
            DateTime dtBeginDate;
            // If today falls before the start day, the current period began last month.
            if (iStartPeriodTransaction > iDay)
            {
                DateTime dtPrevMonth = DateTime.Now.AddMonths(-1);
                // The day is clamped to the length of the previous month. For example, with a
                // start day of 31 and today the 5th in a month that follows a 28-day month, the
                // period begins on the 28th and ends 27 days into the current month.
                dtBeginDate =
                    new DateTime(dtPrevMonth.Year, dtPrevMonth.Month, Math.Min(iStartPeriodTransaction, DateTime.DaysInMonth(dtPrevMonth.Year, dtPrevMonth.Month)));
                dtEndDate = dtBeginDate.AddMonths(1).AddDays(-1);
            }
            else
            {
                // The start day is not later than today here, so the date is valid in the current
                // month. For example, with a start day of 5 and today the 10th, the period runs
                // from the 5th to the 4th of the next month.
                dtBeginDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, iStartPeriodTransaction);
                dtEndDate = dtBeginDate.AddMonths(1).AddDays(-1);
            }
            return dtBeginDate;
        }
    }
}
