using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Newtonsoft.Json.Linq;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// The overtime, group overtime and closing exceptions screens, called as MVC calls them with a
    /// signed-in user in the session; the web API is a listener on 127.0.0.1, or the web API stand-in (127.0.0.1:8090) with the
    /// SQL Server replacement where a request is filed.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowOverTimeTests
    {
        private static T Open<T>(T controller, LoggedUser user) where T : Controller => SignedIn.Open(controller, user, SignedIn.Utc);

        private static LoggedUser User(ClientApi api = ClientApi.ERP, string url = null)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(), Client = new ClientModel() };
            if (url != null)
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = url, IsActive = true });
            return user;
        }

        [Fact]
        public void AClosingExceptionIsNotSavedUntilAnEmployeeIsChosenAndChosenEmployeesCanBeTakenBack()
        {
            // No API is set for the user: an empty choice must be refused before any call is made.
            var controller = Open(new ClosingExceptionsController(new ApiWorkFlowService(new IntegrationManager(), null)), User());

            var refused = JObject.FromObject(((JsonResult)controller.Save(new RequestTypeClosingExceptionModel { RequestTypeId = 5 }).Result).Data);
            Assert.False((bool)refused["status"]);
            Assert.Equal(CommonRes.MsgSelectAtLeastOneRecord, (string)refused["message"]);

            controller.SaveSelectedEmployeeToSave(new List<EmployeeClosingExceptionModel> { new EmployeeClosingExceptionModel { EmployeeCode = 11 }, new EmployeeClosingExceptionModel { EmployeeCode = 12 } });
            controller.DeleteSelectedEmployee(11);
            var chosen = JObject.FromObject(((JsonResult)controller.GridSelectedEmployeesToSave_Read(new Kendo.Mvc.UI.DataSourceRequest())).Data);
            Assert.Equal(1, (int)chosen["Total"]);
            Assert.Equal(12, (int)chosen["Data"][0]["EmployeeCode"]);
        }

        [Fact]
        public void AFinalOvertimeSignatureWithoutAReplyIsRefusedBeforeAnySave()
        {
            var controller = Open(new OverTimeRequestFinalSignatureApiController(new ApiWorkFlowService(new IntegrationManager(), null)), User());

            var rows = new List<ApiOverTimeRequestFinalSignatureModel> { new ApiOverTimeRequestFinalSignatureModel { OverTimeRequestFinalSignatureId = 3, OverTimeRequestId = 30, Approved = 0 } };
            var data = JObject.FromObject(((JsonResult)controller.Save(rows).Result).Data);

            Assert.False((bool)data["result"]);
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, (string)data["Message"]);
        }

        [Fact]
        public void AGroupOvertimeSectionsBudgetAndActualComeFromTheErpApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"Budget1\":12,\"Actual\":9}");
                var controller = Open(new OverTimeSymphonyRequestApiController(new ApiWorkFlowService(new IntegrationManager(), null)), User(ClientApi.ERP, prefix));

                var result = (JsonResult)controller.GetSectionBudgetDetails("S01").Result;
                var asked = served.Result;

                Assert.Equal("GET", asked.Method);
                Assert.StartsWith("/OverTimeSymphonyRequest/GetBudgetDetailsBysectionCode", asked.Path);
                Assert.Contains("sectionCode=S01", asked.Url);
                var data = JObject.FromObject(result.Data);
                Assert.Equal(12, (int)data["budget"]);
                Assert.Equal(9, (int)data["actual"]);
            }
        }

        [Fact]
        public void AGroupOvertimeForTwoEmployeesWhoseFirstSaveFailsIsNotReportedSaved()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var first = LocalApi.ServeOnce(listener, 500, "\"Error\"");
                first.ContinueWith(_ => LocalApi.ServeOnce(listener, 200, "{}"));
                var controller = Open(new OverTimeSymphonyRequestApiController(new ApiWorkFlowService(new IntegrationManager(), null)), User(ClientApi.ERP, prefix));
                var employees = new[] { "2", "3" }.Select(code => new OverTimeSymphonyRequestEmployeeModel { EmployeeCodeStr = code, RequestDate = new DateTime(2026, 3, 14) }).ToList();

                var data = JObject.FromObject(((JsonResult)OnSite(() => controller.Add(new OverTimeRequestAddingModel { OvertimeRequestEmployees = employees }))).Data);

                Assert.Equal("POST", first.Result.Method);
                Assert.False((bool)data["success"]);
            }
        }

        [Fact]
        public void AnEmployeesOvertimeTrackAndHoursAreAskedOfTheirOwnAttendanceApiAction()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"TrackId\":6,\"TrackName\":\"Overload\",\"IsOverloadBudget\":true,\"SalaryForHour\":52.5}");
                var controller = Open(new OverTimeRequestApiController(new ApiWorkFlowService(new IntegrationManager(), null)), User(ClientApi.Attendance, prefix));

                var data = JObject.FromObject(((JsonResult)controller.GetEmployeeTrackOverTimeHoursCount(12).Result).Data);

                Assert.Equal("GET /OverTimeRequest/GetEmployeeTrackOverTimeHoursCount/12", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(6, (int)data["TrackId"]);
                // employee 12's hourly cost goes to no user who may not see his cost
                Assert.Equal(JTokenType.Null, data["SalaryForHour"].Type);
                served = LocalApi.ServeOnce(listener, 200, "{\"TrackId\":6,\"SalaryForHour\":52.5}");
                Assert.Equal(JTokenType.Null, JObject.FromObject(((JsonResult)controller.GetEmployeeInfo(12).Result).Data)["costForHour"].Type);
            }
        }

        [Fact]
        public void AGroupOvertimeSignatureNeedsTheApprovalPrivilegeAndAReply()
        {
            var refusedUser = Open(new OverTimeSymphonyRequestSignatureController(), User());
            var model = new OverTimeSymphonyRequestSignatureModel { OverTimeRequestSignatureId = 4, OverTimeRequestId = 40, Approved = 0 };
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refusedUser.Save(model)).ViewName);

            // With the privilege, a signature without a reply is refused before the database is asked.
            var user = User();
            user.UserPrivileges.Add(ERPWeb.Enums.SystemPages.OverTimeApproval);
            var controller = Open(new OverTimeSymphonyRequestSignatureController(), user);
            var data = JObject.FromObject(((JsonResult)controller.Save(model)).Data);
            Assert.False((bool)data["flag"]);
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, (string)data["message"]);
        }

        [Fact]
        public void AnOvertimeApiRequestFiledWithADateAndTimesReadsThemBack()
        {
            // admin on the branch database and the web API stand-in (127.0.0.1:8090): the request goes on the type's default track
            const string branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            var user = User(ClientApi.Attendance, "http://127.0.0.1:8090/Attendance");
            user.UserCode = 1;
            user.SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = branch };
            OverTimeRequestApiController Controller()
            {
                SignedIn.Begin("overtime", user, branch);
                return SignedIn.Open(new OverTimeRequestApiController(new ApiWorkFlowService(new IntegrationManager(), null)));
            }
            int employee = 800000 + new Random().Next(99999);
            var date = new DateTime(2026, 3, 14).AddDays(employee % 300);

            var saved = OnSite(() => Controller().Save(new ApiOverTimeRequestModel { EmployeeId = employee, RequestDate = date,
                TimeFrom = new TimeSpan(22, 15, 0), TimeTo = new TimeSpan(1, 0, 0), IsNextDay = true, HoursCount = 2, MinutesCount = 45 }));
            Assert.Equal(true, Field(saved, "status"));

            var row = Assert.Single(Rows<OverTimeRequestGridModel>(OnSite(() => Controller().OverTimeRequest_Read(All, new RequestSearch()))), r => r.EmployeeId == employee);
            Assert.Equal(date, row.RequestDate);
            Assert.Equal(2, row.HoursCount);
            Assert.Equal(45, row.MinutesCount);
            var details = (ApiOverTimeRequestModel)Assert.IsType<ViewResult>(OnSite(() => Controller().Details(row.OverTimeRequestId.Value))).Model;
            Assert.Equal(new TimeSpan(22, 15, 0), details.TimeFrom);
            Assert.Equal(new TimeSpan(1, 0, 0), details.TimeTo);
            Assert.True(details.IsNextDay);
        }
    }
}
