/*
 * Renders the department promotion statistics dashboard and feeds its grid. Both actions require
 * the EmployeePromotionStatistics dashboard privilege. The read builds a DashboardModelSearch from
 * the date range, the current user's sections and employees, and the optional department and
 * reason filters. It then queries EmployeeSalaryStatisticsRepository directly instead of going
 * through the API service.
 */
using BLL.Dashboard.Payroll;
using ERPWeb.Controllers;
using global::Models.Dashboard;
using global::Models.Dashboard.Payroll;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using static Models.Base.Constants;


namespace ERPWeb.Areas.Payroll.Controllers
{
    public class DepartPromotionStatisticsController : BaseController
    {
        // GET: Payroll/DepartPromotionStatistics
        [Audit]
        public ActionResult Index(EmployeeSalaryStatisticsSearch model)
        {
            if (!CheckAuthorization((int)DashboardPrivileges.EmployeePromotionStatistics))
                return View(UnAuthorized);

            // An Ajax request gets only the partial view for loading into an existing page. A
            // normal request gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        public ActionResult DepartPromotionStatistics_Read([DataSourceRequest] DataSourceRequest request, List<string> srchDepartments,
            DateTime fromDate,
            DateTime toDate,
            List<string> promotionReasons)
        {
            if (!CheckAuthorization((int)DashboardPrivileges.EmployeePromotionStatistics))
                return View(UnAuthorized);

            // Section and employee codes come from the current user, not from the request, so the
            // query is limited to that user's data. Each list is sent as a comma-joined string,
            // and a null department or reason list becomes an empty string.
            DashboardModelSearch search = new DashboardModelSearch()
            {
                FromDate = fromDate,
                ToDate = toDate,
                SectionCodes = string.Join(",", CurrentUser.UserSections),
                //search own data
                EmployeeCodes = string.Join(",", CurrentUser.UserEmployees),
                EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption),
                SrcPromotionReasons = promotionReasons != null? string.Join(",", promotionReasons) : string.Empty,
                SrcDepartmentCodes = srchDepartments != null ? string.Join(",", srchDepartments) : string.Empty,
            };
            // A new repository is created per request from the base controller's connection string
            // and language.
            EmployeeSalaryStatisticsRepository repository = new EmployeeSalaryStatisticsRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetEmployeePromotionStatistics(search);

            // The repository returns the whole result. ToDataSourceResult then applies the grid's
            // paging, sorting and filtering in memory.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

    }
}
