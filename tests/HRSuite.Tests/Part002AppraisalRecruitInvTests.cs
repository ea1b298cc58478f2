using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.Inventory.Controllers;
using ERPWeb.Areas.Inventory.Services;
using ERPWeb.Areas.Recruitment.Controllers;
using BLL.Recruitment.Services;
using Models.Base;
using Models.Common;
using Models.ERP.INV;
using Models.ERP.PUR;
using Models.SSTWebClients;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The inventory purchase/stocktaking screens and the recruitment dashboard and undeclared positions of 002, called as MVC
    /// calls them with a signed-in user in the session (the inventory web API is a listener on 127.0.0.1; no SQL Server here).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AppraisalRecruitInvTests
    {
        private static LoggedUser User(string inventoryApi = null)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(), Client = new ClientModel() };
            if (inventoryApi != null)
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Inventory, ApiUrl = inventoryApi, IsActive = true });
            return user;
        }

        [Fact]
        public void APurchaseOrderSignatureIsPostedToTheInventoryApiAndAnInvalidOneIsRefused()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "true");

                var controller = Open(new PurchaseOrderSignatureController(new ApiInventoryService(new IntegrationManager())), User(prefix));
                HttpContext.Current.Application["AppSettings"] = new AppSettings { TimeZoneInfo = System.TimeZoneInfo.Utc };
                var result = controller.Save(new PurchaseOrderSignatureModel()).Result;
                HttpContext.Current.Application.Remove("AppSettings");

                Assert.Equal("POST /PurchasesOrder/SavePurchasesOrderSignature", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(true, Field(result, "Success"));
            }

            var refused = Open(new PurchaseOrderSignatureController(new ApiInventoryService(new IntegrationManager())), User());
            refused.ModelState.AddModelError("StatusCode", "Status is required");
            Assert.Equal(false, Field(refused.Save(new PurchaseOrderSignatureModel()).Result, "Success"));
        }

        [Fact]
        public void AStocktakingDeleteTheInventoryApiRefusesIsReportedAsAFailure()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 500, "\"StocktakingIsApproved\"");

                var user = User();
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = prefix, IsActive = true });
                var controller = Open(new StocktakingController(new ApiInventoryService(new IntegrationManager())), user);
                var result = controller.Delete(5).Result;

                Assert.Equal("DELETE", served.Result.Method);
                Assert.StartsWith("/Stocktaking", served.Result.Path);
                Assert.Equal(false, Field(result, "Success"));
            }
        }

        [Fact]
        public void TheRecruitmentDashboardListsRefuseAUserWithoutTheirPrivilegeAndTheStageChartWantsAJobAndAStage()
        {
            var service = new RecDashboardService();
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new DashboardCandidatesHiredController(service), User()).Index(1, null)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new DashboardEvaluationResultController(service), User()).Index(1, null)).ViewName);

            // Without a job and a stage the chart is empty, and no database is asked.
            var chart = Assert.IsType<JsonResult>(Open(new RecruitmentDashboardController(service), User()).GetAcceptedAndRejectedInStage(3, null));
            Assert.Empty(Assert.IsType<List<Models.Dashboard.ChartModel>>(chart.Data));
        }

        [Fact]
        public void APositionsConditionsOpenOnlyWithTheJobConditionPrivilege()
        {
            var controller = Open(new JobController(new JobService(), null), User());
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(controller.SaveJobCondition((int?)null)).ViewName);
        }

        [Fact]
        public void UndeclaredPositionsAreClosedToCandidatesWithoutTheRecruitmentLicence()
        {
            var controller = Open(new RecruitEmployeeUndeclaredPositionController(new RecruitEmployeeUndeclaredPositionService(), new JobService(), new RecruitEmployeeService()), User());
            var settings = new AppSettings();
            settings.ModulesLicenses[SystemModules.Recruitment] = false;
            HttpContext.Current.Application["AppSettings"] = settings;
            try
            {
                Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(controller.Index()).ViewName);
                Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(controller.Save("P1", 4)).ViewName);
                Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(controller.Delete("P1", 4)).ViewName);
            }
            finally
            {
                HttpContext.Current.Application.Remove("AppSettings");
            }
        }
    }
}
