/*
 * Serves the branch employee-statistics screen. Index checks the screen permission, looks up the
 * requested branch to fill in its display name, and returns the search model as a partial view for
 * AJAX calls or as a full view otherwise. The page's grid then calls EmployeeStatistics_Read. That
 * action scopes the search to the current user's sections, employees and country before
 * EmployeeStatisticsRepository loads the rows, and Kendo then pages, sorts and filters them.
 */
using AutoMapper;
using BLL.ConsolidatedDashboard;
using BLL.ConsolidatedDashboard.Personnel;
using BLL.Personal;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.ConsolidatedDashboard;
using Models.ConsolidatedDashboard.Personnel;
using Models.Personal;
using System;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.Mvc;
using System.Web.Profile;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class EmployeeStatisticsBranchController : ERPWeb.Controllers.BaseController
    {
        // GET: ConsolidatedDashboard/EmployeeStatisticsBranch
        public ActionResult Index(DashboardModelSearch search)
        {
            if (!CheckAuthorization((int)ScreenSecurity.EmployeeStatisticsBranch))
            {
                return View(UnAuthorized);
            }

            var branchRepo = (new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage));
            var branch = branchRepo.GetById(search.BranchCode);
            // The view shows the branch's DCenterFolderName as BranchName, replacing any name that
            // came in with the request.
            search.BranchName = branch.DCenterFolderName;

            if (Request.IsAjaxRequest())
            {
                return PartialView(search);
            }
            return View(search);
        }

        public ActionResult EmployeeStatistics_Read([DataSourceRequest] DataSourceRequest request,
            DashboardModelSearch search)
        {
            if (String.IsNullOrEmpty(search.SectionCodes))
            {
                // Only an empty selection falls back to every section the user may see, so
                // sections 3 and 7 become "3,7". EmployeeCodes below is always replaced with the
                // user's own employees, whatever the client sent.
                search.SectionCodes = String.Join(",", CurrentUser.UserSections);
            }
            search.EmployeeCodes = String.Join(",", CurrentUser.UserEmployees);
            search.CountryCode = CurrentCountry;
            var employeeObj = new EmployeeStatisticsRepository(AppConnectionString, ConnectionString, ClientCode, CurrentLanguage);

            var list = employeeObj.GetStatusEmployeesDetials(search);
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the list, and
            // AllowGet lets the grid read it with GET.
            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
