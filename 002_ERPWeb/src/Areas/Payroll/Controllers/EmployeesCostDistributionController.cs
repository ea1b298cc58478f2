/*
 * Serves the employee cost distribution page and the rows for its grid. Index checks permission
 * 7013, puts the incoming filters into ViewBag and returns a partial view for AJAX calls. The read
 * action first checks that the requested section belongs to the current user. It then asks the
 * repository for rows, limited to the user's full-option employee list. A denied section or any
 * exception both give an empty list, which Kendo then pages and sorts like real data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using BLL.Dashboard.Payroll;
using Models.Dashboard.Payroll;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class EmployeesCostDistributionController : BaseController
    {
        // GET: Payroll/EmployeesCostDistribution
        [Audit]
        public ActionResult Index(string departmentCode, string sectionCode, string year, string period, bool isTotalSalary)
        {
            // Without permission 7013 the UnAuthorized view is returned and no filters are stored.
            if (!CheckAuthorization(7013))
            {
                return View(UnAuthorized);
            }
            // The filters stay strings here. The read action takes year and period as numbers, so
            // model binding converts them on the later call.
            ViewBag.DepartmentCode = departmentCode;
            ViewBag.SectionCode = sectionCode;
            ViewBag.Year = year;
            ViewBag.Period = period;
            ViewBag.Period = period;
            ViewBag.IsTotalSalary = isTotalSalary;
            // AJAX callers get the view without its layout, so the page can be loaded into an
            // existing dashboard.
            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        public ActionResult EmployeesCostDistribution_Read([DataSourceRequest] DataSourceRequest request, string sectionCode, int year, int? period, bool isTotalSalary)
        {
            List<EmployeesCostDistributionModel> list;
            try
            {
                // A section the user does not own gives an empty grid, not an error. A null or
                // empty section code passes this check.
                if (!IsUserSection(sectionCode))
                {
                    list = new List<EmployeesCostDistributionModel>();
                }
                else
                {
                    var employeesCodes = CurrentUser.UserEmployeesFullOption;
                    var repository = new EmployeesCostDistributionRepository(ConnectionString, CurrentLanguage);
                    // A null period is passed on unchanged to the repository.
                    list = repository.GetEmployeesCostDistributionDetails(sectionCode, year, period, isTotalSalary, employeesCodes);
                }
            }
            catch (Exception ex)
            {
                // A failure in the repository shows up to the client exactly like a denied
                // section: an empty grid.
                list = new List<EmployeesCostDistributionModel>();
            }

            // ToDataSourceResult applies the grid's paging, sorting and filtering to the list in
            // memory.
            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        private bool IsUserSection(string sectionCode)
        {
            // An empty section code means no specific section, so it is allowed. Otherwise both
            // sides are trimmed and compared ignoring case, so " s01 " matches a user section
            // "S01".
            if (string.IsNullOrEmpty(sectionCode))
                return true;
            return CurrentUser.UserSections.Any(s => string.Equals(Convert.ToString((object)s).Trim(), sectionCode.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
