using System;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.Common;
using ERPWeb.Controllers;
using ERPWeb.Filters;
using Models.EmployeeProfile;
using Models.Personal;
using BLL.Common;
using BLL.Personal;
using BLL.Base;
using Models.LocalResources;
using Models.Base;
using Models.Logging;
using BLL.Logging;
using ERPWeb.Helper;
using LanraVia.Integration.BLL.DashBoard;
using NotificationService;
using Models.Appraisal;
using BLL.Appraisal;
using NotificationService.Appraisal.BLL;
using Models.Appraisal.Resources;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class EmployeeEvaluationStatusReportController : BaseController
    {
        // GET: Appraisal/AppraisalStatusReport
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(10076))
            {
                return View(UnAuthorized);
            }

            return View();
        }
    }
}
