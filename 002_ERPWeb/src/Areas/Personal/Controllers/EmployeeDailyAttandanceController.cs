/*
 * Shows the daily attendance dashboard. Index renders the page, as a partial view for AJAX
 * requests. DailyAttandance_Read feeds the grid: it fills the search with the current user's
 * sections and employees, queries DailyAttandanceRepository, and hands the list to Kendo for
 * paging, sorting and filtering. Both actions check the same authorization code.
 */
using AutoMapper;
using BLL.Personal;
using BLL.Dashboard.Personnel;
using ERPWeb.Helper;
using ERPWeb.Controllers;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Personnel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    using Models = global::Models;
    public class EmployeeDailyAttandanceController : BaseController
    {
        [Audit]
        public ActionResult Index(DailyAttandanceSearch model)
        {
            if (!CheckAuthorization(7003))
                return View(UnAuthorized);
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        public ActionResult DailyAttandance_Read([DataSourceRequest] DataSourceRequest request, DailyAttandanceSearch search)
        {
            if (!CheckAuthorization(7003))
                return View(UnAuthorized);
            // Sections sent by the caller are kept; only an empty value falls back to all of the
            // user's sections.
            if (string.IsNullOrEmpty(search.SectionCodes))
            {
                search.SectionCodes = String.Join(",", CurrentUser.UserSections);
            }
            // Employee lists always come from the current user, replacing any bound values.
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            search.EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption);
            DailyAttandanceRepository repo = new DailyAttandanceRepository(ConnectionString, CurrentLanguage);
            List<Models.Dashboard.Personnel.EmployeeDashboardModel> data = repo.GetDailyAttandanceEmployees(search);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
