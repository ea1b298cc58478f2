/*
 * Serves the page for monthly per-authority transaction statistics and exports those statistics as
 * an Excel file. Index checks permission 2218 and gives the view the client's current year and the
 * user's location. WriteDataToExcel parses comma lists of authority and location codes, asks the
 * repository for per-month counts for the chosen year and passes the rows to ExportExcel.
 * ExportExcel builds the workbook, saves it in a per-user temp folder, reads the bytes back and
 * deletes the file. The action then returns the file name and bytes as JSON.
 */
using BLL.AdminComm;
using BLL.Common;
using ClosedXML.Excel;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using ERPWeb.Controllers;
using ERPWeb.Helper;

namespace ERPWeb.Areas.AdminComm.Controllers
{
	public class ReportTransAuthMonthsStatisticsController : BaseController
	{
		[Audit()]
		[HttpGet]
		public ActionResult Index()
		{
			// Both actions check the same permission code 2218, so a user who may open the page
			// may also export; anyone else gets the UnAuthorized view instead of data.
			if (!CheckAuthorization(2218))
				return View(UnAuthorized);
			// The year comes from the client-adjusted time rather than raw UTC, so near New Year
			// it follows the user's calendar.
			DateTime currentDateTime = GetClientDateTime(DateTime.UtcNow);
			ViewBag.Year = currentDateTime.Year;
			ViewBag.LocationCode = CurrentUser.LocationCode;
			return View();
		}

		[HttpGet]
		public ActionResult WriteDataToExcel(string authoritiesCodes, string pYear, string locationCodes)
		{
			if (!CheckAuthorization(2218))
				return View(UnAuthorized);
			
			string[] authoritiesArr= authoritiesCodes.Split(',');
			List<int> authorityCodes = new List<int>();
			// The loop stops one element short, so the list must end with a comma: "3,7," splits
			// into "3", "7" and "" and yields 3 and 7. A non-numeric element makes Convert.ToInt32
			// throw FormatException.
			for (int i = 0; i < authoritiesArr.Length - 1; i++)
			{
				authorityCodes.Add(Convert.ToInt32(authoritiesArr[i]));
			}
			// Locations use the same trailing-comma format as the authority codes above.
			string[] userLocations = locationCodes.Split(',');
			List<int> intLocations = new List<int>();
			for (int i = 0; i < userLocations.Length - 1; i++)
			{
				intLocations.Add(Convert.ToInt32(userLocations[i]));
			}
			
			TransactionAuthoritiesReportRepository _repo = new TransactionAuthoritiesReportRepository(ConnectionString, CurrentLanguage);
			// A null pYear becomes 0 through Convert.ToInt32, and non-numeric text throws. The
			// Authorities table id is passed as an int.
			List <TransactionAuthoritiesMonthsReportModel> transData = _repo.GetTransactionAuthStatisticsPerMonth(intLocations, Convert.ToInt32(pYear), authorityCodes, (int)SystemTables.Authorities);
			byte[] excelSheetBytes = ExportExcel(transData);
			string FileName = ReportInExelHederRes.TransactionAuthoritiesStatisticsByMonth + ".xlsx";
			// AllowGet is required because MVC refuses to return JSON to a GET request by default.
			return Json(new { FileName = FileName, FileContent = excelSheetBytes }, JsonRequestBehavior.AllowGet);
		}

		public byte[] ExportExcel(List <TransactionAuthoritiesMonthsReportModel> viewModel)
		{
			string exportfilename = ReportInExelHederRes.TransactionAuthoritiesStatisticsByMonth + ".xlsx";
			// The first row only supplies the year shown in the header. For an empty list
			// srchFilter is null, and the ?. operator leaves the year blank instead of throwing.
			TransactionAuthoritiesMonthsReportModel srchFilter =  viewModel.FirstOrDefault();

			// Each user gets a folder under the selected branch's temp archive folder. It is
			// created when missing so that SaveAs below has a directory to write into.
			var folder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
			if (!Directory.Exists(folder))
				Directory.CreateDirectory(folder);
			var FullexportPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), exportfilename);

