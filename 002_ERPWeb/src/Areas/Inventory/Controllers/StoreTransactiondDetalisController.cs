/*
 * Dashboard drill-down for store transactions. Index renders the page with the dashboard search
 * model, as a partial view for AJAX requests. The read action queries InventoryDashboardRepository
 * directly with the connection string. Excel_Export_Save returns a client-built Base64 file as a
 * download.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using BLL.Common;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Dashboard;
using Models.ERP.INV;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class StoreTransactiondDetalisController : BaseController
    {
        [Audit]
        public ActionResult Index(DashboardModelSearch model)
        {
            ViewBag.RequestTypeId = model.RequestTypeId;
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        public ActionResult GetStoreTransaction_Read([DataSourceRequest] DataSourceRequest request, DashboardModelSearch search)
        {
            InventoryDashboardRepository repository = new InventoryDashboardRepository(ConnectionString, CurrentLanguage);
            List<StoreTransactionMasterModel> lstMollestedHijriDate = repository.GetStoreTransactionDitalis(search);
            return Json(lstMollestedHijriDate.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult Excel_Export_Save(string contentType, string base64, string fileName)
        {
            // Convert.FromBase64String throws FormatException on malformed input; nosniff holds
            // the browser to the given content type.
            var fileContents = Convert.FromBase64String(base64);
            Response.AppendHeader("X-Content-Type-Options", "nosniff");
            // With no file name, a bare attachment disposition still makes the browser download
            // the file.
            if (string.IsNullOrEmpty(fileName))
            {
                Response.AppendHeader("Content-Disposition", "attachment");
                return File(fileContents, contentType);
            }
            return File(fileContents, contentType, fileName);
        }
    }
}
