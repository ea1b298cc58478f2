/*
 * Serves the audit log screens. Index fills the view's lookups, Logging_Read pages audit records
 * for a Kendo grid from the logging database, and Details shows one record by its Guid, as a
 * partial view for Ajax calls.
 */
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Logging;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class LoggingController : BaseController
    {
        #region Index

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.View_Logging })]
        public ActionResult Index(int? notificationType)
        {
            SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
            ViewBag.SystemMenus = securityRepository.GetSystemMenusForSearch();
            ViewBag.AuditTypes = CommonHelper.GetAuditTypes();
            // Table names are loaded only when the current user code equals 1; for any other user
            // ViewBag.TableNames stays unset.
            if (CurrentUser.UserCode == 1)
            {
                ViewBag.TableNames = securityRepository.GetTableNames();
            }
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.View_Logging })]
        public ActionResult Logging_Read([DataSourceRequest] DataSourceRequest request, AuditDataSearch search)
        {
            var repo = new AuditingDataRepository(LoggingConnectionString, CurrentLanguage);

            // The Kendo request is turned into a paging request for GetLogs, and the paged result
            // is turned back into a DataSourceResult for the grid.
            var data = repo.GetLogs(search, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }


        public ActionResult Details(Guid id)
        {
            CommonPrivileges privilege = CommonPrivileges.View_Logging;
            // Authorization is checked here in the body, so an unauthorized user gets the
            // UnAuthorized view instead of the record.
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            var repo = new AuditingDataRepository(LoggingConnectionString, CurrentLanguage);
            var data = repo.GetLog(id);

            if (Request.IsAjaxRequest()) return PartialView(data);
            return View(data);
        }

        #endregion
    }
}
