/*
 * Renders the employee turnover statistics page after the screen permission check. It seeds
 * ViewBag with the month and year of the current UTC time as returned by GetClientDateTime, so the
 * page opens on that period.
 */
using AutoMapper;
using BLL.ConsolidatedDashboard;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.ConsolidatedDashboard;
using Models.SSTWebClients;
using ERPWeb.Helper;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class EmployeesTurnOverStaticsController : ERPWeb.Controllers.BaseController
    {
        // GET: ConsolidatedDashboard/EmployeesTurnOverStatics
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ScreenSecurity.EmployeesTurnOverStatics))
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
