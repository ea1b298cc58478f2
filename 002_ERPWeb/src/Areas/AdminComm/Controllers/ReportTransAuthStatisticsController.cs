/*
 * Produces a per-authority transaction statistics report as an Excel workbook. Index checks access
 * and seeds the view with the current half-year and the user's location. The page then calls
 * WriteDataToExcel with comma-separated authority and location codes, a year and a month range.
 * WriteDataToExcel turns these into integer lists and a date span, asks
 * TransactionAuthoritiesReportRepository for the rows, and hands them to ExportExcel. ExportExcel
 * lays out the title, date row, header, one row per authority and a totals row with ClosedXML. It
 * saves the workbook to a per-user temporary folder, reads the bytes back and deletes the file, so
 * the workbook reaches the client only inside the JSON reply.
 */
namespace ERPWeb.Areas.AdminComm.Controllers
{
    using ERPWeb.Controllers;
    using ERPWeb.Helper;
    using global::Models.AdminComm;
    using global::Models.AdminComm.Resources;
    using global::Models.Base;
    using BLL.AdminComm;
    using BLL.Base;
    using ClosedXML.Excel;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web.Http;
    using System.Web.Mvc;
    public class ReportTransAuthStatisticsController : BaseController
    {
        [Audit]
        [System.Web.Http.HttpGet]
        public ActionResult Index()
        {
            // Access is refused unless the user holds authority 2217; WriteDataToExcel repeats the
            // same check because it is a separate GET action.
            if (!CheckAuthorization(2217))
                return View(UnAuthorized);
            // The default period is the half-year that contains the client's local date, either
            // months 1–6 or 7–12; for a client month of 8, FromMonth is 7 and ToMonth is 12.
            var now = GetClientDateTime(DateTime.UtcNow);
            if (now.Month > 6) // second term
            {
                ViewBag.FromMonth = 7;
                ViewBag.ToMonth = 12;
            }
            else // first term
            {
                ViewBag.FromMonth = 1;
                ViewBag.ToMonth = 6;
            }
            ViewBag.Year = now.Year;
            // Pre-selects the signed-in user's location in the view.
            ViewBag.LocationCode = CurrentUser.LocationCode;

            return View();
        }

