using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.Dashboard.Personnel;
using Xunit;
using PersonalControllers = ERPWeb.Areas.Personal.Controllers;

namespace HRSuite.Tests
{
    /// <summary>The Personal area's expiry/missed notification screens and personnel dashboard, with a signed-in user in the session (no SQL Server here).</summary>
    [Collection("HttpContext")]
    public class Part002PersonalNotificationsTests
    {
        private static T Open<T>(T controller, params int[] privileges) where T : Controller => SignedIn.Open(controller, new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() });

        [Fact]
        public void NotificationScreensNeedTheirPrivilegeAndOfferTheirCategories()
        {
            var refused = Open(new PersonalControllers.ExpiryNotificationController()).SendEmail(new ExpiryNotificationModel { EmployeeCode = 5, ExpiryNotificationCode = 69 });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);
            refused = Open(new PersonalControllers.MissedNotificationController()).SendEmail(new ExpiryNotificationModel { EmployeeCode = 5, ExpiryNotificationCode = 72 });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var expiry = Open(new PersonalControllers.ExpiryNotificationController(), 7002);
            Assert.IsType<ViewResult>(expiry.Index(new ExpiryNotificationSearch()));
            Assert.Equal(14, ((List<LookupModel>)expiry.ViewBag.ExpiryNotificationsCategories).Count);

            var missed = Open(new PersonalControllers.MissedNotificationController(), (int)DashboardPrivileges.MissedNotificationsDashboard);
            Assert.IsType<PartialViewResult>(missed.Index(new ExpiryNotificationSearch()));
            Assert.Equal(new[] { 72, 73, 75, 76, 77, 79 }, ((List<LookupModel>)missed.ViewBag.MissedNotificationsCategories).ConvertAll(c => c.LookupCode));
        }

        [Fact]
        public void PersonnelDashboardNeedsItsPrivilege()
        {
            var refused = Open(new PersonalControllers.PersonnelDashboardController()).Index();
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);
            Assert.IsType<ViewResult>(Open(new PersonalControllers.PersonnelDashboardController(), 7002).Index());
        }
    }
}
