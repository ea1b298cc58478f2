using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Xunit;
using AttendanceControllers = ERPWeb.Areas.Attendance.Controllers;

namespace HRSuite.Tests
{
    /// <summary>The Attendance area's attendance sheet: its privileges, and a month's day codes saved and read back on the branch
    /// database (the SQL Server replacement on 127.0.0.1:1433, scripts database/SSTBranch).</summary>
    [Collection("HttpContext")]
    public class Part002AttendanceSheetTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller, params int[] privileges) where T : Controller
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel(),
                UserSections = new List<string> { "1" }, UserEmployees = new List<int> { 1 }, SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch } };
            SignedIn.Begin("test", user, Branch);
            return SignedIn.Open(controller);
        }

        [Fact]
        public void AttendanceSheetNeedsItsViewAndEditPrivileges()
        {
            var index = Open(new AttendanceControllers.AttendanceSheetController()).Index();
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(index).ViewName);
            var save = Open(new AttendanceControllers.AttendanceSheetController(), (int)AttendanceControllers.Actions.ViewAttendanceSheet)
                .Save(new SpreadsheetSheet { Rows = new List<SpreadsheetSheetRow>() }, 1, 2026);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(save).ViewName);
        }

        [Fact]
        public void AttendanceSheetKeepsTheDaysEnteredAndCountsShiftDaysAsPresent()
        {
            int year = 2040 + new Random().Next(50), month = 3;
            int[] privileges = { (int)AttendanceControllers.Actions.ViewAttendanceSheet, (int)AttendanceControllers.Actions.EditAttendanceSheet };
            SpreadsheetSheet Read() => ((AttendanceControllers.SpreadsheetSheetsModel)Assert.IsType<PartialViewResult>(Open(new AttendanceControllers.AttendanceSheetController(), privileges)
                .AttendanceSheet_Read(null, year, month, 1, null, null, false)).Model).SpreadsheetSheets.Single();

            var sheet = Read();
            Assert.Equal(5, sheet.Rows.Count); // the days' header, employee 1, and the three rows of day totals
            var row = sheet.Rows[1].Cells;
            Assert.Equal("Administrator", row[1].Value);
            Assert.Equal("1", row[6].Value); // a day with no entry is worked on shift 1 (the first data's shift)
            Assert.EndsWith("+COUNTIF(G2:AK2,\"1\")", row.Last().Formula);

            // The browser posts each cell with its position; the first two days become present and absent.
            foreach (var r in sheet.Rows) for (int i = 0; i < r.Cells.Count; i++) r.Cells[i].Index = i;
            row[6].Value = "P";
            row[7].Value = "A";
            var saved = Open(new AttendanceControllers.AttendanceSheetController(), privileges).Save(sheet, month, year);
            Assert.Equal(true, JsonAnswer.Field(saved, "success"));
            Assert.Equal(new object[] { "P", "A", "1" }, Read().Rows[1].Cells.Skip(6).Take(3).Select(c => c.Value));
        }
    }
}
