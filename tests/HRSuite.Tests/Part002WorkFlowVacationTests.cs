using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>The permission, back to work and casual request screens of 002's WorkFlow area, called as MVC calls them
    /// with a signed-in user; the workflow web APIs are a listener on 127.0.0.1.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowVacationTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private static T Open<T>(T controller, LoggedUser user) where T : Controller => SignedIn.Open(controller, user, SignedIn.Utc);

        private static LoggedUser User(string apiUrl)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.MainAPI, ApiUrl = apiUrl, IsActive = true });
            return user;
        }

        [Fact]
        public void APermissionSignerWithoutThePrivilegesIsRefusedTheListAndTheSave()
        {
            var controller = Open(new PermissionRequestSignatureController(), User("http://127.0.0.1:9/"));

            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(controller.Index(null)).ViewName);
            var rows = new List<PermissionRequestSignatureModel> { new PermissionRequestSignatureModel { PermissionRequestSignatureId = 3, Approved = 1 } };
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(controller.Save(rows)).ViewName);
            Assert.Null(rows[0].SignatureTime);
        }

        [Fact]
        public void APermissionSignatureBatchWithARowWithoutADecisionIsRefusedBeforeAnythingIsSent()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var permissions = Open(new PermissionRequestSignatureApiController(service), User("http://127.0.0.1:9/"));
            var permissionRows = new List<ApiPermissionRequestSignatureModel> { new ApiPermissionRequestSignatureModel { Approved = 1 }, new ApiPermissionRequestSignatureModel { Approved = 0 } };
            var refused = Assert.IsType<Tuple<bool, string>>(Assert.IsType<JsonResult>(permissions.Save(permissionRows).Result).Data);
            Assert.False(refused.Item1);
            Assert.Equal(Models.Base.Resources.ValidationMessageRes.SelectAnotherOption, refused.Item2);
            Assert.Null(permissionRows[0].SignatureTime);
        }

        [Fact]
        public void ACancelTheApiRefusesIsReportedAsFailedWithTheRequestInTheQuery()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 400, "{\"Message\":\"\"}");
                var controller = Open(new PermissionRequestApiController(new ApiWorkFlowService(new IntegrationManager(), null)), User(prefix));
                var data = Assert.IsType<JsonResult>(controller.Cancel(5).Result).Data;

                var asked = served.Result;
                Assert.Equal("POST /PermissionRequest/CancelRequest", asked.Method + " " + asked.Path);
                Assert.Contains("id=5", asked.Url);
                Assert.Equal(false, Member(data, "status"));
            }
        }
    }
}
