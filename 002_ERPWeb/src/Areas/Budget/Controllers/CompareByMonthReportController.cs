/*
 * Returns the default view of the compare-by-month report page, with no data access.
 */
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using System;
using System.Web.Mvc;

namespace ERPWeb.Areas.Budget.Controllers
{
    public class CompareByMonthReportController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
