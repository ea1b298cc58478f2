using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.WFAcademic;
using ERPWeb.Controllers;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow.AcademicDto;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The employee's academic profile screens of 002 (AcademicHomeProfileController), called as MVC calls them with a
    /// signed-in user in the session; the academic web API (the client's portal address) is a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002Last18Tests
    {
        private static AcademicHomeProfileController Open(LoggedUser user)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = user;
            HttpContext.Current = context;
            var controller = new AcademicHomeProfileController(new ApiWFAcademicService(new IntegrationManager()));
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void AwardTypesAreReadFromThePortalApiOnlyWithTheScreensPrivilege()
        {
            var refused = Open(new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() }).AwardTypes().Result;
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string asked = null;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                var server = new Thread(() =>
                {
                    var ctx = listener.GetContext();
                    asked = ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath;
                    var body = Encoding.UTF8.GetBytes("[{\"AwardTypeCode\":3},{\"AwardTypeCode\":4}]");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }) { IsBackground = true };
                server.Start();

                var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int> { (int)Models.Base.EnumSecPriv.SecurityPrivilegeIDs.AcademicAwardTypes } };
                user.Client = new ClientModel();
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.PsyPortal, ApiUrl = $"http://127.0.0.1:{port}/", IsActive = true });
                var result = Assert.IsType<PartialViewResult>(Open(user).AwardTypes().Result);
                server.Join(5000);

                Assert.Equal("GET /AcademicAwardType", asked);
                Assert.Equal("_AwardTypes", result.ViewName);
                var types = Assert.IsAssignableFrom<IList<AcademicAwardTypeModel>>(result.Model);
                Assert.Equal(new int?[] { 3, 4 }, new[] { types[0].AwardTypeCode, types[1].AwardTypeCode });
            }
        }
    }
}
