/*
 * Drives an item card report page. Index shows the search page, and GetReportParameters returns a
 * report's parameters for the search form. GetItemCardReportSerch turns the submitted criteria
 * into WHERE-clause text and looks up the report name, handing both to the SerchReport partial.
 * Each action first calls CheckAuthorization with the same privilege and returns the UnAuthorized
 * view when it fails. Report metadata comes from a ReportsRepository built per call with the
 * controller's connection string and language.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using Models.Common;
using Models.ERP.INV;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class ItemCardReportController : BaseController
    {

        public ActionResult Index()
        {
            // ViewBag.UserCode is set only on the authorized branch, so the view can rely on it
            // only after the check passes.
            if (!base.CheckAuthorization(14201))
                return View(UnAuthorized);
            else
                ViewBag.UserCode = CurrentUser.UserCode;
            return View();
        }
        public ActionResult GetReportParameters(int? reportCode)
        {
            if (!base.CheckAuthorization(14201))
                return View(UnAuthorized);
            ReportsRepository rep = new ReportsRepository(this.ConnectionString, this.CurrentLanguage);

            // A null reportCode becomes 0 through GetValueOrDefault, so the repository is queried
            // for code 0 instead of the request being rejected.
            List<ParameterModel> model = rep.GetAllReportParameters(reportCode.GetValueOrDefault());
            return PartialView("_ReportSearch", model);
        }
        public ActionResult GetItemCardReportSerch(SerchItemCardReportModel serchItemCardReport)
        {
            if (!base.CheckAuthorization(14201))
                return View(UnAuthorized);
            StringBuilder filter = new StringBuilder();
            // "where 1=1" is always true, which lets every optional condition below start with
            // "And" whichever ones are present. With no criteria, the filter is only this line.
            filter.AppendLine("where 1=1");
            // Each From/To pair makes an inclusive range whose ends can be left open
            // independently. Dates are written quoted in yyyy-MM-dd form, while the codes below go
            // in unquoted as numbers.
            if (serchItemCardReport.FromTransactionDate != null)
                filter.AppendLine("And  Inv.StoreTransactionMaster.TransactionDate >= '" + serchItemCardReport.FromTransactionDate.GetValueOrDefault().ToString("yyyy-MM-dd") + "'");

            if (serchItemCardReport.ToTransactionDate != null)
                filter.AppendLine("And  Inv.StoreTransactionMaster.TransactionDate <= '" + serchItemCardReport.ToTransactionDate.GetValueOrDefault().ToString("yyyy-MM-dd") + "'");

            if (serchItemCardReport.FromTransactionStoreCode != null)
                filter.AppendLine($"And  Inv.StoreTransactionMaster.TransactionStoreCode >= {serchItemCardReport.FromTransactionStoreCode}");

            if (serchItemCardReport.ToTransactionStoreCode != null)
                filter.AppendLine($"And  Inv.StoreTransactionMaster.TransactionStoreCode <= {serchItemCardReport.ToTransactionStoreCode}");

            if (serchItemCardReport.FromSupplierCode != null)
                filter.AppendLine($"And  Inv.StoreTransactionMaster.SupplierCode >= {serchItemCardReport.FromSupplierCode}");

            if (serchItemCardReport.ToSupplierCode != null)
                filter.AppendLine($"And  Inv.StoreTransactionMaster.SupplierCode <= {serchItemCardReport.ToSupplierCode}");

            // Item codes filter the detail rows, while store, supplier, type and group codes
            // filter the master, transaction type and item card tables named in each condition.
            if (serchItemCardReport.FromItemCode != null)
                filter.AppendLine($"And  Inv.StoreTransactionDetail.ItemCode >= {serchItemCardReport.FromItemCode}");

            if (serchItemCardReport.ToItemCode != null)
                filter.AppendLine($"And  Inv.StoreTransactionDetail.ItemCode <= {serchItemCardReport.ToItemCode}");

            if (serchItemCardReport.FromTransactionTypeCode != null)
                filter.AppendLine($"And  Inv.TransactionType.TransactionTypeCode >= {serchItemCardReport.FromTransactionTypeCode}");

            if (serchItemCardReport.ToTransactionTypeCode != null)
                filter.AppendLine($"And  Inv.TransactionType.TransactionTypeCode <= {serchItemCardReport.ToTransactionTypeCode}");

            if (serchItemCardReport.FromItemGroupCode != null)
                filter.AppendLine($"And  Inv.ItemCard.ItemGroupCode >= {serchItemCardReport.FromItemGroupCode}");

            if (serchItemCardReport.ToItemGroupCode != null)
                filter.AppendLine($"And  Inv.ItemCard.ItemGroupCode <= {serchItemCardReport.ToItemGroupCode}");

            ReportsRepository rep = new ReportsRepository(this.ConnectionString, this.CurrentLanguage);
            // A null SrchReportCode becomes 0, just as reportCode does in GetReportParameters.
            ReportsModel model = rep.GetById(serchItemCardReport.SrchReportCode.GetValueOrDefault());
            // The StringBuilder itself is stored in ViewBag, not a string, so the view gets the
            // text when it renders or calls ToString on it.
            ViewBag.Filter = filter;
            ViewBag.ReportName = model.ReportName;

            return PartialView("SerchReport");

        }
    }
}