        [System.Web.Http.HttpGet]
        public ActionResult WriteDataToExcel(string authoritiesCodes, string pYear, string fromMonth, string toMonth, string locationCodes)
        {
            if (!CheckAuthorization(2217))
                return View(UnAuthorized);

            // Codes arrive as a comma-separated string. The loop stops one short of the array
            // length, so the piece after the final comma is never parsed: "3,5," gives [3, 5].
            // Every other piece must be an integer, or Convert.ToInt32 throws.
            var authoritiesCOdesList = authoritiesCodes.Split(',');
            List<int> codesList = new List<int>();
            for(int i=0; i<authoritiesCOdesList.Length-1;i++)
            {
                codesList.Add(Convert.ToInt32(authoritiesCOdesList[i]));
            }

            // Location codes are parsed the same way, and the piece after the last comma is
            // dropped.
            string[] locationscodesLists = locationCodes.Split(',');
            List<int> locationList = new List<int>();
            for (int i = 0; i < locationscodesLists.Length - 1; i++)
            {
                locationList.Add(Convert.ToInt32(locationscodesLists[i]));
            }


            // The range runs from day 1 of fromMonth to the last day of toMonth in pYear.
            // DaysInMonth supplies that last day, for example 29 for month 2 of a leap year, so
            // months 7 to 12 give 1 July to 31 December.
            DateTime fromDate = new DateTime(Convert.ToInt32(pYear), Convert.ToInt32(fromMonth), 1);

            var daysMonthOfmonth = DateTime.DaysInMonth(Convert.ToInt32(pYear), Convert.ToInt32(toMonth));

            var toDate = new DateTime(Convert.ToInt32(pYear), Convert.ToInt32(toMonth), daysMonthOfmonth);


            var transactionAuthoritiesReportRepository = new TransactionAuthoritiesReportRepository(ConnectionString, CurrentLanguage);

            // SystemTables.Authorities is passed as the table identifier, together with the
            // location list, the date span and the authority codes.
            List<TransactionAuthoritiesReportModel> dataToDisplay = transactionAuthoritiesReportRepository.GetTransactionsStaticsReport(locationList,fromDate, toDate, codesList, (int)SystemTables.Authorities);

            var result = ExportExcel(dataToDisplay);

            string fileName = ReportInExelHederRes.TransactionAuthoritiesStatistics + ".xlsx";

            // The file is not streamed as a download: the workbook bytes and the localized .xlsx
            // name go back inside a JSON object, which is allowed on GET.
            return Json(new { FileName = fileName, FileContents = result }, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Builds the sheet and returns it as bytes. The date row takes DateFrom and DateTo from
        /// the first row of the list; with an empty list those cells show only their labels.
        /// </summary>
        public byte[] ExportExcel(List<TransactionAuthoritiesReportModel> viewModel)
        {
            TransactionAuthoritiesReportModel viwWithMinDateFrom = viewModel.FirstOrDefault();
            string fileName = ReportInExelHederRes.TransactionAuthoritiesStatistics + ".xlsx";
            // The file is staged under the branch's temporary archive folder plus a folder named
            // for the current user, and that folder is created on first use.
            string path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string outputPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), fileName);

            // Arabic output is mirrored: the workbook reads right-to-left and table cells align
            // right, while every other language aligns left.
            var left_t = CurrentLanguage == Languages.Arabic ? XLAlignmentHorizontalValues.Right : XLAlignmentHorizontalValues.Left;

            //Create the workbook
            var wb = new XLWorkbook();
            wb.RightToLeft = CurrentLanguage == Languages.Arabic;
            // Add a worksheet
            var ws = wb.Worksheets.Add(ReportInExelHederRes.Report);

            //Sheet title
            ws.Cell("B1").Value = ReportInExelHederRes.TransactionAuthoritiesStatistics;
            ws.Cell("B1").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            ws.Range("B1:D1").Row(1).Merge();
            ws.Cell("B1").Style.Font.Underline = XLFontUnderlineValues.Double;
            ws.Cell("B1").Style.Font.FontSize = 18;
            ws.Cell("B1").Style.Fill.SetBackgroundColor(XLColor.LightGray);
            ws.Cell("B1").Comment.Style.Size.SetHeight(20);

            //Date From
            ws.Cells("B2").Value = ReportInExelHederRes.from + " " + (viwWithMinDateFrom == null ? "" : viwWithMinDateFrom.DateFrom.ToString("dddd, dd MMMM yyyy"));
            ws.Cells("B2").Style.Font.FontSize = 14;
            ws.Cell("B2").Comment.Style.Size.SetHeight(20);
            ws.Cell("B2").Style.Fill.SetBackgroundColor(XLColor.LightGray);

            //Date To
            ws.Cells("D2").Value = ReportInExelHederRes.To + " " + (viwWithMinDateFrom == null ? "" : viwWithMinDateFrom.DateTo.ToString("dddd, dd MMMM yyyy"));
            ws.Cells("D2").Style.Font.FontSize = 14;
            ws.Cell("D2").Style.Fill.SetBackgroundColor(XLColor.LightGray);

            //Table Headers
            ws.Cells("I3").Value = ReportInExelHederRes.TransactionsFinishedPercentage;
            ws.Cells("H3").Value = ReportInExelHederRes.TransactionsAverage;
            ws.Cells("G3").Value = ReportInExelHederRes.OutTransactionPending;
            ws.Cells("F3").Value = ReportInExelHederRes.OutTransactionFinished;
            ws.Cells("E3").Value = ReportInExelHederRes.OutgoingTransaction;
            ws.Cells("D3").Value = ReportInExelHederRes.InTransactionPending;
            ws.Cells("C3").Value = ReportInExelHederRes.InTransactionFinished;
            ws.Cells("B3").Value = ReportInExelHederRes.IncomingTransaction;
            ws.Cells("A3").Value = ReportInExelHederRes.AuthorityName;
            var tHeard = ws.Range(ws.Cell("A3").Address, ws.Cell("I3").Address);
            tHeard.Style.Alignment.SetHorizontal(left_t);
            tHeard.Style.Fill.BackgroundColor = XLColor.Gray;
            tHeard.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            ws.Row(3).Style.Font.FontSize = 14;
            // count tracks the sheet row. Row 3 holds the header, so the first authority lands on
            // row 4.
            int count = 3;
            foreach (var r in viewModel)
            {
                count++;
                double finishedTransactions = Convert.ToDouble(r.TransactionsFinishedCount + r.TransactionsExportFinishedCount);
                double allTransactions = Convert.ToDouble(r.TransactionsCount + r.TransactionsExportCount);
                double finishedPercentage = (finishedTransactions / allTransactions) * 100;
                ws.Cells("I" + count).Value = Math.Round(finishedPercentage, 2) + "  %";
                // Column H takes TransactionsPercentage from the repository unchanged.
                ws.Cells("H" + count).Value = r.TransactionsPercentage;
                ws.Cells("G" + count).Value = r.TransactionsExportCount - r.TransactionsExportFinishedCount;
                ws.Cells("F" + count).Value = r.TransactionsExportFinishedCount;
                ws.Cells("E" + count).Value = r.TransactionsExportCount;
                ws.Cells("D" + count).Value = r.TransactionsCount - r.TransactionsFinishedCount;
                ws.Cells("C" + count).Value = r.TransactionsFinishedCount;
                ws.Cells("B" + count).Value = r.TransactionsCount;
                ws.Cells("A" + count).Value = r.AuthorityName;
                var rowRang = ws.Range(ws.Cell("A" + count).Address, ws.Cell("I" + count).Address);
                rowRang.Style.Alignment.SetHorizontal(left_t);
            }
            // Totals go on the row after the last data row. With two authorities, data fills rows
            // 4–5, and the totals on row 6 sum rows 4 to 5.
            count = count + 1;
            //total

            ws.Cells("G" + count).Value = ws.Evaluate("=SUM(G4:G" + (count - 1) + ")");
            ws.Cells("F" + count).Value = ws.Evaluate("=SUM(F4:F" + (count - 1) + ")");
            ws.Cells("E" + count).Value = ws.Evaluate("=SUM(E4:E" + (count - 1) + ")");
            ws.Cells("D" + count).Value = ws.Evaluate("=SUM(D4:D" + (count - 1) + ")");
            ws.Cells("C" + count).Value = ws.Evaluate("=SUM(C4:C" + (count - 1) + ")");
            ws.Cells("B" + count).Value = ws.Evaluate("=SUM(B4:B" + (count - 1) + ")");
            ws.Cells("A" + count).Value = ReportInExelHederRes.Total;
            ws.Cell("A" + count).Comment.Style.Size.SetHeight(20);

            ws.Row(count).Style.Font.FontSize = 14;
            var tFooter = ws.Range(ws.Cell("A" + count).Address, ws.Cell("I" + count).Address);
            tFooter.Style.Alignment.SetHorizontal(left_t);
            tFooter.Style.Fill.BackgroundColor = XLColor.Gray;
            tFooter.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            // Widths are fitted after all rows exist, so the longest value in each column is
            // measured, including the totals.
            ws.Columns("A").AdjustToContents();
            ws.Columns("B").AdjustToContents();
            ws.Columns("C").AdjustToContents();
            ws.Columns("D").AdjustToContents();
            ws.Columns("E").AdjustToContents();
            ws.Columns("F").AdjustToContents();
            ws.Columns("G").AdjustToContents();
            ws.Columns("H").AdjustToContents();
            ws.Columns("I").AdjustToContents();


            // Saving, reading and deleting happen in that order. The file is removed before the
            // method returns, so only the returned bytes remain.
            wb.SaveAs(outputPath);
            byte[] result = System.IO.File.ReadAllBytes(outputPath);
            System.IO.File.Delete(outputPath);
            return result;
        }
    }
}
