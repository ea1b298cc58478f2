/*
 * Serves the transaction tracking page and exports the filtered transactions as an Excel file.
 * Index checks permission 2219 and passes the user's location to the view. WriteDataToExcel turns
 * the query-string filters into a TransactionSearch, reads matching TransactionModel rows through
 * the branch application connection and passes them to ExportExcel. ExportExcel writes one sheet
 * row per transaction, colouring rows by status name, then saves the file in a per-user temp
 * folder, reads the bytes back and deletes it. The action returns the file name and bytes as JSON.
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
using System.Web.Mvc;
using ERPWeb.Controllers;
using ERPWeb.Helper;

namespace ERPWeb.Areas.AdminComm.Controllers
{
	public class ReportTransactionTrackingController : BaseController
	{
		public ReportTransactionTrackingController()
		{

		}

		[Audit()]
		[HttpGet]
		public ActionResult Index()
		{
			if (!CheckAuthorization(2219))
				return View(UnAuthorized);
			ViewBag.LocationCode = CurrentUser.LocationCode;
			return View();
		}

		[HttpGet]
		public ActionResult WriteDataToExcel(string locationCodes, string authoritiesCodes, string srchTransactionSerial, string srchTransactionStatusCode, string srchIsExternal,
			string srchTransactionDate, string srchToTransactionDate, string srchPendingOnAuthority)
		{
			if (!CheckAuthorization(2219))
				return View(UnAuthorized);
			// Locations, authorities and pending authorities all use the trailing-comma format:
			// "4,9," yields 4 and 9. Calling Split on a missing (null) parameter throws, so all
			// three parameters must be sent.
			string[] userLocations = locationCodes.Split(',');
			List<int> intLocations = new List<int>();
			for (int i = 0; i < userLocations.Length - 1; i++)
			{
				intLocations.Add(Convert.ToInt32(userLocations[i]));
			}

			string[] authoritiesArr = authoritiesCodes.Split(',');
			List<int?> authorityCodes = new List<int?>();
			for (int j = 0; j < authoritiesArr.Length - 1; j++)
			{
				authorityCodes.Add(Convert.ToInt32(authoritiesArr[j]));
			}

			// An empty serial means no serial filter. Any other text must parse as Int64, or
			// Convert.ToInt64 throws.
			long? TransactionSerial = null;
			if (!string.IsNullOrEmpty(srchTransactionSerial))
			{
				TransactionSerial = Convert.ToInt64(srchTransactionSerial);
			}
			// An empty or null status becomes 0 here. The search initializer below maps any value
			// not above 0 to null, so "0" means all statuses and "5" filters on status 5.
			int? TransactionStatusCode = Convert.ToInt32(srchTransactionStatusCode);
			int? isExternal = null;
			// Only a positive value becomes a filter; 0 or an empty value leaves the external flag
			// unfiltered.
			if (Convert.ToInt32(srchIsExternal) > 0)
			{
				isExternal = Convert.ToInt32(srchIsExternal);
			}
			string[] strPendingAuthorities = srchPendingOnAuthority.Split(',');
			List<int?> authoritiesIds = new List<int?>();
			for (int i = 0; i < strPendingAuthorities.Length - 1; i++)
			{
				authoritiesIds.Add(Convert.ToInt32(strPendingAuthorities[i]));
			}
			// Dates are parsed with Convert.ToDateTime under the server's current culture. An
			// empty value leaves that end of the date range open.
			DateTime? transactionDate = null;
			if (!string.IsNullOrEmpty(srchTransactionDate))
			{
				transactionDate = Convert.ToDateTime(srchTransactionDate);
			}
			DateTime? toTransactionDate = null;
			if (!string.IsNullOrEmpty(srchToTransactionDate))
			{
				toTransactionDate = Convert.ToDateTime(srchToTransactionDate);
			}

			TransactionAuthoritiesReportRepository _repo = new TransactionAuthoritiesReportRepository(
							CommonHelper.BranchAppConnection, CurrentLanguage);
			// Besides the filters, the search carries the current user's code.
			List<TransactionModel> data = _repo.GetTransactionsTrackingReport(new TransactionSearch
			{
				srchUserLocations = intLocations,
				SrchTransactionSerial = TransactionSerial,
				SrchTransactionStatusCode = TransactionStatusCode > 0 ? TransactionStatusCode : null,
				SrchIsExternal = isExternal,
				SrchTransactionDate = transactionDate,
				SrchToTransactionDate = toTransactionDate,
				SrchOnAuthorityPending = authoritiesIds,
				SrchAuthorityCodeList = authorityCodes,
				SrchSecurityUserCode = CurrentUser.UserCode

			});
			byte[] excelSheetBytes = ExportExcel(data);
			string FileName = TransactionRes.ReportTransactionTracking + ".xlsx";
			return Json(new { FileName = FileName, FileContent = excelSheetBytes }, JsonRequestBehavior.AllowGet);
		}

		public byte[] ExportExcel(List<TransactionModel> viewModel)
		{
			string exportfilename = TransactionRes.ReportTransactionTracking + ".xlsx";
			var folder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
			if (!Directory.Exists(folder))
				Directory.CreateDirectory(folder);
			var FullexportPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), exportfilename);

			XLAlignmentHorizontalValues _alignment = CurrentLanguage == Languages.Arabic ? XLAlignmentHorizontalValues.Right : XLAlignmentHorizontalValues.Left;

			var wb = new XLWorkbook { RightToLeft = CurrentLanguage == Languages.Arabic };
			var ws = wb.Worksheets.Add(ReportInExelHederRes.Report);

			// The title sits in D1, merged with E1.
			ws.Cell("D1").Value = TransactionRes.ReportTransactionTracking;
			ws.Cell("D1").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			ws.Range("D1:E1").Row(1).Merge();
			ws.Cell("D1").Style.Font.Underline = XLFontUnderlineValues.Double;
			ws.Cell("D1").Style.Font.FontSize = 18;
			ws.Cell("D1").Style.Fill.SetBackgroundColor(XLColor.LightGray);
			ws.Cell("D1").Comment.Style.Size.SetHeight(20);

			ws.Cell("A2").Comment.Style.Size.SetHeight(20);
			ws.Row(2).Style.Font.FontSize = 14;

			// Row 2 is the header, columns A to I. Its fill and border do not depend on the
			// values, so they can be set before the labels are written.
			var rngHeaders = ws.Range(ws.Cell("A2").Address, ws.Cell("I2").Address);
			rngHeaders.Style.Fill.BackgroundColor = XLColor.Gray;
			rngHeaders.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

			ws.Cells("A2").Value = TransactionRes.TransactionEncodeLabel;
			ws.Cells("B2").Value = TransactionRes.TransactionDateLabel;
			ws.Cells("C2").Value = TransactionRes.SubjectLabel;
			ws.Cells("D2").Value = TransactionRes.AuthorityLabel;
			ws.Cells("E2").Value = TransactionRes.ReferralDateLabel;
			ws.Cells("F2").Value = TransactionRes.MsgPendingOn;
			ws.Cells("G2").Value = TransactionRes.LocationCodeLabel;
			ws.Cells("H2").Value = TransactionRes.TransactionStatusLabel;
			ws.Cells("I2").Value = TransactionRes.NoteLabel;


			var range = ws.Range(ws.Cell("A2").Address, ws.Cell("I2").Address);
			range.Style.Alignment.SetHorizontal(_alignment);

			// Data rows start at row 3, directly under the header.
			int row = 2;
			foreach (var item in viewModel)
			{
				row = row + 1;
				ws.Cells("A" + row.ToString()).Value = item.TransactionEncode;
				// Only the date part is written, so a time such as 14:30 on that day is dropped
				// from both date columns.
				ws.Cells("B" + row.ToString()).Value = item.TransactionDate.Date;
				ws.Cells("C" + row.ToString()).Value = item.Subject;
				ws.Cells("D" + row.ToString()).Value = item.AuthorityName;
				ws.Cells("E" + row.ToString()).Value = item.ReferralDate.Date;
				ws.Cells("F" + row.ToString()).Value = item.PendingAuthorityName;
				ws.Cells("G" + row.ToString()).Value = item.LocationName;
				ws.Cells("H" + row.ToString()).Value = item.TransactionStatusName;
				ws.Cells("I" + row.ToString()).Value = item.Comment;

				var rng = ws.Range(ws.Cell("A" + row.ToString()).Address, ws.Cell("I" + row.ToString()).Address);
				// The fill is chosen by comparing the displayed status name with the localized
				// Operational and Closed strings. The names must therefore come back in the same
				// language as the resources. Any other status keeps no fill.
				if (item.TransactionStatusName == ReportInExelHederRes.Operational)
				{
					rng.Style.Fill.BackgroundColor = XLColor.DarkSalmon;
				}
				else if (item.TransactionStatusName == ReportInExelHederRes.Closed)
					rng.Style.Fill.BackgroundColor = XLColor.DarkSeaGreen;

				// This is the same A-to-I range as rng and receives the language-dependent
				// alignment.
				var rng2 = ws.Range(ws.Cell("A" + row.ToString()).Address, ws.Cell("I" + row.ToString()).Address);
				rng2.Style.Alignment.SetHorizontal(_alignment);
			}

			ws.Columns("A").AdjustToContents();
			ws.Columns("B").AdjustToContents();
			ws.Columns("C").AdjustToContents();
			ws.Columns("D").AdjustToContents();
			ws.Columns("E").AdjustToContents();
			ws.Columns("F").AdjustToContents();
			ws.Columns("G").AdjustToContents();
			ws.Columns("H").AdjustToContents();
			ws.Columns("I").AdjustToContents();

			// As in the statistics export, the workbook is saved, read back and deleted. The file
			// name never varies, so each export reuses the same path in the user's folder.
			wb.SaveAs(FullexportPath);
			byte[] excelSheetBytes = System.IO.File.ReadAllBytes(FullexportPath);
			System.IO.File.Delete(FullexportPath);
			return excelSheetBytes;
		}
	}
}
