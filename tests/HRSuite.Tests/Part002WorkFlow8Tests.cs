using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The workflow screens PurchasesRequest and UserRequestTrack of 002, called as MVC calls them with a signed-in user in the session.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlow8Tests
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

        private static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        [Fact]
        public void PurchasesRequestSaveRefusesARequestWithAnApprovalOrOfAnotherUser()
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() };
            foreach (var request in new[] { new ApiMasterRequestsModel { MasterRequestCode = 5, HaveAnyApproval = true, CreatedBy = 7 }, new ApiMasterRequestsModel { MasterRequestCode = 5, CreatedBy = 8 } })
            {
                var result = Open(new PurchasesRequestController(new ApiWorkFlowService(new IntegrationManager(), null)), user).Save(request).Result;
                var data = Assert.IsType<JsonResult>(result).Data;
                Assert.Equal(false, Member(data, "IsSuccess"));
                Assert.Equal(WFCommonRes.MsgCantEditRequestHaveAction, Member(data, "Message"));
            }
        }

        [Fact]
        public void UserTrackSaveAndDeleteNeedTheirPrivileges()
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int> { (int)WorkFlowPrivileges.UserTrackDelete } };
            var save = Open(new UserRequestTrackController(), user).Save(new EmployeeTrackModel { UserId = 3 });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(save).ViewName);
            user.UserPrivileges = new List<int> { (int)WorkFlowPrivileges.UserTrackSave };
            var delete = Open(new UserRequestTrackController(), user).Delete(1);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(delete).ViewName);
        }
    }
}
