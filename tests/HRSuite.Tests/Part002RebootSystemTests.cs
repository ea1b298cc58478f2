using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using BLL.Appraisal.AppServices;
using BLL.Archive.Services;
using BLL.Recruitment.Services;
using ERPWeb.Controllers;
using Models.Base.Resources;
using Models.Common;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The system reboot screen of 002, called as MVC calls it, with a signed-in user in the session and the
    /// branch database pointed at a closed port on 127.0.0.1 (no SQL Server here).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002RebootSystemTests
    {
        private const string NoDatabase = "Data Source=127.0.0.1,1;Initial Catalog=Branch;Integrated Security=False;User ID=sa;Password=x;Connect Timeout=2";

        private static RebootSystemController Open(bool isSST, params int[] privileges)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, IsSST = isSST, UserPrivileges = new List<int>(privileges) };
            context.Session["BranchAppConnection"] = NoDatabase;
            HttpContext.Current = context;
            var controller = new RebootSystemController(new RecruitJobService(), new DeleteAppraisalDomainService(), new FolderService());
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        private static object Json(ActionResult result, string property)
        {
            var data = Assert.IsType<JsonResult>(result).Data;
            return data.GetType().GetProperty(property).GetValue(data);
        }

        [Fact]
        public void RebootNeedsItsServicesAndRefusesUsersWithoutTheRightToIt()
        {
            Assert.Throws<ArgumentNullException>(() => new RebootSystemController(null, new DeleteAppraisalDomainService(), new FolderService()));

            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(true).Index()).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(true).RebootModule(33, true)).ViewName);

            // the fixes are for the vendor's own users only, whatever their privileges
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(false, 1057).FixIssues()).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(false, 1057).TryFixIssues()).ViewName);
            Assert.Equal("", Assert.IsType<ViewResult>(Open(true).FixIssues()).ViewName);
        }

        [Fact]
        public void AFailedRebootAnswersWithTheGeneralError()
        {
            var result = Open(false, 1057).RebootModule((int)Models.Base.AppModule.AdminComm, false);
            Assert.Equal(false, Json(result, "result"));
            Assert.Equal(ValidationMessageRes.GeneralError, Json(result, "message"));
        }
    }
}
