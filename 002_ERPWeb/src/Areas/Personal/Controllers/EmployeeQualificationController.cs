/*
 * Lists employees holding a given qualification. Index checks authorization and puts the
 * qualification code in ViewBag for the view. The grid then calls GetEmployeeQualifications_Read,
 * which checks the same authorization, asks QualificationRepository for that code alone, and lets
 * Kendo page, sort and filter the result.
 */
using BLL.Personal;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Dashboard;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    using Models = global::Models;
    public class EmployeeQualificationController : BaseController
    {
        [Audit]
        public ActionResult Index(int qualificationCode)
        {
            if (!CheckAuthorization(7045))
            {
                return View(UnAuthorized);
            }

            // Stored as a string, so the view reads it back as text.
            ViewBag.qualificationCode = qualificationCode.ToString();
            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }
            return View();
        }
        public ActionResult GetEmployeeQualifications_Read(
            [DataSourceRequest] DataSourceRequest request, int qualificationCode)
        {
            if (!CheckAuthorization(7045))
            {
                return View(UnAuthorized);
            }

            // Only the qualification code filters this query; the current user's employees are not
            // passed.
            BLL.Dashboard.Personnel.QualificationRepository repo = new BLL.Dashboard.Personnel.QualificationRepository(ConnectionString, CurrentLanguage);
            List<Models.Dashboard.Personnel.EmployeeDashboardModel> data = repo.GetQualifications(qualificationCode);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
