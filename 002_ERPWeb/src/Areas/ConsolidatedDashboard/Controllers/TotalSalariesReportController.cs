/*
 * Renders the total salaries page after an authorization check, passing the current month and year
 * to the view through ViewBag.
 */
using BLL.ConsolidatedDashboard;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.ConsolidatedDashboard;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class TotalSalariesReportController : BaseController
    {
        [Audit]
        [HttpGet]
        public ActionResult Index()
        {
            // Without the CD_TotalSalary permission, the UnAuthorized view is returned and no date
            // is computed.
            if (!CheckAuthorization(Authorization.CD_TotalSalary))
                return View(UnAuthorized);

            DateTime _dtNow = GetClientDateTime(DateTime.UtcNow);
            ViewBag.Month = _dtNow.Month;
            ViewBag.Year = _dtNow.Year;

            return View();
        }
    }
}
