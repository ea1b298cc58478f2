/*
 * Serves the system monitoring page and the grid data behind it, both gated by SSTPermissionAction
 * requiring the system monitoring view privilege. Index puts the system menus into ViewBag for the
 * search form. SystemMonitoring_Read returns pages of audit actions.
 */
namespace ERPWeb.Controllers
{
    using System;
    using System.Web.Mvc;

    using BLL.Common;
    using BLL.Logging;

    using global::Models.Base;
    using global::Models.Logging;

    using Kendo.Mvc.UI;

    /// <summary>
    /// Provides functionality for system monitoring.
    /// </summary>
    public class SystemMonitoringController : BaseController
    {
        /// <summary>
        /// System Monitoring View
        /// </summary>
        /// <returns>View</returns>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[]
            {
                (int)CommonPrivileges.Infrastructure_SystemMonitoring_View
            })]
        public ActionResult Index()
        {
            SecurityRepository repository = new SecurityRepository(ConnectionString, CurrentLanguage);
            // The menu list is read through the main connection string and exposed as
            // ViewBag.SystemMenus for the view's search filter.
            this.ViewBag.SystemMenus = repository.GetSystemMenusForSearch();

            return View();
        }

        /// <summary>
        /// Read SystemMonitoring.
        /// </summary>
        /// <param name="request">DataSourceRequest Object</param>
        /// <param name="search">search filter</param>
        /// <param name="quickSearch">search filter</param>
        /// <returns>Audit actions.</returns>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[]
            {
                (int)CommonPrivileges.Infrastructure_SystemMonitoring_View
            })]
        public ActionResult SystemMonitoring_Read([DataSourceRequest]DataSourceRequest request,
AuditActionModel search, QuickSearchModel quickSearch)
        {
            // Audit actions are read through LoggingConnectionString rather than ConnectionString,
            // the same logging connection SecurityGroupController passes to LogAsync.
            AuditingRepository repository = new AuditingRepository(LoggingConnectionString, CurrentLanguage);
            // The detailed filter model, the quick-search flag and its text go in as separate
            // arguments. The Kendo request is converted to a paging request, and the result is
            // converted back into a grid result.
            var paging = repository.GetAllAuditActions(
                search,
                quickSearch.IsQuickSearch,
                quickSearch.SrchQuickSearch,
                ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(paging), JsonRequestBehavior.AllowGet);
        }
    }
}
