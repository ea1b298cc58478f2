/*
 * Returns quick-query results as the _Data partial. The GET action renders the page, and the POST
 * action maps the posted query type to one repository query, which it runs over the selected
 * branches with the year, period and organisational filters.
 */
using BLL.ConsolidatedDashboard;
using ERPWeb.Controllers;
using Models.Base;
using Models.ConsolidatedDashboard;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class QuickQueryController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Index(int srchQuickQueryType, List<int> srchBranches, int pYear, int? period, string divisionCode, string departmentCode, string sectionCode)
        {
            // When no branches are posted, the partial is rendered with a null model and no query
            // runs.
            if (srchBranches == null)
                return PartialView("_Data", null);

            // The repository is built from AppConnectionString and ClientCode only, without the
            // ConnectionString that the personnel charts also pass.
            var repository = new QuickQueryRepository(AppConnectionString, ClientCode, CurrentLanguage);

            // The posted integer is cast straight to QuickQueryType, and a value matching no case
            // falls out of the switch to the null-model partial at the end. Each case passes a
            // different subset of filters. Only employee distribution, attendance and cost
            // distribution use the division, department and section codes. The contract, status
            // and total-salary queries omit the current country.
            switch ((QuickQueryType)srchQuickQueryType)
            {
                case QuickQueryType.EmployeeDistribution:
                    var EmployeeDistributionDataSourceResult = repository.GetEmployeeDistributionStatistics(srchBranches, divisionCode, departmentCode, sectionCode, CurrentCountry);

                    return PartialView("_Data", EmployeeDistributionDataSourceResult);
                case QuickQueryType.DailyAttandance:
                    var DailyAttandanceDataSourceResult = repository.GetDailyAttandance(srchBranches, divisionCode, departmentCode, sectionCode, pYear, period, CurrentCountry);

                    return PartialView("_Data", DailyAttandanceDataSourceResult);
                case QuickQueryType.EmployeesCostDistribution:
                    var EmployeesCostDistributionDataSourceResult = repository.GetEmployeesCostDistributionStatistics(srchBranches, divisionCode, departmentCode, sectionCode, pYear, period, CurrentCountry);

                    return PartialView("_Data", EmployeesCostDistributionDataSourceResult);
                case QuickQueryType.ServiceChargeRates:

                    var ServiceChargeRatesDataSourceResult = repository.GetServiceChargeRates(srchBranches, pYear, period, CurrentCountry);

                    return PartialView("_Data", ServiceChargeRatesDataSourceResult);
                case QuickQueryType.ContractEmployeeStatistics:

                    var contractEmployeeStatisticsDataSourceResult = repository.ContractEmployeeStatistics(srchBranches, pYear, period);

                    return PartialView("_Data", contractEmployeeStatisticsDataSourceResult);
                case QuickQueryType.EmployeeStatus:
                    var employeeStatusStatisticsDataSourceResult = repository.GetEmployeeStatusStatistics(srchBranches, pYear, period);
                    
                    return PartialView("_Data", employeeStatusStatisticsDataSourceResult);
                case QuickQueryType.EmployeeTotalSalaries:

                    var employeeMonthlyCostTotalSalariesDataSourceResult = repository.GetEmployeeMonthlyCostTotalSalaries(srchBranches, pYear, period);
                    
                    return PartialView("_Data", employeeMonthlyCostTotalSalariesDataSourceResult);

            }
            return PartialView("_Data", null);
        }
    }
}
