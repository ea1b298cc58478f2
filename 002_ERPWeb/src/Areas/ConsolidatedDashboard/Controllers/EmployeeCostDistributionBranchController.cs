/*
 * Shows one branch's employee cost distribution and serves its grid rows. Index resolves the
 * branch name and returns the search model to the view. The read action checks the same privilege
 * again, stamps the current country on the search, and passes it to
 * EmployeesCostDistributionRepository.
 */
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
using BLL.ConsolidatedDashboard.Payroll;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class EmployeeCostDistributionBranchController : BaseController
    {
        [Audit]
        public ActionResult Index(DashboardModelSearch search)
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.EmployeeCostDistributionBranchPage))
                return View(UnAuthorized);

            // The branch is looked up by BranchCode so its DCenterFolderName can be shown as the
            // branch name on the page.
            var bRepo = new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
           var bModel=bRepo.GetById(search.BranchCode);

            // set Branch Name
            search.BranchName = bModel.DCenterFolderName;          

            // AJAX requests get only the partial view, so the page can be loaded into an existing
            // container.
            if (Request.IsAjaxRequest())
                return PartialView(search);

            return View(search);
        }
        public ActionResult EmployeeCostDistributionBranch_Read([DataSourceRequest] DataSourceRequest request, DashboardModelSearch search)
        {
            // The grid endpoint is checked separately, so calling it directly still needs the page
            // privilege.
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.EmployeeCostDistributionBranchPage))
                return View(UnAuthorized);

            // The country always comes from the session's CurrentCountry and never from the
            // request.
            search.CountryCode = CurrentCountry;
            EmployeesCostDistributionRepository repo = new EmployeesCostDistributionRepository(AppConnectionString,ConnectionString, ClientCode, CurrentLanguage);
            List<EmployeeDashboardModel> model = repo.GetEmployeeCostDistributionDetails(search);
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

    }
}
