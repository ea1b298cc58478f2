using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The workflow screens of signature management, air ticket signatures and follow requests of 002, called as MVC calls them
    /// with a signed-in user in the session; the workflow web API is a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowTrackTests
    {
        private static T Open<T>(T controller, LoggedUser user) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = user;
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        private static LoggedUser User(string apiUrl, params int[] privileges)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = apiUrl, IsActive = true });
            return user;
        }

        private static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        [Fact]
        public void SignatureManagementNeedsItsPrivilegesToOpenAndToHandSignaturesOver()
        {
            var index = Open(new ChangeRequestsSignaturesController(), User("http://127.0.0.1:1/")).Index();
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(index).ViewName);

            var rows = new List<ChangeRequestsSignaturesModel> { new ChangeRequestsSignaturesModel { RequestTypeCode = 56, RequestSignatureCode = 3 } };
            var save = Open(new ChangeRequestsSignaturesController(), User("http://127.0.0.1:1/", (int)SystemTasks.ChangeRequestsSignatures)).SaveRequetsSignatures(9, rows);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(save).ViewName);
        }

        [Fact]
        public void AnAirTicketSignatureWithoutAReplyIsRefusedBeforeAnythingIsSent()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var controller = Open(new AirTicketRequestSignatureController(service), User("http://127.0.0.1:1/"));
            var data = Assert.IsType<JsonResult>(controller.Save(new AirTicketRequestSignatureModel { AirTicketRequestSignatureCode = 4, Approved = 0 }).Result).Data;
            Assert.Equal(false, Member(data, "status"));
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, Member(data, "message"));
        }

        [Fact]
        public void ClosingAFollowRequestPostsItToTheWorkflowApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var controller = Open(new FollowRequestController(new ApiWorkFlowService(new IntegrationManager(), null)), User(prefix));
                var served = LocalApi.ServeOnce(listener, 200, "1");
                var data = Assert.IsType<JsonResult>(controller.CloseFollowRequest(12, true).Result).Data;
                Assert.Equal("POST /" + ApiEndPoints.CloseFollowRequest, served.Result.Method + " " + served.Result.Path);
                Assert.Equal(true, Member(data, "status"));
                Assert.Equal(ValidationMessageRes.SaveSuccess, Member(data, "message"));
            }
        }

        [Fact]
        public void RequestTypeScreensNeedTheirPrivileges()
        {
            var user = User("http://127.0.0.1:1/", (int)WorkFlowPrivileges.AddRequestType);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new RequestTypeController(), user).Save((int?)3)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new RequestTypeController(), user).Save(new RequestTypeModel())).ViewName);
        }

        [Fact]
        public void AskingWhetherASectionsEmployeesHaveTracksGoesToTheApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var controller = Open(new EmployeeTrackApiController(null, new ApiWorkFlowService(new IntegrationManager(), null)), User(prefix));
                var served = LocalApi.ServeOnce(listener, 200, "true");
                var data = Assert.IsType<JsonResult>(controller.CheckEmployeesHaveTrack("1", "2", "3", new List<int> { 56 }).Result).Data;
                Assert.Equal("POST /" + ApiEndPoints.CheckEmployeesHaveTrack, served.Result.Method + " " + served.Result.Path);
                Assert.Equal(true, Member(data, "isFound"));
            }
        }
    }
}
