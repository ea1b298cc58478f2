/*
 * Hosts the consolidated payroll dashboard. Index renders the page after the permission check, and
 * POST actions return JSON chart data for cost distribution across branches, service-charge rates
 * and salary statistics. Each action creates its repository per request from the application and
 * client connection strings. A failed permission check, a null branch list or, in two actions, any
 * exception yields an empty ChartModel list, so the chart draws nothing instead of the request
 * failing. GetSalaryBasis serves the central salary-basis lookup with output caching.
 */
using BLL.ConsolidatedDashboard;
using BLL.ConsolidatedDashboard.Payroll;
using ERPWeb.Helper;
using Models.ConsolidatedDashboard;
using Models.ConsolidatedDashboard.Payroll;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class PayrollController : ERPWeb.Controllers.BaseController
    {
        // GET: ConsolidatedDashboard/Payroll
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ScreenSecurity.Payroll))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        [HttpPost]
        public ActionResult GetEmployeesCostDistributionBranchesStatistics(List<int> srchBranches,string divisionCode,string departmentCode
            ,string sectionCode, string positionCode, int pYear, int? period)
        {
            if (!CheckAuthorization((int)ScreenSecurity.Payroll))
            {
                return Json(new List<ChartModel>());
            }
            // When no branches are posted, srchBranches binds to null and the answer is an empty
            // chart list.
            if (srchBranches == null)
            {
                return Json(new List<ChartModel>());
            }
            var branchesRepo = new EmployeesCostDistributionRepository(AppConnectionString, AppConnectionString, ClientCode,
                CurrentLanguage);
            // The nullable period is passed through unchanged, and the current country is added to
            // the filter.
            var list = branchesRepo.GetEmployeesCostDistributionStatistics(srchBranches, divisionCode,
                departmentCode, sectionCode, positionCode, pYear, period,CurrentCountry);
            return Json(list);
        }

        [HttpPost]
        public ActionResult GetServiceChargeRates(List<int> branchesIdz, int pYear, int period, int type)
        {
            try
            {
                var branchesRepo = new ServiceChargeRatesRepository(AppConnectionString, ConnectionString, ClientCode,
                    CurrentLanguage);
                var list = branchesRepo.GetServiceChargeRates(branchesIdz, pYear, period, type);
                return Json(list);
            }
            catch(Exception)
            {
                // Any exception from the repository is replaced by an empty chart list.
                return Json(new List<ChartModel>());
            }
        }

        [HttpPost]
        public ActionResult GetEmployeeSalaryStatistics(EmployeeSalaryStatisticsSearch search)
        {
            if (!CheckAuthorization((int)ScreenSecurity.Payroll))
            {
                return Json(new List<ChartModel>());
            }
            try
            {
                var obj = new EmployeeSalaryStatisticsRepository(AppConnectionString, ConnectionString, ClientCode,
                    CurrentLanguage);
                // Country comes from the current context and overwrites any CountryCode posted in
                // the search.
                search.CountryCode = CurrentCountry;
                var list = obj.GetEmployeeSalaryStatistics(search);
                return Json(list);
            }
            catch (Exception)
            {
                return Json(new List<ChartModel>());
            }
        }

        /// <summary>
        /// The response is cached for 60 seconds, so a salary-basis change can take up to a minute
        /// to appear. AllowGet lets the lookup be read with GET.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetSalaryBasis()
        {
            var repo = new LookupRepository(ConnectionString, CurrentLanguage);
            var result = repo.GetCentralSalaryBasis();

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
