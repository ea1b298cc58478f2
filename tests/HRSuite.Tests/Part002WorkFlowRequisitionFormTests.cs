using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The requisition form request screen of 002, called as MVC calls it with a signed-in user in the session.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowRequisitionFormTests
    {
        private static RequisitionFormRequestController Open(params int[] privileges)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            var controller = new RequisitionFormRequestController();
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void DeleteCancelAndSendNeedTheirPrivilegesAndALineNeedsAQuantity()
        {
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open().Delete(3)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open().Cancel(3)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open().Save(new MasterRequestsModel())).ViewName);

            var controller = Open((int)WorkFlowPrivileges.SendRequisitionFormRequest);
            controller.TempData["RequisitionFormRequestsDetailsList"] = new Dictionary<int, StoreTransactionRequestsDetailsModel>
            {
                [5] = new StoreTransactionRequestsDetailsModel { ItemCode = 5, Quantity = 0 }
            };
            var data = Assert.IsType<JsonResult>(controller.Save(new MasterRequestsModel { WF_StoreTransactionRequests = new StoreTransactionRequestsModel() })).Data;
            Assert.Contains(RequisitionFormRequestRes.MsgNotAllowedToAddItemsWithMinusQuantity, data.ToString());
        }
    }
}
