/*
 * Shows the inventory dashboard and, on POST, returns store transactions between two dates as
 * JSON, queried through InventoryDashboardRepository with the controller's connection string and
 * current language.
 */
using BLL.Common;
using ERPWeb.Controllers;
using Models.Common;
using Models.Dashboard;
using Models.ERP.INV;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class InventoryDashboardController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            return View();
        }
        [HttpPost]
        public ActionResult GetStoreTransaction(DateTime fromDate, DateTime toDate)
        {
            DashboardModelSearch searchModel = new DashboardModelSearch();
            searchModel.FromDate = fromDate;
            searchModel.ToDate = toDate;
            // A new repository is created per request, so nothing is cached between calls.
            InventoryDashboardRepository rep = new InventoryDashboardRepository(this.ConnectionString, this.CurrentLanguage);
            List<ActivityStoreSearchModel> model = rep.GetStoreTransaction(searchModel);
            // Json without AllowGet is enough here because the action only accepts POST.
            return Json(model);
        }
    }
}
