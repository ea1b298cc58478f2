/*
 * Checks the viewer's privilege and then shows the consolidated branches report page. The current
 * month, in the client's time zone, is passed to the view.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Controllers;
using Models.Base;
using BLL.ConsolidatedDashboard;
using Models.ConsolidatedDashboard;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class ConsolidatedBranchesReportController : BaseController
    {
        // GET: ConsolidatedDashboard/ConsolidatedBranchesReport
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ConsolidatedBranchesReportPage))
                return View(UnAuthorized);

            // The UTC time is converted to client time first, so a viewer whose local month has
            // already changed sees the right month.
            var date = GetClientDateTime(DateTime.UtcNow);
            ViewBag.Month = date.Month;
            return View();
        }
    }
}
