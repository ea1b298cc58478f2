using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.NotificationService.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.NotificationService;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The vacation due mail screen of 002, called as MVC calls it with a signed-in user (no SQL Server here).</summary>
    [Collection("HttpContext")]
    public class Part002EmailVacationDueTests
    {
        private static EmailVactionDueController Open()
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() };
            HttpContext.Current = context;
            var controller = new EmailVactionDueController();
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void AFormWithAnErrorIsRefusedAndAChoiceWithoutSectionsOrGroupsListsNobody()
        {
            var controller = Open();
            controller.ModelState.AddModelError("PYear", "Year is required");
            var data = Assert.IsType<JsonResult>(controller.Save(new NotifVactionDueModel())).Data;
            Assert.Equal(false, data.GetType().GetProperty("Result").GetValue(data));
            Assert.Contains("Year is required", (string)data.GetType().GetProperty("Message").GetValue(data));

            foreach (byte status in new byte[] { 2, 3 })
            {
                var read = Assert.IsType<JsonResult>(controller.EmployeeEmailVactionDue_Read(new DataSourceRequest(), null, null, null, 2, status, null)).Data;
                Assert.Equal(0, ((Kendo.Mvc.UI.DataSourceResult)read).Total);
            }
        }
    }
}