			// Arabic output is right-aligned in a right-to-left workbook; every other language is
			// left-aligned.
			XLAlignmentHorizontalValues _alignment = CurrentLanguage == Languages.Arabic ? XLAlignmentHorizontalValues.Right : XLAlignmentHorizontalValues.Left;

			var wb = new XLWorkbook { RightToLeft = CurrentLanguage == Languages.Arabic };
			var ws = wb.Worksheets.Add(ReportInExelHederRes.Report);

			ws.Cell("B1").Value = ReportInExelHederRes.TransactionAuthoritiesStatisticsByMonth;
			ws.Cell("B1").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			// The title in B1 is merged across B1:J1 so it spans the month columns.
			ws.Range("B1:J1").Row(1).Merge();
			ws.Cell("B1").Style.Font.Underline = XLFontUnderlineValues.Double;
			ws.Cell("B1").Style.Font.FontSize = 18;
			ws.Cell("B1").Style.Fill.SetBackgroundColor(XLColor.LightGray);
			ws.Cell("B1").Comment.Style.Size.SetHeight(20);

			ws.Cell("F2").Value = ReportInExelHederRes.ForYear +" "+ srchFilter?.SrchYear;
			ws.Cell("F2").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			ws.Cell("F2").Comment.Style.Size.SetHeight(20);
			ws.Row(2).Style.Font.FontSize = 16;
			ws.Cell("F2").Style.Fill.SetBackgroundColor(XLColor.LightGray);
			ws.Row(3).Style.Font.FontSize = 14;
			ws.Cell("A3").Comment.Style.Size.SetHeight(20);
			// Row 3 is the header: column A holds the authority name, B to M hold January to
			// December in order, and N holds the average. Data rows must use the same column
			// order.
			ws.Cells("N3").Value = ReportInExelHederRes.AVG;
			ws.Cells("M3").Value = CommonRes.December;
			ws.Cells("L3").Value = CommonRes.November;
			ws.Cells("K3").Value = CommonRes.October;
			ws.Cells("J3").Value = CommonRes.September;
			ws.Cells("I3").Value = CommonRes.August;
			ws.Cells("H3").Value = CommonRes.July;
			ws.Cells("G3").Value = CommonRes.June;
			ws.Cells("F3").Value = CommonRes.May;
			ws.Cells("E3").Value = CommonRes.April;
			ws.Cells("D3").Value = CommonRes.March;
			ws.Cells("C3").Value = CommonRes.February;
			ws.Cells("B3").Value = CommonRes.January;
			ws.Cells("A3").Value = ReportInExelHederRes.AuthorityName;
			var range = ws.Range(ws.Cell("A3").Address, ws.Cell("N3").Address);
			range.Style.Alignment.SetHorizontal(_alignment);
			range.Style.Fill.BackgroundColor = XLColor.Gray;
			range.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

