/*
 * Lists employees from one city. Index checks authorization and keeps the city code in ViewBag for
 * the view. EmployeesCities_Read queries EmployeeStatisticsRepository with that city, the current
 * user's employee codes, the current country and the user's location, then lets Kendo page, sort
 * and filter the rows.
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
    public class EmployeesCitiesController : BaseController
    {
        [Audit]
        public ActionResult Index(int cityCode)
        {
            if (!CheckAuthorization(7040))
            {
                return View(UnAuthorized);
            }

            ViewBag.CityCode = cityCode.ToString();
            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }
            return View();
        }

        public ActionResult EmployeesCities_Read([DataSourceRequest] DataSourceRequest request, int cityCode)
        {
            // Joined with commas, e.g. [3, 9] gives "3,9".
            string userEmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            EmployeeStatisticsRepository repo = new EmployeeStatisticsRepository(ConnectionString, CurrentLanguage);
            // Country and location come from the session, not from the request.
            List<Models.Dashboard.Personnel.EmployeeDashboardModel> data = repo.GetEmployeesByCityCode(cityCode, userEmployeeCodes, CurrentCountry, CurrentUser.LocationCode);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
