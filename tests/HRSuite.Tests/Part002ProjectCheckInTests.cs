using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.Attendance.Controllers;
using ERPWeb.Areas.WorkFlow;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The fingerprint in/out project screen of 002, called as MVC calls it with a signed-in user in the session (the
    /// workflow web API is a listener on 127.0.0.1; no SQL Server here).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ProjectCheckInTests
    {
        [Fact]
        public void ACheckInToAProjectIsPostedToTheWorkflowApiAndARefusalIsReported()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(), Client = new ClientModel() };
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = prefix, IsActive = true });
                var controller = Open(new FingerPrintInOutProjectController(new ApiWorkFlowService(new IntegrationManager(), null)), user);

                var served = LocalApi.ServeOnce(listener, 200, "5");
                var saved = controller.Save(new FingerPrintInProjectModel()).Result;
                Assert.Equal("POST /FingerPrintInOutProject/SaveFingerPrintInProject", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(true, Field(saved, "success"));

                served = LocalApi.ServeOnce(listener, 400, "\"NotAllowed\"");
                var refused = controller.Save(new FingerPrintInProjectModel()).Result;
                Assert.Equal(false, Field(refused, "Success"));
            }
        }
    }
}
