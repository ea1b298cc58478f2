/*
 * Backs the payroll dashboard. Index checks permission 7012, and a set of POST actions each return
 * chart data as JSON. Each action builds its filters from the current user: sections, employee
 * codes, full-option employee codes and, for cost distribution, locations. It then calls one BLL
 * repository and returns the result directly. Every action catches all exceptions and returns an
 * empty list of the matching model type, so the charts get empty data rather than an error. Only
 * the monthly loans action narrows a requested section list through GetUserSectionCodes. The
 * others pass all of the user's sections.
 */
using BLL.Dashboard.Payroll;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Dashboard;
using Models.Dashboard.Payroll;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class PayrollDashboardController : BaseController
    {
        // GET: Payroll/PayrollDashboard
        [Audit]
        public ActionResult Index()
        {
            // Only Index checks permission 7012. The POST data actions below do not call
            // CheckAuthorization.
            if (!CheckAuthorization(7012))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        /// <summary>
        /// A non-null drillDownFlag selects the repository overload that also takes fieldCode and
        /// code. Without it, the plain level-based overload is used.
        /// </summary>
        [HttpPost]
        public ActionResult GetEmployeesCostDistributionStatistics(int distributionLevel, int pYear, int? period, int? drillDownFlag, int? fieldCode, string code, bool isTotalSalary)
        {
            try
            {
                var repository = new BLL.Dashboard.Payroll.EmployeesCostDistributionRepository(ConnectionString, CurrentLanguage);
                var securityRepository = new BLL.Common.SecurityRepository(ConnectionString, CurrentLanguage);
                // Here the employee lists are loaded through SecurityRepository by user code,
                // while the other actions read them from CurrentUser.
                var employeeCode = string.Join(",", securityRepository.GetAllUserEmployees(CurrentUser.UserCode));
                var employeeCodeFullOption = string.Join(",", securityRepository.GetAllUserEmployeesFullOption(CurrentUser.UserCode));
                // The user's location codes are sent as one comma-separated string, for example
                // "L1,L2".
                var userLocationList = string.Join(",", CurrentUser.UserLocations.Select(x => x.LocationCode).ToList());
                // In the drill-down branch a missing fieldCode becomes 0 through
                // GetValueOrDefault.
                var data = drillDownFlag.HasValue
                   ? repository.GetEmployeesCostDistributionStatistics(employeeCodeFullOption, employeeCode, distributionLevel, CurrentUser.LocationCode, pYear, period, drillDownFlag.GetValueOrDefault(), fieldCode.GetValueOrDefault(), code, isTotalSalary, userLocationList)
                   : repository.GetEmployeesCostDistributionStatistics(employeeCodeFullOption, employeeCode, distributionLevel, CurrentUser.LocationCode, pYear, period, isTotalSalary, userLocationList);

                return Json(data);
            }
            catch (Exception ex)
            {
                return Json(new List<ChartModel>());
            }
        }

        [HttpPost]
        public ActionResult GetServiceChargeRates(int pYear)
        {
            try
            {
                var repository = new BLL.Dashboard.Payroll.ServiceChargeRatesRepository(ConnectionString, CurrentLanguage);
                var data = repository.GetServiceChargeRates(pYear);
                // Month names are filled in only when rows exist, so an empty year skips the month
                // lookup.
                if (data.Any())
                {
                    var monthList = CommonHelper.GetMonths();
                    foreach (var model in data)
                    {
                        // Single throws if a row's Period matches no month lookup code, or more
                        // than one. That exception is caught below and the whole result becomes an
                        // empty list.
                        model.MonthName = monthList.Single(p => p.LookupCode == model.Period).LookupName;
                    }
                }
                return Json(data);
            }
            catch (Exception ex)
            {
                return Json(new List<ServiceChargeRatesModel>());
            }
        }

        [HttpPost]
        public ActionResult GetEndOfService(int pYear)
        {
            try
            {
                // End of service filters by all user sections and employees, but sets no
                // full-option employee list.
                var searchModel = new DashboardModelSearch
                {
                    SectionCodes = string.Join(",", this.CurrentUser.UserSections),
                    Year = pYear,
                    EmployeeCodes = string.Join(",", this.CurrentUser.UserEmployees)
                };
                var repository = new BLL.Dashboard.Payroll.EmployeeEndOfServiceRepository(ConnectionString, CurrentLanguage);
                var data = repository.GetEmployeeEndOfService(searchModel);
                return Json(data);
            }
            catch (Exception ex)
            {
                return Json(new List<ChartModel>());
            }
        }

        [HttpPost]
        public ActionResult GetMonthlyLoansStatistics(int pYear, string sectionCodes)
        {
            try
            {
                var userSectionCodes = GetUserSectionCodes(sectionCodes);
                // Null means that none of the requested sections belong to the user, so the chart
                // gets no data.
                if (userSectionCodes == null)
                {
                    return Json(new List<ChartModel>());
                }
                var searchModel = new DashboardModelSearch
                {
                    SectionCodes = userSectionCodes,
                    Year = pYear,
                    EmployeeCodes = string.Join(",", this.CurrentUser.UserEmployees),
                    EmployeeCodesFullOption = string.Join(",", this.CurrentUser.UserEmployeesFullOption)
                };
                var repository = new BLL.Dashboard.Payroll.MonthlyLoansRepository(ConnectionString, CurrentLanguage);
                var data = repository.GetMonthlyLoansStatistics(searchModel);
                return Json(data);
            }
            catch (Exception ex)
            {
                return Json(new List<ChartModel>());
            }
        }

        [HttpPost]
        public ActionResult GetNewHiringEmployee(Int16 pYear)
        {
            try
            {
                var searchModel = new DashboardModelSearch
                {
                    SectionCodes = string.Join(",", this.CurrentUser.UserSections),
                    Year = pYear,
                    EmployeeCodes = string.Join(",", this.CurrentUser.UserEmployees),
                    EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption)
                };
                // Of the searches here, only the new hiring one sets CountryCode, using the
                // current country.
                searchModel.CountryCode = CurrentCountry;
                var repository = new BLL.Dashboard.Payroll.NewHiringEmployeeRepository(ConnectionString, CurrentLanguage);
                var data = repository.GetNewHiringEmployees(searchModel);
                return Json(data);
            }
            catch (Exception ex)
            {
                return Json(new List<EmployeeHiringResignationModel>());
            }
        }

        [HttpPost]
        public ActionResult GetEmployeeSalaryStatistics(int pYear, int pMonth)
        {
            try
            {
                // Salary statistics filter by year and month together with all of the user's
                // sections and employee lists.
                var searchModel = new DashboardModelSearch
                {
                    Year = pYear,
                    Month = pMonth,
                    SectionCodes = string.Join(",", CurrentUser.UserSections),
                    EmployeeCodes = string.Join(",", CurrentUser.UserEmployees),
                    EmployeeCodesFullOption = string.Join(",", this.CurrentUser.UserEmployeesFullOption)
                };
                var repository = new BLL.Dashboard.Payroll.EmployeeSalaryStatisticsRepository(ConnectionString, CurrentLanguage);
                var data = repository.GetEmployeeSalaryStatistics(searchModel);
                return Json(data);
            }
            catch (Exception ex)
            {
                return Json(new List<ChartModel>());
            }
        }

        [HttpPost]
        public ActionResult GetDepartmentPromotionStatistics(DateTime fromDate, DateTime toDate, List<string> promotionReasons)
        {
            try
            {
                var searchModel = new DashboardModelSearch
                {
                    FromDate = fromDate,
                    ToDate = toDate,
                    SectionCodes = string.Join(",", CurrentUser.UserSections),
                    EmployeeCodes = string.Join(",", this.CurrentUser.UserEmployees),
                    EmployeeCodesFullOption = string.Join(",", this.CurrentUser.UserEmployeesFullOption)
                };
                // When no reasons are posted, SrcPromotionReasons is left unset. A posted list
                // ["A","B"] becomes "A,B".
                if (promotionReasons != null)
                {
                    searchModel.SrcPromotionReasons = string.Join(",", promotionReasons);
                }

                // Promotion statistics use the same repository as salary statistics, but filter by
                // a date range instead of year and month.
                var repository = new BLL.Dashboard.Payroll.EmployeeSalaryStatisticsRepository(ConnectionString, CurrentLanguage);
                var data = repository.GetDepartmentPromotionStatistics(searchModel);
                return Json(data);
            }
            catch (Exception ex)
            {
                return Json(new List<ChartModel>());
            }
        }

        /// <summary>
        /// Applies the same narrowing as in NewHiringEmployeeController. An empty request returns
        /// all user sections. Otherwise it returns the requested codes the user owns, matched after
        /// trimming and ignoring case, or null when none match.
        /// </summary>
        private string GetUserSectionCodes(string requested)
        {
            if (string.IsNullOrEmpty(requested))
                return string.Join(",", CurrentUser.UserSections);
            var userSections = CurrentUser.UserSections.Select(s => Convert.ToString((object)s).Trim()).ToList();
            var permitted = requested.Split(',').Select(c => c.Trim()).Where(c => userSections.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
            return permitted.Count > 0 ? string.Join(",", permitted) : null;
        }

    }
}
