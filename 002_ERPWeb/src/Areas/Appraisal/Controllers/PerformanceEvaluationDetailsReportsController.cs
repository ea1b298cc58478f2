/*
 * Opens the performance-evaluation details report page for users holding that privilege and shows
 * the unauthorized view to everyone else; it has no data actions of its own.
 */
using Models.Appraisal;
using Models.Attendance;
using Models.Base;
using Models.Common;
using Models.ERP;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class PerformanceEvaluationDetailsReportsController : ERPWeb.Controllers.BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.PerformanceEvaluationDetails))
                return View(UnAuthorized);
            return View();
        }
    }
}
