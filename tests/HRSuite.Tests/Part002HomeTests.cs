using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>002_ERPWeb home page (HomeController): who gets in, and the profile's rules that run before any SQL Server call.</summary>
    public class Part002HomeTests
    {
        private static HomeController InRequest(LoggedUser user)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/Home", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("h11", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["BranchAppConnection"] = "Data Source=127.0.0.1;Initial Catalog=HR;Connect Timeout=1";
            if (user != null)
                context.Session["LoggedUser"] = user;
            HttpContext.Current = context;
            var controller = new HomeController();
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), controller);
            return controller;
        }

        [Fact]
        public void HomeSendsAnUnsignedVisitorToTheLogin()
        {
            var result = Assert.IsType<RedirectResult>(InRequest(null).Index(null));
            Assert.Equal("~/login/", result.Url);
        }

        [Fact]
        public void ProfileOfAnotherEmployeeIsRefusedUnlessHeIsAmongTheUsersEmployees()
        {
            var user = new LoggedUser { UserCode = 7, UserName = "hr", EmployeeCode = 5, UserEmployees = new List<int> { 5, 6 },
                UserPrivileges = new List<int> { SecurityPrivilege.MyProfile } };

            var other = (ViewResult)InRequest(user).MyProfile(9).Result;
            Assert.Equal("Security/UnAuthorized", other.ViewName);

            // one of the user's employees passes both checks and goes on to the employee store (no SQL Server here)
            var absent = Assert.ThrowsAny<Exception>(() => InRequest(user).MyProfile(6).Result);
            Assert.IsType<System.Data.SqlClient.SqlException>(absent.InnerException ?? absent);

            user.UserPrivileges = new List<int>();
            var withoutPrivilege = (ViewResult)InRequest(user).MyProfile(6).Result;
            Assert.Equal("Security/UnAuthorized", withoutPrivilege.ViewName);
        }

        [Fact]
        public void ExperienceYearsCountFromTheAnniversary()
        {
            var controller = new HomeController();
            DateTime today = DateTime.Now.Date;

            Assert.Equal(3, controller.GetExperienceYears(today.AddYears(-3)));
            Assert.Equal(2, controller.GetExperienceYears(today.AddYears(-3).AddDays(1)));
        }
    }
}
