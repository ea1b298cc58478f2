/*
 * Serves the overtime report page: Index checks that the current user is authorized for the
 * overtime report action, returns the unauthorized view if not, and otherwise renders the page
 * with the user's code in ViewBag.
 */
using BLL.Common;
using BLL.Personal;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class OverTimeReportController : ERPWeb.Controllers.BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(Const.ActionType.OverTimeReport))
            {
                return View(UnAuthorized);
            }
            ViewBag.UserCode = CurrentUser.UserCode;
            return View();
        }
    }
}
