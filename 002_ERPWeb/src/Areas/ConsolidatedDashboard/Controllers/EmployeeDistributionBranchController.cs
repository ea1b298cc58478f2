/*
 * Shows one branch's employee distribution, drilled down by division, department, section and
 * position. Unlike the sibling controllers, Index passes the filters through ViewBag instead of a
 * model. The read action later receives those values back and passes them, together with
 * CurrentCountry, to EmployeeDistributionRepository.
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
using BLL.ConsolidatedDashboard.Personnel;
using Models.ConsolidatedDashboard.Personnel;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class EmployeeDistributionBranchController : BaseController
    {
        [Audit]
        public ActionResult Index(DashboardModelSearch search)
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.EmployeeDistributionBranchPage))
                return View(UnAuthorized);

            var bRepo = new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            var bModel = bRepo.GetById(search.BranchCode);

            // The view gets these filter values only through ViewBag, so it must send them back in
            // its read request for the grid to stay filtered.
            ViewBag.BranchName = bModel.DCenterFolderName;
            ViewBag.BranchCode = search.BranchCode;
            ViewBag.DivisionCode = search.DivisionCode;
            ViewBag.DepartmentCode = search.DepartmentCode;
            ViewBag.SectionCode = search.SectionCode;
            ViewBag.PositionCode = search.PositionCode;

            // No model is passed to either view; everything the view needs is in ViewBag.
            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }
        public ActionResult EmployeeDistributionBranch_Read([DataSourceRequest] DataSourceRequest request, DashboardModelSearch search)
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.EmployeeDistributionBranchPage))
                return View(UnAuthorized);

            EmployeeDistributionRepository repo = new EmployeeDistributionRepository(AppConnectionString,ConnectionString, ClientCode, CurrentLanguage);
            // The filters are passed in the order the repository expects: branch, division,
            // department, section, position, then country.
            List<EmployeeDashboardModel> model = repo.GetEmployeeDistributionDetails(search.BranchCode, search.DivisionCode,
                search.DepartmentCode, search.SectionCode,
                search.PositionCode,CurrentCountry);
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

    }
}
