/*
 * Shows end-of-service details for a year and month and serves them to a Kendo grid. Index needs
 * the EmployeeEndOfService privilege and passes the year and month to the view through ViewBag.
 * The read narrows the requested sections to those the user owns and adds the user's employee
 * codes. It then queries EmployeeEndOfServiceRepository and pages the list in memory.
 */
using BLL.Dashboard.Payroll;
using ERPWeb.Controllers;
using ERPWeb.Models;
using global::Models.Dashboard;
using global::Models.Dashboard.Payroll;
using global::Models.Payroll;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using static Models.Base.Constants;
using global::Models.Common;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using BLL.Logging;
using global::Models.Base;


namespace ERPWeb.Areas.Payroll.Controllers
{
    public class EmployeeEndOfServiceController : BaseController
    {
        [Audit]
        public ActionResult Index(string year, string month)
        {
            if (!CheckAuthorization((int)DashboardPrivileges.EmployeeEndOfService))
                return View(UnAuthorized);

            // The values are kept as strings for the view to pass back when it calls the read
            // action.
            ViewBag.Year = year;
            ViewBag.Month = month;

            if (Request.IsAjaxRequest())
                return PartialView();

            return View();
        }


        public ActionResult EmployeeEndOfService_Read([DataSourceRequest] DataSourceRequest request, string sectionCode,
            int year, int month)
        {
            List<EmployeeEndOfServiceModel> result;
            try
            {
                // Only UserEmployees is sent as the employee filter; sections are limited by
                // GetUserSectionCodes.
                var search = new DashboardModelSearch
                {
                    Year = year,
                    Month = month,
                    SectionCodes = GetUserSectionCodes(sectionCode),
                    EmployeeCodes = string.Join(",", CurrentUser.UserEmployees),
                };

                EmployeeEndOfServiceRepository employeeEndOfSvcRepository = new EmployeeEndOfServiceRepository(ConnectionString, CurrentLanguage);
                result = employeeEndOfSvcRepository.GetEmployeeEndOfServiceDetails(search);
            }
            catch (Exception )
            {
                // Any failure while searching is swallowed and turned into an empty list, so the
                // grid shows no rows instead of an error.
                result = new List<EmployeeEndOfServiceModel>();
            }



            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the user's sections when none are requested; otherwise only requested codes the
        /// user owns. Example: with sections 3, 7 and 12, input "7, 9 ,12" is split and trimmed to
        /// "7", "9", "12" and yields "7,12". An empty input yields "3,7,12", and input with no
        /// owned codes yields an empty string. Matching is exact on text, so "07" does not match
        /// "7".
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
