using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Xunit;
using AttendanceControllers = ERPWeb.Areas.Attendance.Controllers;

namespace HRSuite.Tests
{
    /// <summary>The Attendance area's attendance sheet, with a signed-in user without its privileges (no SQL Server here).</summary>
    [Collection("HttpContext")]
    public class Part002AttendanceSheetTests
    {
        private static T Open<T>(T controller, params int[] privileges) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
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
    }
}
