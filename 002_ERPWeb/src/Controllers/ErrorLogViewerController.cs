/*
 * Serves the error log screen. Index puts every security user into ViewBag for the page.
 * ErrorLog_Read answers the grid's data requests: it applies Kendo's paging, sorting and filtering
 * to the full exception log and returns the result as JSON.
 */
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class ErrorLogViewerController : BaseController
    {
        #region Actions

        [Audit]
        public ActionResult Index()
        {
            var securityUserService = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            ViewBag.SecurityUsers = securityUserService.GetAll();
            return View();
        }

        public ActionResult ErrorLog_Read([DataSourceRequest] DataSourceRequest request)
        {
            var exceptionList = LogInterface.GetExceptionLog();
            return Json(exceptionList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
