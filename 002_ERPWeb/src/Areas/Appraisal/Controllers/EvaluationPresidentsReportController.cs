/*
 * Guards one page: Index checks a single permission and returns its view only when the check
 * passes, otherwise the shared UnAuthorized view; the controller holds no state and performs no
 * data access.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.Common;
using ERPWeb.Controllers;
using Models.Personal;
using BLL.Common;
using BLL.Personal;
using BLL.Base;
using Models.Base;
using Models.Logging;
using BLL.Logging;
using ERPWeb.Helper;
using Models.Appraisal;
using BLL.Appraisal;
using Models.Appraisal.Resources;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class EvaluationPresidentsReportController : BaseController
    {
        // GET: Appraisal/EvaluationPresidentsReport
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(10045))
            {
                return View(UnAuthorized);
            }

            return View();
        }
    }
}
