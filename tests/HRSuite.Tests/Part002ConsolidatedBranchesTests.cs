using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.ConsolidatedDashboard.Controllers;
using Models.Base;
using Models.Common;
using Xunit;
using CD = Models.ConsolidatedDashboard;

namespace HRSuite.Tests
{
    /// <summary>
    /// The branch screens and branch-comparison charts of the ConsolidatedDashboard area of 002, called as MVC calls them with a
    /// signed-in user in the session; no SQL Server here, so only the paths that need none (privileges, no branch chosen).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ConsolidatedBranchesTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private static T Open<T>(T controller, params int[] privileges) where T : Controller => SignedIn.Open(controller, new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) });

        [Fact]
        public void BranchScreensRefuseAUserWithoutTheirPrivilege()
        {
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new DailyAttandanceBranchController()).Index(new CD.Personnel.DailyAttandanceSearch())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new EmployeeCostDistributionBranchController()).Index(new CD.Personnel.DashboardModelSearch())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new EmployeeDistributionBranchController()).Index(new CD.Personnel.DashboardModelSearch())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new EmployeeSalaryStatisticsBranchController()).Index(new CD.Payroll.EmployeeSalaryStatisticsSearch())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new EmployeeStatisticsBranchController()).Index(new CD.Personnel.DashboardModelSearch())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ExpiryNotificationBranchController()).Index(new CD.Personnel.ExpiryNotificationSearch())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new PayrollController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new PersonnelController()).Index()).ViewName);
        }

        [Fact]
        public void ChartsAndQuickQueryWithNoBranchChosenAnswerNothing()
        {
            var distribution = Open(new PersonnelController()).GetEmployeeDistributionBranchesStatistics(null, null, null, null, null);
            Assert.Empty(Assert.IsType<List<CD.ChartModel>>(Assert.IsType<JsonResult>(distribution).Data));
            var expiry = Open(new PersonnelController()).GetExpiryNotificationBranches(new List<int> { 1 }, null, System.DateTime.Today, System.DateTime.Today, 1);
            Assert.Empty(Assert.IsType<List<CD.ChartModel>>(Assert.IsType<JsonResult>(expiry).Data));
            var cost = Open(new PayrollController()).GetEmployeesCostDistributionBranchesStatistics(null, null, null, null, null, 2026, 1);
            Assert.Empty(Assert.IsType<List<CD.ChartModel>>(Assert.IsType<JsonResult>(cost).Data));
            var quick = Assert.IsType<PartialViewResult>(Open(new QuickQueryController()).Index(1, null, 2026, 1, null, null, null));
            Assert.Equal("_Data", quick.ViewName);
            Assert.Null(quick.Model);
        }
    }
}
