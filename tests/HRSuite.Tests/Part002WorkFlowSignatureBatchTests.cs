using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The new hire and resignation signature screens of 002 (web API ones), called as MVC calls them.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowSignatureBatchTests
    {
        private static T Open<T>(T controller) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:9/", IsActive = true });
            context.Session["LoggedUser"] = user;
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void ASignatureBatchWithARowLeftWithoutReplyIsRefused()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);

            var newHire = Open(new NewHireRequestSignatureApiController(service)).Save(new List<ApiNewHireRequestSignatureModel>
            {
                new ApiNewHireRequestSignatureModel { NewHireRequestSignatureCode = 1, Approved = 1 },
                new ApiNewHireRequestSignatureModel { NewHireRequestSignatureCode = 2, Approved = 0 },
            }).Result;
            var reply = Assert.IsType<Tuple<bool, string>>(Assert.IsType<JsonResult>(newHire).Data);
            Assert.False(reply.Item1);
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, reply.Item2);

            var resignation = Open(new ResignationRequestSignatureApiController(service, new IntegrationManager())).Save(new List<ApiResignationRequestSignatureModel>
            {
                new ApiResignationRequestSignatureModel { ResignationRequestSignatureCode = 3, Approved = 0 },
            }).Result;
            var data = Assert.IsType<JsonResult>(resignation).Data;
            Assert.Equal(false, data.GetType().GetProperty("status").GetValue(data));
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, data.GetType().GetProperty("message").GetValue(data));
        }
    }
}
