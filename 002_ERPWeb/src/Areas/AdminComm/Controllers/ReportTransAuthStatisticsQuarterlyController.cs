/*
 * Serves a three-month statistics report on transaction authorities as a downloadable Excel
 * workbook. Index checks the permission and gives the view the client's current year and the
 * user's location code as defaults. WriteDataToExcel repeats that check, parses the
 * comma-separated authority, location and month selections into integer lists, and asks
 * TransactionAuthoritiesReportRepository for one row per authority. ExportExcel lays those rows
 * out under a title, a year line and a month header, adds a totals line, and writes the workbook
 * to a per-user temporary folder. It then reads the file back as bytes and deletes it, and the
 * bytes go back inside a JSON object with the file name.
 */
using BLL.AdminComm;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;

using ClosedXML;
using ClosedXML.Excel;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class ReportTransAuthStatisticsQuarterlyController : BaseController
    {
        [Audit]
        [HttpGet]
        public ActionResult Index()
        {
            // The permission check runs before anything else, so an unauthorized caller gets the
            // UnAuthorized view and nothing is put in ViewBag.
            if (!CheckAuthorization(2130))
            {
                return View(UnAuthorized);
            }

            // The default year comes from GetClientDateTime applied to the current UTC time, not
            // from the raw UTC value.
            DateTime CDT = GetClientDateTime(DateTime.UtcNow);
            ViewBag.Year = CDT.Year;
            ViewBag.LocationCode = CurrentUser.LocationCode;
            return View();
        }

        [HttpGet]
        public ActionResult WriteDataToExcel(string authoritiesCodes, string pYear, string locationCodes, string months)
        {
            // The check is repeated because this GET action can be requested directly without
            // passing through Index.
            if (!CheckAuthorization(2130))
            {
                return View(UnAuthorized);
            }
            // Each list parameter is expected to end with a comma: the loop stops one piece short
            // of the split result, so "12,15," yields [12, 15] and the empty last piece is never
            // converted. A non-numeric piece makes Convert.ToInt32 throw.
            string[] acIDs = authoritiesCodes.Split(',');
            List<int> transAuthIDs = new List<int>();
            for (int i = 0; i < acIDs.Length - 1; i++)
            {
                transAuthIDs.Add(Convert.ToInt32(acIDs[i]));
            }

            string[] lIDs = locationCodes.Split(',');
            List<int> locCodes = new List<int>();
            for (int i = 0; i < lIDs.Length - 1; i++)
            {
                locCodes.Add(Convert.ToInt32(lIDs[i]));
            }

            string[] smToProcess = months.Split(',');
            List<int> sugMavoToProcess = new List<int>();
            for (int i = 0; i < smToProcess.Length - 1; i++)
            {
                sugMavoToProcess.Add(Convert.ToInt32(smToProcess[i]));
            }
            // Months are sorted ascending before the query, so "9,7,8," reaches the repository as
            // [7, 8, 9] whatever order the client sent.
            sugMavoToProcess.Sort();

            TransactionAuthoritiesReportRepository dbTransAuthRepository = new TransactionAuthoritiesReportRepository(ConnectionString, CurrentLanguage);

            // pYear is converted here; a non-numeric year throws before any workbook is built.
            List<TransactionAuthoritiesMonthsReportModel> viewModel = dbTransAuthRepository.GetTransactionAuthStatisticsQuarterlyAndSemiAnnually(locCodes, Convert.ToInt32(pYear), transAuthIDs, sugMavoToProcess, (int)SystemTables.Authorities);

            byte[] bytes = ExportExcel(viewModel);

            string fileName = ReportInExelHederRes.TransactionAuthoritiesStatisticsQuarterly + ".xlsx";

            // AllowGet is required because MVC refuses to return JSON to a GET request without it.
            return Json(new { name = fileName, data = bytes }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the workbook on disk and returns its bytes. An empty list still produces the
        /// title, the header and a totals row.
        /// </summary>
        public byte[] ExportExcel(List<TransactionAuthoritiesMonthsReportModel> viewModel)
        {
            string excelFileName = ReportInExelHederRes.TransactionAuthoritiesStatisticsQuarterly + ".xlsx";

            // resFirst is null for an empty list, and the ?. and ?? below then leave the year and
            // the month headers blank instead of throwing.
            TransactionAuthoritiesMonthsReportModel resFirst = viewModel.FirstOrDefault();

            // The folder is created on demand so that SaveAs has a place to write.
            var folderPath = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            string excelFilePath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), excelFileName);

            // For Arabic the sheet is set right-to-left and cells are right-aligned; every other
            // language uses left alignment.
            XLAlignmentHorizontalValues horizontalAllignment = CurrentLanguage == Languages.Arabic ? XLAlignmentHorizontalValues.Right : XLAlignmentHorizontalValues.Left;

            IXLWorkbook wb = new XLWorkbook();
            wb.RightToLeft = CurrentLanguage == Languages.Arabic;

            IXLWorksheet sheet1 = wb.Worksheets.Add(ReportInExelHederRes.Report);


            sheet1.Cell("A1").Value = ReportInExelHederRes.TransactionAuthoritiesStatisticsQuarterly;
            sheet1.Cell("A1").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            sheet1.Range("A1:E1").Row(1).Merge();
            sheet1.Cell("A1").Style.Font.Underline = XLFontUnderlineValues.Double;
            sheet1.Cell("A1").Style.Font.FontSize = 18;
            sheet1.Cell("A1").Style.Fill.SetBackgroundColor(XLColor.LightGray);
            sheet1.Cell("A1").Comment.Style.Size.SetHeight(20);
            sheet1.Cell("B2").Value = ReportInExelHederRes.ForYear + " " + resFirst?.SrchYear.ToString();
            sheet1.Cell("B2").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            sheet1.Cell("B2").Comment.Style.Size.SetHeight(20);
            sheet1.Row(2).Style.Font.FontSize = 16;
            sheet1.Cell("B2").Style.Fill.SetBackgroundColor(XLColor.LightGray);
            sheet1.Row(3).Style.Font.FontSize = 14;
            sheet1.Cell("A3").Comment.Style.Size.SetHeight(20);

            // Columns are A authority name, B to D the three months, and E the average. The month
            // titles come from the first row only.
            sheet1.Cells("E3").Value = ReportInExelHederRes.AVG;
            sheet1.Cells("D3").Value = resFirst?.TransThirdMonthName ?? string.Empty;
            sheet1.Cells("C3").Value = resFirst?.TransSecondMonthName ?? string.Empty;
            sheet1.Cells("B3").Value = resFirst?.TransFirstMonthName ?? string.Empty;
            sheet1.Cells("A3").Value = ReportInExelHederRes.AuthorityName;

            var headerRange = sheet1.Range(sheet1.Cell("A3").Address, sheet1.Cell("E3").Address);
            headerRange.Style.Alignment.SetHorizontal(horizontalAllignment);
            headerRange.Style.Fill.BackgroundColor = XLColor.Gray; 
            headerRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            // Row holds the last row written. Data starts at row 4, under the header in row 3, so
            // with two authorities Row ends at 5.
            int Row = 3;
            foreach (var item in viewModel)
            {
                Row++;
                //Add values to each row of the excel file
                sheet1.Cells("E" + Row.ToString()).Value = item.AVG;
                sheet1.Cells("D" + Row.ToString()).Value = item.TransThirdMonthCount;
                sheet1.Cells("C" + Row.ToString()).Value = item.TransSecondMonthCount;
                sheet1.Cells("B" + Row.ToString()).Value = item.TransFirstMonthCount;
                sheet1.Cells("A" + Row.ToString()).Value = item.AuthorityName;

                var detailsRange = sheet1.Range(sheet1.Cell("A" + Row.ToString()).Address, sheet1.Cell("N" + Row.ToString()).Address);
                detailsRange.Style.Alignment.SetHorizontal(horizontalAllignment);

            }

            int currentRow = Row + 1;
            // The totals go in the row after the last data row. Evaluate computes each sum now and
            // stores a plain value, not a live formula. The range starts at the text header in row
            // 3, which adds nothing: two authorities give SUM over rows 3 to 5 written into row 6,
            // and no authorities give 0. The average column is summed in the same way.
            sheet1.Cells("E" + currentRow.ToString()).Value = sheet1.Evaluate("=SUM(E3:E" + Row.ToString() + ")");
            sheet1.Cells("D" + currentRow.ToString()).Value = sheet1.Evaluate("=SUM(D3:D" + Row.ToString() + ")");
            sheet1.Cells("C" + currentRow.ToString()).Value = sheet1.Evaluate("=SUM(C3:C" + Row.ToString() + ")");
            sheet1.Cells("B" + currentRow.ToString()).Value = sheet1.Evaluate("=SUM(B3:B" + Row.ToString() + ")");
            sheet1.Cells("A" + currentRow.ToString()).Value = ReportInExelHederRes.Total;

            sheet1.Cell("A" + currentRow.ToString()).Comment.Style.Size.SetHeight(20);
            sheet1.Row(currentRow).Style.Font.FontSize = 14;

            var footerRng = sheet1.Range(sheet1.Cell("A" + currentRow.ToString()).Address, sheet1.Cell("E" + currentRow.ToString()).Address);
            footerRng.Style.Alignment.SetHorizontal(horizontalAllignment);
            footerRng.Style.Fill.BackgroundColor = XLColor.Gray;
            footerRng.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;


            // Columns are autofitted only after every value, including the totals, is in place.
            sheet1.Columns("A").AdjustToContents();
            sheet1.Columns("B").AdjustToContents();
            sheet1.Columns("C").AdjustToContents();
            sheet1.Columns("D").AdjustToContents();
            sheet1.Columns("E").AdjustToContents();

            // The file must be fully read back before it is deleted. The caller receives only the
            // bytes, and nothing is left on disk.
            wb.SaveAs(excelFilePath);
            byte[] fileData = System.IO.File.ReadAllBytes(excelFilePath);
            System.IO.File.Delete(excelFilePath);

            return fileData;
        }
    }
}
