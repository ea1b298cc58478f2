/*
 * Shows the employee salary statistics dashboard and serves its grid data. Index checks the
 * EmployeeSalaryStatistics privilege and returns a partial or full view. The read takes the bound
 * search, overwrites its section and employee codes with values limited to the current user, and
 * queries EmployeeSalaryStatisticsRepository. Kendo then pages the returned list in memory.
 */
using BLL.Dashboard.Payroll;
using ERPWeb.Controllers;
using global::Models.Dashboard;
using global::Models.Dashboard.Payroll;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using static Models.Base.Constants;
using SSTArchitectureBase.Paging;
using Models.Base;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class EmployeeSalaryStatisticsController : BaseController
    {
        // GET: Payroll/EmployeeSalaryStatistics
        [Audit]
        public ActionResult Index(EmployeeSalaryStatisticsSearch model)
        {
            if (!CheckAuthorization((int)DashboardPrivileges.EmployeeSalaryStatistics))
                return View(UnAuthorized);

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        public ActionResult EmployeeSalaryStatistics_Read([DataSourceRequest] DataSourceRequest request, EmployeeSalaryStatisticsSearch search)
        {
            // Requested sections are filtered against the user's own sections. An empty value
            // means all of them.
            search.SectionCodes = GetUserSectionCodes(search.SectionCodes);

            // search own data
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            search.EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption);

            EmployeeSalaryStatisticsRepository repository = new EmployeeSalaryStatisticsRepository(ConnectionString, CurrentLanguage);
            // Unlike the loan and end-of-service reads, no try/catch wraps this call, so
            // repository exceptions propagate.
            var result = repository.GetStatusEmployeesSalaryDetials(search);

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same filtering as the other dashboards: with user sections 1 and 4, input "4,5" becomes
        /// "4", and an empty input becomes "1,4".
        /// </summary>
        private string GetUserSectionCodes(string sectionCode)
        {
            var userSections = CurrentUser.UserSections.Select(s => s.ToString()).ToList();
            if (string.IsNullOrEmpty(sectionCode))
                return string.Join(",", userSections);

            return string.Join(",", sectionCode.Split(',').Select(s => s.Trim()).Where(userSections.Contains));
        }

    }
}
