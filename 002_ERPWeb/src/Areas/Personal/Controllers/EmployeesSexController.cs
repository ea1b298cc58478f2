/*
 * Lists employees of one sex by location. Index checks authorization and puts sex and location
 * into ViewBag as strings for the view. EmployeesSex_Read builds a fresh search from the current
 * user's employees, the chosen locations and sex, queries EmployeeStatisticsRepository, and lets
 * Kendo page, sort and filter the list.
 */
using BLL.Dashboard.Personnel;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Dashboard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    using Models = global::Models;
    public class EmployeesSexController : BaseController
    {
        [Audit]
        public ActionResult Index(byte sex, int LocationCode)
        {
            if (!CheckAuthorization(7041))
            {
                return View(UnAuthorized);
            }
            ViewBag.Sex = sex.ToString();
            ViewBag.LocationCode = LocationCode.ToString();
            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }
            return View();
        }

        public ActionResult EmployeesSex_Read([DataSourceRequest] DataSourceRequest request
            , List<string> srchLocations, byte sex)
        {
            // A new search object is built, so only the fields set below reach the repository.
            DashboardModelSearch search = new DashboardModelSearch();
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            // With no locations chosen, SrchLocations stays unset; ["1","2"] becomes "1,2".
            if (srchLocations != null)
            {
                search.SrchLocations = string.Join(",", srchLocations);
            }
            search.Sex = sex;
            EmployeeStatisticsRepository repo = new EmployeeStatisticsRepository(ConnectionString, CurrentLanguage);
            List<Models.Dashboard.Personnel.EmployeeDashboardModel> data = repo.GetEmployeesSex(search);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
