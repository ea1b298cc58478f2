/*
 * Guards the consolidation report page and returns, as JSON, the academic request types that the
 * current user may view reports for.
 */
using ERPWeb.Controllers;
using Models.Common;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class ConsolidationReportController : BaseController
    {
        public ActionResult Index()
        {
            // Access is granted if any one of these codes passes CheckAuthorization. The
            // UnAuthorized view is shown only when every check fails.
            if (!CheckAuthorization(15329) && !CheckAuthorization(15330) && !CheckAuthorization(15331) && !CheckAuthorization(15332) && !CheckAuthorization(15333) && !CheckAuthorization(15334) && !CheckAuthorization(15328) && !CheckAuthorization(15335) && !CheckAuthorization(15336))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        public JsonResult GetAcademicRequestHaveReportViewPrivilege()
        {
            // Builds the repository directly from the connection string and current language, then
            // filters request types by the current user's privileges.
            BLL.WorkFlow.RequestTypeRepository rep = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var res = rep.GetAcademicRequestHaveReportViewPrivilege(CurrentUser.UserPrivileges);
            return Json(res, JsonRequestBehavior.AllowGet);

        }
    }
}
