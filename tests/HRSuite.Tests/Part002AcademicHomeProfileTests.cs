using System.Collections.Generic;
using System.IO;
using System.Net;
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
    public class Part002AcademicHomeProfileTests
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

            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "[{\"AwardTypeCode\":3},{\"AwardTypeCode\":4}]");

                var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int> { (int)Models.Base.EnumSecPriv.SecurityPrivilegeIDs.AcademicAwardTypes } };
                user.Client = new ClientModel();
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.PsyPortal, ApiUrl = prefix, IsActive = true });
                var result = Assert.IsType<PartialViewResult>(Open(user).AwardTypes().Result);
                var asked = served.Result;

                Assert.Equal("GET /AcademicAwardType", asked.Method + " " + asked.Path);
                Assert.Equal("_AwardTypes", result.ViewName);
                var types = Assert.IsAssignableFrom<IList<AcademicAwardTypeModel>>(result.Model);
                Assert.Equal(new int?[] { 3, 4 }, new[] { types[0].AwardTypeCode, types[1].AwardTypeCode });
            }
        }

        [Fact]
        public void PublicationTypesOpenForAUserHoldingOnlyThePublicationTypesPrivilege()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "[{\"PublicationTypeCode\":5}]");

                var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int> { (int)Models.Base.EnumSecPriv.SecurityPrivilegeIDs.AcademicPublicationTypes } };
                user.Client = new ClientModel();
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.PsyPortal, ApiUrl = prefix, IsActive = true });
                var result = Assert.IsType<PartialViewResult>(Open(user).PublicationTypes().Result);

                Assert.Equal("GET /AcademicPublicationType", served.Result.Method + " " + served.Result.Path);
                Assert.Equal("_PublicationTypes", result.ViewName);
                Assert.Equal(5, Assert.Single(Assert.IsAssignableFrom<IList<AcademicPublicationTypeModel>>(result.Model)).PublicationTypeCode);
            }
        }
    }
}
