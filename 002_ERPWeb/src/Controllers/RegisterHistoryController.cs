/*
 * Shows the login history to users holding the RegisterHistory privilege, through a page and two
 * grid read actions backed by SecurityLoginLogRepository.
 */
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class RegisterHistoryController : BaseController
    {
        // GET: RegisterHistory
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.RegisterHistory })]
        public ActionResult Index()
        {
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.RegisterHistory })]
        public ActionResult RegisterHistory_Read([DataSourceRequest] DataSourceRequest request, AuditActionModel search, QuickSearchModel quickSearch)
        {
            var repository = new SecurityLoginLogRepository(ConnectionString, CurrentLanguage);
            // The grid request is turned into a paging request, so the repository does the paging
            // and searching and the result is converted back into a grid result.
            var result = repository.GetAllSecurityLoginLog(search, quickSearch.IsQuickSearch, quickSearch.SrchQuickSearch, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.RegisterHistory })]
        public ActionResult RegisterHistoryLastLogin_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel quickSearch)
        {
            var repository = new SecurityLoginLogRepository(ConnectionString, CurrentLanguage);
            // Last-login rows come back unpaged, and ToDataSourceResult pages and sorts them in
            // memory.
            var result = repository.RegisterHistoryLastLogin(quickSearch.IsQuickSearch, quickSearch.SrchQuickSearch);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
