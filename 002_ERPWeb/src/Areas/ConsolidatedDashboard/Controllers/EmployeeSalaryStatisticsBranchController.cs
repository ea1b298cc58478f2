/*
 * Shows employee salary statistics for a branch and feeds the grid. Index returns the incoming
 * search model unchanged, with no branch lookup. The read action checks the privilege again and
 * returns EmployeeSalaryStatisticsRepository rows filtered by the same search.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Controllers;
using Models.Base;
using BLL.ConsolidatedDashboard;
using Models.ConsolidatedDashboard;
using Models.ConsolidatedDashboard.Personnel;
using BLL.ConsolidatedDashboard.Personnel;
using Models.ConsolidatedDashboard.Payroll;
using BLL.ConsolidatedDashboard.Payroll;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class EmployeeSalaryStatisticsBranchController : BaseController
    {
        
        [Audit]
        public ActionResult Index(EmployeeSalaryStatisticsSearch model)
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.EmployeeSalaryStatisticsBranchPage))
                return View(UnAuthorized);

            
            // The search model is rendered exactly as it arrived, so any filters in the query
            // string carry over to the view.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        public ActionResult EmployeeSalaryStatistics_Read([DataSourceRequest] DataSourceRequest request,EmployeeSalaryStatisticsSearch search)
        {
            // The privilege is checked again so the data endpoint cannot be used without page
            // access.
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.EmployeeSalaryStatisticsBranchPage))
                return View(UnAuthorized);

            // Uses both connection strings, like the other branch dashboards; the search is passed
            // through without any user-based narrowing.
            EmployeeSalaryStatisticsRepository repo = new EmployeeSalaryStatisticsRepository(AppConnectionString, ConnectionString, ClientCode, CurrentLanguage);
            List<EmployeeSalaryStatisticsModel> model = repo.GetStatusEmployeesSalaryDetials(search);
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
