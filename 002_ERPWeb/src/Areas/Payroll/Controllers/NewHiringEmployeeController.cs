/*
 * Serves detail grids of new hires or resignations for a year and month. Index checks permission
 * 7017 and passes year, month and type to the view through ViewBag. The read action narrows the
 * requested section codes to those the current user owns. If none remain, the grid is empty.
 * Otherwise it builds a DashboardModelSearch with comma-joined section, employee and full-option
 * employee codes. The type value picks which repository query runs. Any exception is swallowed and
 * gives an empty grid.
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
    public class NewHiringEmployeeController : BaseController
    {
        // GET: Payroll/NewHiringEmployee
        [Audit]
        public ActionResult Index(string year, string month, string type)
        {
            // Without permission 7017 the UnAuthorized view is returned before any ViewBag value
            // is set.
            if (!CheckAuthorization(7017))
            {
                return View(UnAuthorized);
            }
            ViewBag.Year = year;
            ViewBag.Month = month;
            ViewBag.Type = type;
            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        public ActionResult NewHiringEmployee_Read([DataSourceRequest] DataSourceRequest request, string sectionCode, int year, int month, string type)
        {
            List<NewHiringEmployeeModel> list;
            try
            {
                // A null result means none of the requested codes belong to the user. An empty
                // request returns all of the user's sections instead.
                var sectionCodes = GetUserSectionCodes(sectionCode);
                if (sectionCodes == null)
                {
                    list = new List<NewHiringEmployeeModel>();
                }
                else
                {
                    var searchModel = new global::Models.Dashboard.DashboardModelSearch
                    {
                        Year = year,
                        Month=month,
                        SectionCodes = sectionCodes,
                        EmployeeCodes = string.Join(",", this.CurrentUser.UserEmployees),
                        EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption)
                    };
                    var repository = new NewHiringEmployeeRepository(ConnectionString, CurrentLanguage);
                    // Only the exact string "1" selects new hires. Any other value, including null
                    // or "2", selects resignations.
                    list = (type == "1") ? repository.GetNewHiringEmployeeDetails(searchModel) : repository.GetResignationsEmployeeDetails(searchModel);
                }
            }
            catch (Exception ex)
            {
                // Exceptions produce an empty list, so the grid cannot tell an error apart from a
                // period with no rows.
                list = new List<NewHiringEmployeeModel>();
            }

            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Keeps only the requested codes found in the user's sections, trimmed and compared
        /// ignoring case. The requested spelling is kept. Example: requested "A1, b2,C9" with user
        /// sections "A1" and "B2" returns "A1,b2". If only "C9" were requested, it would return
        /// null.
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
