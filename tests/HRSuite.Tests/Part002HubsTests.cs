using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Hubs;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The hubs' notices: a screen that notifies, and a page polling ~/signalr/poll as the shared layout's script does, through
    /// the route the site's start maps (RouteTable.Routes.MapHubs()). The workflow web API is the stand-in on 127.0.0.1:8090.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002HubsTests
    {
        private static readonly RouteCollection Routes = new RouteCollection();
        private static readonly RouteBase HubRoute;

        static Part002HubsTests()
        {
            HubRoute = Routes.MapHubs();
            Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        /// <summary>What routing reads of a request to the site at / (Mono's HttpRequest knows no application path outside a host).</summary>
        private class RoutedContext : HttpContextBase
        {
            private readonly HttpRequestBase request;
            private readonly HttpResponseBase response = new RoutedResponse();

            public RoutedContext(string appRelativePath)
            {
                request = new RoutedRequest(appRelativePath);
            }

            public override HttpRequestBase Request => request;
            public override HttpResponseBase Response => response;
            public override IDictionary Items { get; } = new Hashtable();
            public override object GetService(Type serviceType) => null;

            private class RoutedRequest : HttpRequestBase
            {
                private readonly string path;

                public RoutedRequest(string path)
                {
                    this.path = path;
                }

                public override string AppRelativeCurrentExecutionFilePath => path;
                public override string PathInfo => "";
                public override string ApplicationPath => "/";
                public override NameValueCollection ServerVariables { get; } = new NameValueCollection();
            }

            private class RoutedResponse : HttpResponseBase
            {
                public override string ApplyAppPathModifier(string virtualPath) => virtualPath;
            }
        }

        /// <summary>A page's poll of ~/signalr/poll with the query given: its status and, when 200, its JSON answer.</summary>
        private static async Task<(int Status, JObject Answer)> Poll(string query)
        {
            var routed = new RoutedContext("~/signalr/poll");
            var route = HubRoute.GetRouteData(routed);
            var handler = (HttpTaskAsyncHandler)route.RouteHandler.GetHttpHandler(new RequestContext(routed, route));
            var writer = new StringWriter();
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/signalr/poll", query), new HttpResponse(writer));
            await handler.ProcessRequestAsync(context);
            return (context.Response.StatusCode, context.Response.StatusCode == 200 ? JObject.Parse(writer.ToString()) : null);
        }

        [Fact]
        public void AGeneralRequestSavedThroughItsScreenReachesAConnectedPage()
        {
            long since = (long)Poll("").Result.Answer["Since"];
            UnityConfig.RegisterComponents();
            var controller = (GeneralRequestController)DependencyResolver.Current.GetService(typeof(GeneralRequestController));
            var user = new LoggedUser { UserCode = 7, EmployeeCode = 1, UserPrivileges = new List<int>(), Client = new ClientModel() };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = "http://127.0.0.1:8090/ERP", IsActive = true });
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["LoggedUser"] = user;
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);

            var saved = (Tuple<bool, string>)Assert.IsType<JsonResult>(controller.Save(new ApiMasterRequestsModel { EmployeeCode = 1, Notes = "new laptop" }).Result).Data;
            Assert.True(saved.Item1, saved.Item2);

            var notice = Poll("since=" + since).Result.Answer["Messages"].Single();
            Assert.Equal("WorkFlowHub", (string)notice["Hub"]);
            Assert.Equal("updateWorkFlowNotifications", (string)notice["Method"]);
            Assert.Equal((int)RequestType.GeneralRequest, (int)notice["Args"][0]["RequestTypeId"]);
        }

        [Fact]
        public void APollWaitsForTheNextNotice_AndAPageBehindARestartOrAskingWronglyIsAnswered()
        {
            // A page that connects is not sent what came before it; its held poll is answered by the next send.
            TrainingHub.GetTrainingNotifications();
            var connected = Poll("").Result.Answer;
            Assert.Empty(connected["Messages"]);
            var held = Poll("since=" + connected["Since"]);
            Assert.False(held.Wait(300));
            AdminCommHub.GetActiveInOutTransactions(true);
            Assert.True(held.Wait(5000));
            var notice = held.Result.Answer["Messages"].Single();
            Assert.Equal("AdminCommHub", (string)notice["Hub"]);
            Assert.Equal("updateAdminCommNotifications", (string)notice["Method"]);
            Assert.True((bool)notice["Args"][0]);
            Assert.Equal((long)notice["Id"], (long)held.Result.Answer["Since"]);

            // A page whose number is beyond the last one (the site started again) is sent the messages from the first on.
            var afterRestart = Poll("since=" + long.MaxValue).Result.Answer;
            Assert.Equal(1, (long)afterRestart["Messages"].First()["Id"]);

            Assert.Equal(400, Poll("since=abc").Result.Status);
        }

        [Fact]
        public void TheHubRouteTakesOnlySignalrPathsAndMakesNoLinks()
        {
            Assert.Null(HubRoute.GetRouteData(new RoutedContext("~/Home/MyProfile")));
            var url = new UrlHelper(new RequestContext(new RoutedContext("~/signalr/poll"), new RouteData()), Routes);
            Assert.Equal("/Home/MyProfile", url.Action("MyProfile", "Home"));
        }
    }
}
