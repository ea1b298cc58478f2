/*
 * Shows statistics on pending transactions for a given type and optional authority, and feeds the
 * grid on that page. Index and Report make the same privilege check and put type and authorityCode
 * in ViewBag for their views. For Ajax calls they return a partial view. The read action reads a
 * config flag and asks the dashboard repository for pending transactions, using the user's AC and
 * CEO authority codes, location and the AC mode. Kendo then pages, sorts and filters the returned
 * list in memory.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using ERPWeb.Models;
using System.Web.Mvc;
using AutoMapper;
using System;
using System.Web;
using static BLL.Base.LogInterface;

using Models.Attendance;
using Models.AdminComm;
using BLL.AdminComm;
using ERPWeb.Controllers;
using Models.Common;
using Models.SSTWebClients;
using Models.Logging;
using Models.WorkFlow;
using Models.Base;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class TransactionsPendingStatisticsController : BaseController
    {
        #region Index
        [Audit]
        public ActionResult Index(int type, int? authorityCode)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionsPendingStatistics))
            {
                return View(UnAuthorized);
            }

            // A missing authorityCode stays null here.
            ViewBag.Type = type;
            ViewBag.AuthorityCode = authorityCode;
            if (Request.IsAjaxRequest()) return PartialView();
            return View();
        }
        #endregion
        #region CurrentTransactions Read
        public ActionResult TransPendingStatistics_Read([DataSourceRequest] DataSourceRequest request, int type, int? authorityCode)
        {
            // Convert.ToBoolean accepts "True" or "False" in any case and turns null into false.
            // Any other text, such as "1", throws a FormatException.
            bool isPendingOnOneAuthority = Convert.ToBoolean(CommonHelper.GetConfigParameter("ACPendingOnOneAuthority").ConfigValue);
            var repo = new ACDashboardRepository(ConnectionString, CurrentLanguage);
            var list = repo.GetTransactionModelsPending(authorityCode, CurrentUser.ACAuthorityCode, CurrentUser.CEOAuthorityCode,
                    AppSettings.ACMode, type, CurrentUser.LocationCode,isPendingOnOneAuthority);
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the whole
            // list in memory, so every pending row is loaded before the page is cut.
            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Report
        /// <summary>
        /// Report repeats the Index checks and ViewBag setup. The only difference is that View()
        /// picks the view named after this action.
        /// </summary>
        public ActionResult Report(int type, int? authorityCode)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionsPendingStatistics))
            {
                return View(UnAuthorized);
            }

            ViewBag.Type = type;
            ViewBag.AuthorityCode = authorityCode;
            if (Request.IsAjaxRequest()) return PartialView();
            return View();
        }

        #endregion
    }
}
