/*
 * Lists employees for a distribution drill-down. Index stores the department, section and location
 * it receives in ViewBag so the view can pass them on. EmployeeDistribution_Read queries
 * EmployeeDistributionRepository with the current user's employee codes, the location and the
 * section, and returns the rows as ExpiryNotificationModel items shaped by Kendo's request.
 */
using BLL.Personal;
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
    public class EmployeeDistributionController : BaseController
    {
        [Audit]
        public ActionResult Index(string departmentCode, string sectionCode, byte locationCode)
        {
            if (!CheckAuthorization(7002))
            {
                return View(UnAuthorized);
            }
            // These values only reach the view; Index does no querying itself.
            ViewBag.DepartmentCode = departmentCode;
            ViewBag.SectionCode = sectionCode;
            ViewBag.LocationCode = locationCode;
            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }
            return View();
        }

        public ActionResult EmployeeDistribution_Read(
             [DataSourceRequest] DataSourceRequest request, string sectionCode, byte locationCode)
        {
            // Codes are joined with commas, e.g. [12, 15] gives "12,15".
            string userEmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            BLL.Dashboard.Personnel.EmployeeDistributionRepository repo = new BLL.Dashboard.Personnel.EmployeeDistributionRepository(ConnectionString, CurrentLanguage);
            List<Models.Dashboard.Personnel.ExpiryNotificationModel> data = repo.GetEmployeeDistributionDetails(userEmployeeCodes, locationCode, sectionCode);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
