/*
 * Renders the monthly total-salaries cost page after the screen permission check. It passes the
 * month and year that GetClientDateTime returns for the current UTC time through ViewBag, so the
 * page opens on that period.
 */
using AutoMapper;
using BLL.ConsolidatedDashboard;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.ConsolidatedDashboard;
using Models.SSTWebClients;
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Profile;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class MonthlyCostTotalSalariesController : ERPWeb.Controllers.BaseController
    {
        // GET: ConsolidatedDashboard/MonthlyCostTotalSalaries
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ScreenSecurity.MonthlyCostTotalSalaries))
            {
                return View(UnAuthorized);
            }

            var date = GetClientDateTime(DateTime.UtcNow);
            ViewBag.Month = date.Month;
            ViewBag.Year = date.Year;
            return View();
        }
    }
}
