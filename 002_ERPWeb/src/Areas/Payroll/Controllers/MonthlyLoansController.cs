/*
 * Shows the monthly loans dashboard for a year, an optional period and sections, and serves the
 * grid rows. Index checks the MonthlyLoans privilege and hands the filters to the view via
 * ViewBag. The read builds a DashboardModelSearch limited to the user's sections and employees and
 * loads rows from MonthlyLoansRepository. Kendo pages the rows in memory.
 */
using BLL.Dashboard.Payroll;
using ERPWeb.Controllers;
using ERPWeb.Models;
using global::Models.Dashboard;
using global::Models.Dashboard.Payroll;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using static Models.Base.Constants;
using SSTArchitectureBase.Paging;


namespace ERPWeb.Areas.Payroll.Controllers
{
    public class MonthlyLoansController : BaseController
    {
        // GET: Payroll/MonthlyLoans
        [Audit]
        public ActionResult Index(string year, string period, string sectionCode)
        {
            if (!CheckAuthorization((int)DashboardPrivileges.MonthlyLoans))
                return View(UnAuthorized);

            // The raw filter values are passed to the view so its grid can send them back to
            // MonthlyLoans_Read.
            ViewBag.Year = year;
            ViewBag.Period = period;
            ViewBag.SectionCode = sectionCode;
            
            if (Request.IsAjaxRequest())
                return PartialView();

            return View();
        }

        public ActionResult MonthlyLoans_Read([DataSourceRequest] DataSourceRequest request, int year, int? period, string sectionCode)
        {
            List<MonthlyLoansModel> result;
            try
            {
                // The nullable period is passed through as Month. Section codes are reduced to the
                // user's own sections, and both employee lists come from the current user.
                DashboardModelSearch search = new DashboardModelSearch()
                {
                    SectionCodes = GetUserSectionCodes(sectionCode),
                    Year = year,
                    Month = period,
                    EmployeeCodes = string.Join(",", CurrentUser.UserEmployees),
                    EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption)
                };
                MonthlyLoansRepository monthlyLoans = new MonthlyLoansRepository(ConnectionString, CurrentLanguage);
                result = monthlyLoans.GetMonthlyLoansDetails(search);
            }
            catch (Exception )
            {

                // Errors from building the search or querying are swallowed, and the grid receives
                // an empty list.
                result = new List<MonthlyLoansModel>();
            }



            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Keeps only requested section codes the user owns. For example, with user sections 2 and
        /// 8, input " 8,10" trims to "8" and "10" and returns "8". An empty input returns "2,8".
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
