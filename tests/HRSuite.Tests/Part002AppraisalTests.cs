using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.Appraisal.Controllers;
using ERPWeb.Areas.Appraisal.Services;
using ERPWeb.Areas.PMS.Services;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The Appraisal area of 002, called as MVC calls it with a signed-in user in the session (no SQL Server here;
    /// the appraisal web API is a listener on 127.0.0.1).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AppraisalTests
    {
        private static LoggedUser User(params int[] privileges)
        {
            return new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
        }

        /// <summary>A user of a client whose performance (PMS) API is served at the prefix.</summary>
        private static LoggedUser PmsUser(string prefix, params int[] privileges)
        {
            var user = User(privileges);
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.PMS, ApiUrl = prefix, IsActive = true });
            return user;
        }

        [Fact]
        public void CategoriesAreReadFromThePerformanceApiAndADeleteTheApiRefusesFails()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var user = PmsUser(prefix, (int)AppraisalPrivileges.Delete);
                var controller = Open(new AppraisalCategoryApiController(new ApiAppraisalService(new IntegrationManager())), user);

                var served = LocalApi.ServeOnce(listener, 200, "{\"Items\":[{\"AppraisalCategoryCode\":3,\"Name\":\"Skills\"}],\"Count\":9}");
                var read = controller.AppraisalCategory_Read(new DataSourceRequest { Page = 2, PageSize = 1 }, new QuickSearchModel()).Result;
                Assert.Equal("POST /AppraisalCategory/GetAppraisalCategoriesSearch", served.Result.Method + " " + served.Result.Path);
                var grid = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(read).Data);
                Assert.Equal(9, grid.Total);

                // The API answers the delete but with false: the row was not removed.
                served = LocalApi.ServeOnce(listener, 200, "false");
                var deleted = Assert.IsType<JsonResult>(controller.Delete(3).Result).Data;
                Assert.Equal("DELETE", served.Result.Method);
                Assert.Equal(false, Member(deleted, "success"));
            }
        }

        [Fact]
        public void ThePerformanceSystemSearchIsPostedToTheClientsPerformanceApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var user = PmsUser(prefix);
                Open(new AppraisalLookupController(null), user);

                var served = LocalApi.ServeOnce(listener, 200, "{\"Items\":[{},{}],\"Count\":2}");
                var response = new ApiPerformanceSystemService(new IntegrationManager())
                    .GetMeasureTools_Read(new Models.PMS.PerformanceSystem.PerformanceCommonSearchModel { SrchQuickSearch = "speed" }).Result;
                Assert.Equal("POST /MeasureTool/GetMeasureToolSearch", served.Result.Method + " " + served.Result.Path);
                Assert.True(response.IsSucceded);
                Assert.Equal(2, response.Response.Count);
            }
        }

        [Fact]
        public void CategorySaveNeedsThePrivilegeAndAValidForm()
        {
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(
                Open(new AppraisalCategoryApiController(new ApiAppraisalService(new IntegrationManager())), User()).Save(new AppraisalCategoryModel()).Result).ViewName);

            var controller = Open(new AppraisalCategoryApiController(new ApiAppraisalService(new IntegrationManager())), User((int)AppraisalPrivileges.Save));
            controller.ModelState.AddModelError("Name", "Name is required");
            var data = Assert.IsType<JsonResult>(controller.Save(new AppraisalCategoryModel()).Result).Data;
            Assert.Equal(false, Member(data, "success"));
            Assert.Contains("Name is required", (string)Member(data, "error"));
        }

        [Fact]
        public void AnElementsEmployeesWithPositionsButNoSectionsAreReadFromTheApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var user = PmsUser(prefix);
                var controller = Open(new AppraisalElementApiController(new ApiAppraisalService(new IntegrationManager())), user);

                var served = LocalApi.ServeOnce(listener, 200, "[{\"EmployeeCode\":4}]");
                var positions = new List<AppraisalElementPositionModel> { new AppraisalElementPositionModel { PositionCode = "P1" } };
                var read = controller.AppraisalElementEmployees_Read(new DataSourceRequest(), 3, positions, null).Result;
                Assert.Equal("GET /AppraisalElement/GetAppraisalElementEmployees", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(1, Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(read).Data).Total);
            }
        }

        [Fact]
        public void ASupervisorsSectionNeedsEmployeesUnlessItIsWhole()
        {
            var controller = Open(new EmployeesPrivilegeController(null), User((int)AppraisalPrivileges.EmployeesPrivilege));
            var sections = new List<SupervisorPrivilegeSectionModel>
            {
                new SupervisorPrivilegeSectionModel { SectionCode = "01", SectionName = "Sales", AllEmployee = true, IsSelected = true },
                new SupervisorPrivilegeSectionModel { SectionCode = "02", SectionName = "Stores", AllEmployee = false, IsSelected = true }
            };
            var employees = new List<SupervisorPrivilegeEmployeeModel> { new SupervisorPrivilegeEmployeeModel { EmployeeCode = 4, SectionCode = "01" } };
            var data = Assert.IsType<JsonResult>(controller.SaveUserSections(sections, employees, 1)).Data;
            Assert.Equal(false, Member(data, "success"));
            Assert.Contains("Stores", (string)Member(data, "message"));
        }

        [Fact]
        public void ScreensRefuseAUserWithoutTheirPrivilege()
        {
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new PromotionStatusController(null), User()).Save((int?)null)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new CurvelevelApiController(null), User()).Save((int?)5).Result).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new EvaluationPresidentsReportController(), User()).Index()).ViewName);
        }
    }
}
