/*
 * Serves the general report search page and the parameter list that fills its search form for a
 * chosen report.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using Models.Common;
using Models.ERP.INV;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class ReportSearchController : BaseController
    {
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14194})]
        public ActionResult Index()
        {
            // Index is guarded twice, by the attribute and by CheckAuthorization with the same
            // privilege. A failed check returns UnAuthorized and leaves ViewBag.UserCode unset.
            if (!base.CheckAuthorization(14194))
                return View(UnAuthorized);
            else
                ViewBag.UserCode = CurrentUser.UserCode;
            return View();
        }
        public ActionResult GetReportParameters(int? reportCode)
        {
            ReportsRepository rep = new ReportsRepository(this.ConnectionString, this.CurrentLanguage);

            // A null reportCode becomes 0. The result renders in _ReportSearch, the same partial
            // name the item card report uses.
            List<ParameterModel> model = rep.GetAllReportParameters(reportCode.GetValueOrDefault());
            return PartialView("_ReportSearch", model);
        }
    }
}
