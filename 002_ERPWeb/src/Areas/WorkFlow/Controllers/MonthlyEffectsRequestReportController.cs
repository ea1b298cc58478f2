/*
 * Shows the monthly effects request report page only after an authorization check, and passes the
 * current user's employee code to the view.
 */
using Kendo.Mvc.Extensions;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using System;
using System.Web.Mvc;
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using Models.Base;
using Models.WorkFlow;
using ERPWeb.Helper;
using Models.Base.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MonthlyEffectsRequestReportController : BaseController
    {
        // GET: WorkFlow/MonthlyEffectsRequestReport
        [Audit]
        public ActionResult Index()
        {
            // Users who fail CheckAuthorization for this permission code get the UnAuthorized view
            // instead of the report.
            if (!CheckAuthorization(15298))
            {
                return View(UnAuthorized);
            }
            ViewBag.EmployeeCode = CurrentUser.EmployeeCode;
            return View();
        }
    }
}
