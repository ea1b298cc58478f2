/*
 * Serves one index page gated by a CheckAuthorization call, and renders the view named by
 * UnAuthorized instead whenever that check fails.
 */
using System;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Models;
using Models.Base;
using Models.Common;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class CompensationAllowanceReportController : BaseController
    {
        // GET: WorkFlow/CompensationAllowanceReport
        public ActionResult Index()
        {
            if (!CheckAuthorization(15300))
            {
                return View(UnAuthorized);
            }
            return View();
        }
    }
}
