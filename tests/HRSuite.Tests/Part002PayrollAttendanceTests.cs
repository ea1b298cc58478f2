using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.Attendance.Controllers;
using ERPWeb.Areas.Payroll.Controllers;
using ERPWeb.Areas.WorkFlow;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Dashboard.Payroll;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The payroll dashboards' drill-downs and the attendance finger-area/machine screens of 002, called as MVC calls them with
    /// a signed-in user in the session (the workflow web API is a listener on 127.0.0.1; no SQL Server here).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002PayrollAttendanceTests
    {
        private static LoggedUser User(params int[] privileges) =>
            new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel(), UserSections = new List<string> { "S1" },
                UserEmployees = new List<int> { 3 }, UserEmployeesFullOption = new List<int> { 3 } };

        [Fact]
        public void PayrollDrillDownsNeedTheirPrivilegeAndListNothingOfASectionNotTheUsers()
        {
            var refused = Open(new EmployeeSalaryStatisticsController(), User()).Index(new EmployeeSalaryStatisticsSearch());
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);
            var allowed = Open(new EmployeeSalaryStatisticsController(), User((int)DashboardPrivileges.EmployeeSalaryStatistics)).Index(new EmployeeSalaryStatisticsSearch());
            Assert.NotEqual("Security/UnAuthorized", Assert.IsType<ViewResult>(allowed).ViewName);

            // A section outside the user's gives an empty grid without reading the payroll.
            var hires = Open(new NewHiringEmployeeController(), User(7017)).NewHiringEmployee_Read(new DataSourceRequest(), "S9", 2026, 1, "1");
            Assert.Empty(Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(hires).Data).Data.Cast<object>());
            var costs = Open(new EmployeesCostDistributionController(), User(7013)).EmployeesCostDistribution_Read(new DataSourceRequest(), "S9", 2026, null, true);
            Assert.Empty(Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(costs).Data).Data.Cast<object>());
        }

        [Fact]
        public void EmployeesOutsideTheirAreaAreReadFromTheWorkflowApiWithNoAreaAndAnInvalidFormIsRefused()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var user = User();
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = prefix, IsActive = true });
                var controller = Open(new FingerPrintsOutsideAreaController(new ApiWorkFlowService(new IntegrationManager(), null)), user);

                var served = LocalApi.ServeOnce(listener, 200, "{\"Items\":[{\"EmployeeCode\":3,\"FingerAreaCode\":9}],\"Count\":1}");
                var read = controller.FingerPrintsOutsideArea_Read(new DataSourceRequest { Page = 1, PageSize = 10 }, new RequestSearch()).Result;
                Assert.Equal("POST /FingerArea/GetEmployeeFingerPrintOutSideArea", served.Result.Method + " " + served.Result.Path);
                var row = Assert.IsType<EmployeeFingerAreaPointModel>(Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(read).Data).Data.Cast<object>().Single());
                Assert.Equal(3, row.EmployeeCode);
                Assert.Equal(0, row.FingerAreaCode);
            }

            var machines = Open(new MachineController(), User());
            machines.ModelState.AddModelError("MachineName", "The MachineName field is required.");
            var saved = machines.Save(new Models.Attendance.MachineModel());
            Assert.Equal(false, Field(saved, "success"));
            Assert.Contains("MachineName", (string)Field(saved, "responseText"));
        }

        [Fact]
        public void ProjectCheckInIsListedEditedAndDeletedByItsIdThroughTheWebApiStandIn()
        {
            int employee = 900000 + new System.Random().Next(99999);
            var user = User();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:8090/Workflow", IsActive = true });
            FingerPrintInOutProjectController Screen()
            {
                var controller = Open(new FingerPrintInOutProjectController(new ApiWorkFlowService(new IntegrationManager(), null)), user);
                HttpContext.Current.Session["Token"] = "test";
                return controller;
            }
            EmployeeFingerAreaPointModel Listed() => Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(Screen().FingerPrintInOutProject_Read(
                new DataSourceRequest { Page = 1, PageSize = 1000 }, new RequestSearch()).Result).Data).Data.Cast<EmployeeFingerAreaPointModel>()
                .SingleOrDefault(p => p.EmployeeCode == employee);

            Assert.Equal(true, Field(Screen().Save(new FingerPrintInProjectModel { EmployeeCode = employee, FingerAreaCode = 1 }).Result, "success"));
            var row = Listed();
            Assert.NotNull(row.Id);
            var edited = (FingerPrintInProjectModel)Assert.IsType<ViewResult>(Screen().Save(row.Id).Result).Model;
            edited.FingerAreaCode = 2;
            Screen().Save(edited).Wait();
            Assert.Equal(2, Listed().FingerAreaCode);
            Assert.Equal(true, Field(Screen().Delete(row.Id.Value).Result, "success"));
            Assert.Null(Listed());
        }
    }
}
