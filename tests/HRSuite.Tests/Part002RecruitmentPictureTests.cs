using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.Recruitment.Controllers;
using Models.Common;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The users' pictures page of 002 (Recruitment area), called as MVC calls it with a signed-in user in the session.</summary>
    [Collection("HttpContext")]
    public class Part002RecruitmentPictureTests
    {
        private static ViewResult Index(int userCode)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = userCode, UserPrivileges = new List<int>() };
            HttpContext.Current = context;
            var controller = new DownloadUsersPictureController();
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return Assert.IsType<ViewResult>(controller.Index());
        }

        [Fact]
        public void OnlyTheFirstUserMayOpenTheUsersPicturesPage()
        {
            Assert.Equal("Security/UnAuthorized", Index(7).ViewName);
            Assert.Equal("", Index(1).ViewName);
        }
    }
}
