using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.ConsolidatedDashboard.Controllers;
using Models.Base;
using Models.Common;
using Models.ConsolidatedDashboard;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// The ConsolidatedDashboard area of 002 (branches, branch privileges, consolidated report screens), called as MVC calls
    /// them with a signed-in user in the session; no SQL Server here, so only paths that need none.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ConsolidatedDashboardTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private static T Open<T>(T controller, params int[] privileges) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void ConsolidatedScreensRefuseAUserWithoutTheirPrivilege()
        {
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new BranchController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new BranchController()).Save(new BranchModel())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new BranchPrivilegesController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new TotalSalariesReportController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new EmployeesTurnOverStaticsController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ConsolidatedReportController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new EmployeesStatusStaticsController()).Index()).ViewName);
        }

        [Fact]
        public void AnEmptyBranchPrivilegeListSavesNothing()
        {
            var privileges = Open(new BranchPrivilegesController()).SaveUserBranchs(new List<SecurityUserBranchModel>());
            Assert.Equal(false, Field(privileges, "saveSuccess"));
        }
    }
}