			// Counting starts at the header row, so the first item lands in row 4. After the loop,
			// row is the last data row, or still 3 if the list is empty.
			int row = 3;
			foreach (var item in viewModel)
			{

				row = row + 1;
				ws.Cells("N" + row.ToString()).Value = item.AVG;
				ws.Cells("M" + row.ToString()).Value = item.TransDecemberCount;
				ws.Cells("L" + row.ToString()).Value = item.TransNovemberCount;
				ws.Cells("K" + row.ToString()).Value = item.TransOctoberCount;
				ws.Cells("J" + row.ToString()).Value = item.TransSeptemberCount;
				ws.Cells("I" + row.ToString()).Value = item.TransAugustCount;
				ws.Cells("H" + row.ToString()).Value = item.TransJulyCount;
				ws.Cells("G" + row.ToString()).Value = item.TransJuneCount;
				ws.Cells("F" + row.ToString()).Value = item.TransMayCount;
				ws.Cells("E" + row.ToString()).Value = item.TransAprilCount;
				ws.Cells("D" + row.ToString()).Value = item.TransMarchCount;
				ws.Cells("C" + row.ToString()).Value = item.TransFebruaryCount;
				ws.Cells("B" + row.ToString()).Value = item.TransJanuaryCount;
				ws.Cells("A" + row.ToString()).Value = item.AuthorityName;
				var rng = ws.Range(ws.Cell("A" + row.ToString()).Address, ws.Cell("N" + row.ToString()).Address);
				rng.Style.Alignment.SetHorizontal(_alignment);
			}
			int totalRow = row + 1;
			// ws.Evaluate computes each sum now, so the cells store fixed numbers, not live
			// formulas. With two items in rows 4 and 5, totalRow is 6 and the sum covers N3:N5,
			// which starts at the header row. The averages in column N are summed like the counts.
			ws.Cells("N" + totalRow.ToString()).Value = ws.Evaluate("=SUM(N3:N" + row.ToString() + ")");
			ws.Cells("M" + totalRow.ToString()).Value = ws.Evaluate("=SUM(M3:M" + row.ToString() + ")");
			ws.Cells("L" + totalRow.ToString()).Value = ws.Evaluate("=SUM(L3:L" + row.ToString() + ")");
			ws.Cells("K" + totalRow.ToString()).Value = ws.Evaluate("=SUM(K3:K" + row.ToString() + ")");
			ws.Cells("J" + totalRow.ToString()).Value = ws.Evaluate("=SUM(J3:J" + row.ToString() + ")");
			ws.Cells("I" + totalRow.ToString()).Value = ws.Evaluate("=SUM(I3:I" + row.ToString() + ")");
			ws.Cells("H" + totalRow.ToString()).Value = ws.Evaluate("=SUM(H3:H" + row.ToString() + ")");
			ws.Cells("G" + totalRow.ToString()).Value = ws.Evaluate("=SUM(G3:G" + row.ToString() + ")");
			ws.Cells("F" + totalRow.ToString()).Value = ws.Evaluate("=SUM(F3:F" + row.ToString() + ")");
			ws.Cells("E" + totalRow.ToString()).Value = ws.Evaluate("=SUM(E3:E" + row.ToString() + ")");
			ws.Cells("D" + totalRow.ToString()).Value = ws.Evaluate("=SUM(D3:D" + row.ToString() + ")");
			ws.Cells("C" + totalRow.ToString()).Value = ws.Evaluate("=SUM(C3:C" + row.ToString() + ")");
			ws.Cells("B" + totalRow.ToString()).Value = ws.Evaluate("=SUM(B3:B" + row.ToString() + ")");
			ws.Cells("A" + totalRow.ToString()).Value = ReportInExelHederRes.Total;
			ws.Cell("A" + totalRow.ToString()).Comment.Style.Size.SetHeight(20);
			ws.Row(totalRow).Style.Font.FontSize = 14;
			var rngTotals = ws.Range(ws.Cell("A" + totalRow.ToString()).Address, ws.Cell("N" + totalRow.ToString()).Address);
			rngTotals.Style.Alignment.SetHorizontal(_alignment);
			rngTotals.Style.Fill.BackgroundColor = XLColor.Gray;
			rngTotals.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

			// Column widths are fitted only after every cell, including the totals, has been
			// written, so they match the final contents.
			ws.Columns("A").AdjustToContents();
			ws.Columns("B").AdjustToContents();
			ws.Columns("C").AdjustToContents();
			ws.Columns("D").AdjustToContents();
			ws.Columns("E").AdjustToContents();
			ws.Columns("F").AdjustToContents();
			ws.Columns("G").AdjustToContents();
			ws.Columns("H").AdjustToContents();
			ws.Columns("I").AdjustToContents();
			ws.Columns("J").AdjustToContents();
			ws.Columns("K").AdjustToContents();
			ws.Columns("L").AdjustToContents();
			ws.Columns("M").AdjustToContents();
			ws.Columns("N").AdjustToContents();

			// The workbook goes through a file on disk: it is saved, read back into memory and
			// deleted. The file name is the same on every export, so each call overwrites the
			// previous file in the user's folder.
			wb.SaveAs(FullexportPath);
			byte[] excelSheetBytes = System.IO.File.ReadAllBytes(FullexportPath);
			System.IO.File.Delete(FullexportPath);
			return excelSheetBytes;
		}
	}
}
