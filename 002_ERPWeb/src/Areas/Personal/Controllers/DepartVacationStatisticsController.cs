/*
 * Serves a dashboard page of employee vacations by department. Index shows the page, as a partial
 * view for AJAX requests, and the grid calls GetEmployeesVactions_Read for data. Both actions
 * check the same authorization code. The read action turns the selected vacation and department
 * lists into comma-separated strings, queries DepartmentStatisticsRepository, and hands the list
 * to Kendo for paging, sorting and filtering.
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
    public class DepartVacationStatisticsController : BaseController
    {
        [Audit]
        public ActionResult Index(DashboardModelSearch model)
        {  

            if (!CheckAuthorization(7043))
            {
                return View(UnAuthorized);
            }
            else if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        public ActionResult GetEmployeesVactions_Read(
            [DataSourceRequest] DataSourceRequest request,
            DashboardModelSearch search)
        {
            if (!CheckAuthorization(7043))
            {
                return View(UnAuthorized);
            }

            // With no vacation codes selected, SrcVacationCode keeps its bound value; ["1","4"]
            // becomes "1,4".
            if (search.VacationCodes != null)
                search.SrcVacationCode = string.Join(",", search.VacationCodes);

            // Departments fall back to an empty string when none are selected.
            search.SrcDepartmentCodes = search.srchDepartments != null ?
                string.Join(",", search.srchDepartments) : string.Empty;

            DepartmentStatisticsRepository repo = new DepartmentStatisticsRepository(ConnectionString, CurrentLanguage);
            List<Models.Dashboard.Personnel.EmployeeDashboardModel> data = repo.GetEmployeesVactions(search);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
