/*
 * Shows the daily attendance page for one branch and supplies its grid data. Index looks up the
 * branch by BranchCode to fill in BranchName, then renders the search model. DailyAttandance_Read
 * narrows the query to the current user's sections and employees before asking
 * DailyAttandanceRepository for the rows.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Controllers;
using Models.Base;
using BLL.ConsolidatedDashboard;
using Models.ConsolidatedDashboard;
using Models.ConsolidatedDashboard.Personnel;
using BLL.ConsolidatedDashboard.Personnel;
using Models.SSTWebClients;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class DailyAttandanceBranchController : BaseController
    {
        [Audit]
        public ActionResult Index(DailyAttandanceSearch search)
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.DailyAttandanceBranchPage))
                return View(UnAuthorized);

            // The branch is read from the application database (AppConnectionString) for the
            // current client. Its DCenterFolderName is what the page shows as the branch name.
            var bRepo = new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            BranchModel bModel = bRepo.GetById(search.BranchCode);

            // set Branch Name
            search.BranchName = bModel.DCenterFolderName;
          
            if (Request.IsAjaxRequest())
                return PartialView(search);

            return View(search);
        }
        public ActionResult DailyAttandance_Read([DataSourceRequest] DataSourceRequest request, DailyAttandanceSearch search)
        {            
            // Falls back to all of the user's sections only when the client sent none. For
            // example, sections 3 and 7 become "3,7".
            if (string.IsNullOrEmpty(search.SectionCodes))
                search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            // Always overwritten with the user's own employee list, whatever the request carried.
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            // Takes both the application and the client connection strings.
            var repo = new DailyAttandanceRepository(AppConnectionString,ConnectionString, ClientCode, CurrentLanguage);
            List<EmployeeDashboardModel> model = repo.GetDailyAttandanceEmployees(search);
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        

    }
}
