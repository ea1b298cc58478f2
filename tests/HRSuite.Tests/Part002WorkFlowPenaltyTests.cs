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
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The loan request screen, called as MVC calls it with a signed-in user in the session.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowPenaltyTests
    {
        private static LoanRequestController Open(params int[] privileges)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            var controller = new LoanRequestController();
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void LoanRequestScreenRefusesAUserWithoutItsPrivileges()
        {
            // The list, the rule check and the save each refuse before reading anything (no SQL Server here).
            Assert.IsType<ViewResult>(Open().Index());
            var request = new LoanRequestModel { EmployeeId = 3, LoanTypeCode = 1, LoanAmount = 1000, RequestDate = DateTime.Today };
            Assert.IsType<ViewResult>(Open((int)WorkFlowPrivileges.LoanRequestView).ValidateLoanRequest(request));
            Assert.IsType<ViewResult>(Open((int)WorkFlowPrivileges.LoanRequestView).Save(request));
        }
    }
}
