using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Dapper;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// The workflow screens of signature management, air ticket signatures and follow requests of 002, called as MVC calls them
    /// with a signed-in user in the session; the workflow web API is a listener on 127.0.0.1 or the stand-in (request types, tracks,
    /// employees' tracks: the branch database's tables the approval chain reads).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowTrackTests
    {
        private static T Open<T>(T controller, LoggedUser user) where T : Controller => SignedIn.Open(controller, user, SignedIn.Utc);

        private static LoggedUser User(string apiUrl, params int[] privileges)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = apiUrl, IsActive = true });
            return user;
        }

        private static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        [Fact]
        public void SignatureManagementNeedsItsPrivilegesToOpenAndToHandSignaturesOver()
        {
            var index = Open(new ChangeRequestsSignaturesController(), User("http://127.0.0.1:1/")).Index();
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(index).ViewName);

            var rows = new List<ChangeRequestsSignaturesModel> { new ChangeRequestsSignaturesModel { RequestTypeCode = 56, RequestSignatureCode = 3 } };
            var save = Open(new ChangeRequestsSignaturesController(), User("http://127.0.0.1:1/", (int)SystemTasks.ChangeRequestsSignatures)).SaveRequetsSignatures(9, rows);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(save).ViewName);
        }

        [Fact]
        public void AnAirTicketSignatureWithoutAReplyIsRefusedBeforeAnythingIsSent()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var controller = Open(new AirTicketRequestSignatureController(service), User("http://127.0.0.1:1/"));
            var data = Assert.IsType<JsonResult>(controller.Save(new AirTicketRequestSignatureModel { AirTicketRequestSignatureCode = 4, Approved = 0 }).Result).Data;
            Assert.Equal(false, Member(data, "status"));
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, Member(data, "message"));
        }

        [Fact]
        public void ClosingAFollowRequestPostsItToTheWorkflowApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var controller = Open(new FollowRequestController(new ApiWorkFlowService(new IntegrationManager(), null)), User(prefix));
                var served = LocalApi.ServeOnce(listener, 200, "1");
                var data = Assert.IsType<JsonResult>(controller.CloseFollowRequest(12, true).Result).Data;
                Assert.Equal("POST /" + ApiEndPoints.CloseFollowRequest, served.Result.Method + " " + served.Result.Path);
                Assert.Equal(true, Member(data, "status"));
                Assert.Equal(ValidationMessageRes.SaveSuccess, Member(data, "message"));
            }
        }

        [Fact]
        public void RequestTypeScreensNeedTheirPrivileges()
        {
            var user = User("http://127.0.0.1:1/", (int)WorkFlowPrivileges.AddRequestType);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new RequestTypeController(), user).Save((int?)3)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new RequestTypeController(), user).Save(new RequestTypeModel())).ViewName);
        }

        [Fact]
        public void ATrackIsSavedOnlyWithTheAddOrEditTrackPrivilegeNotTheCheckOptionsOne()
        {
            var editor = User("http://127.0.0.1:1/", (int)WorkFlowPrivileges.ViewCheckTrackOptions, (int)WorkFlowPrivileges.EditTracks);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new TrackController(), editor).Save(new TrackModel { TrackId = 0 })).ViewName);
            var adder = User("http://127.0.0.1:1/", (int)WorkFlowPrivileges.ViewCheckTrackOptions, (int)WorkFlowPrivileges.AddTracks);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new TrackController(), adder).Save(new TrackModel { TrackId = int.MaxValue })).ViewName);
        }

        [Fact]
        public void AskingWhetherASectionsEmployeesHaveTracksGoesToTheApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var controller = Open(new EmployeeTrackApiController(null, new ApiWorkFlowService(new IntegrationManager(), null)), User(prefix));
                var served = LocalApi.ServeOnce(listener, 200, "true");
                var data = Assert.IsType<JsonResult>(controller.CheckEmployeesHaveTrack("1", "2", "3", new List<int> { 56 }).Result).Data;
                Assert.Equal("POST /" + ApiEndPoints.CheckEmployeesHaveTrack, served.Result.Method + " " + served.Result.Path);
                Assert.Equal(true, Member(data, "isFound"));
            }
        }

        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        /// <summary>The controller opened for admin on the branch database, the client's APIs at the web API stand-in (127.0.0.1:8090), which works on that database.</summary>
        private static T OpenAdmin<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", EmployeeCode = 1, UserPrivileges = new List<int>(), Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel { BranchId = 1, ClientCode = 1, ServerName = "127.0.0.1,1433", DatabaseName = "SSTBranch", BranchAppConnection = Branch } };
            foreach (var api in new[] { ClientApi.Workflow, ClientApi.ERP, ClientApi.Personal, ClientApi.Attendance })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            Open(controller, user);
            HttpContext.Current.Session["BranchAppConnection"] = Branch;
            return controller;
        }

        [Fact]
        public void ARequestTypeOfTheBranchDatabaseIsTheOneTheRequestTypeScreenShowsEditsAndDeletes()
        {
            string name = "type " + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var connection = new SqlConnection(Branch))
            {
                int id = connection.ExecuteScalar<int>("INSERT INTO WF_RequestType (RequestTypeName, RequestTypeNameEn) VALUES (@name, @name); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { name });
                var shown = (ApiRequestTypeModel)Assert.IsType<ViewResult>(OpenAdmin(new RequestTypeApiController(new ApiWorkFlowService(new IntegrationManager(), null))).Save((int?)id).Result).Model;
                Assert.Equal(name, shown.RequestTypeName);

                shown.RequestTypeName = name + " edited";
                shown.SignatureApprovedCommentMandatory = true;
                var saved = OpenAdmin(new RequestTypeApiController(new ApiWorkFlowService(new IntegrationManager(), null))).Save(shown).Result;
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(saved).Data, "Success"));
                Assert.Equal(1, connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_RequestType WHERE RequestTypeId = @id AND SignatureApprovedCommentMandatory = 1 " +
                    "AND (RequestTypeName = @edited OR RequestTypeNameEn = @edited)", new { id, edited = name + " edited" }));

                var deleted = OpenAdmin(new RequestTypeApiController(new ApiWorkFlowService(new IntegrationManager(), null))).Delete(id).Result;
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(deleted).Data, "Success"));
                Assert.Equal(0, connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_RequestType WHERE RequestTypeId = @id", new { id }));
            }
        }

        [Fact]
        public void ATrackSavedOnTheTrackScreenIsOneOfTheBranchDatabaseAndItsDeleteTakesItsSteps()
        {
            int type = 900000 + new Random().Next(99999);
            var saved = OpenAdmin(new TrackApiController(new ApiWorkFlowService(new IntegrationManager(), null))).Save(new ApiCompleteTrackModel { RequestTypeId = type }).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(saved).Data, "success"));
            using (var connection = new SqlConnection(Branch))
            {
                int track = connection.QuerySingle<int>("SELECT TrackId FROM WF_Track WHERE RequestTypeId = @type", new { type });
                connection.Execute("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1)", new { track });

                var deleted = OpenAdmin(new TrackApiController(new ApiWorkFlowService(new IntegrationManager(), null))).Delete(track).Result;
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(deleted).Data, "success"));
                Assert.Equal(0, connection.ExecuteScalar<int>("SELECT (SELECT COUNT(1) FROM WF_Track WHERE TrackId = @track) + (SELECT COUNT(1) FROM WF_TrackDetail WHERE TrackId = @track)", new { track }));
            }
        }

        [Fact]
        public void AFingerprintRequestFormOpensOnTheTypesDefaultTrackAtTheLastClosedMonth()
        {
            var controller = OpenAdmin(new FingerPrintRequestApiController(new ApiWorkFlowService(new IntegrationManager(), null)));
            var form = Assert.IsType<ViewResult>(OnSite(() => controller.Save((long?)null, null)));
            using (var connection = new SqlConnection(Branch))
            {
                Assert.Equal(connection.QuerySingle<int>("SELECT TrackId FROM WF_Track WHERE RequestTypeId = 6 AND IsDefault = 1"), ((ApiFingerPrintRequestModel)form.Model).TrackCode);
                var closed = connection.QueryFirst("SELECT TOP 1 PYear, Period FROM Closing ORDER BY PYear DESC, Period DESC");
                Assert.Equal(new DateTime((int)closed.PYear, (int)closed.Period, 1), (DateTime)form.ViewBag.MonthStartDate);
            }
        }

        [Fact]
        public void AFingerprintRequestSavedListsItsSignatureWithTheIdsTheSignFormTakesAndItsSignatureApprovesIt()
        {
            var day = new DateTime(2000, 1, 1).AddDays(new Random().Next(9000));
            var saved = OnSite(() => OpenAdmin(new FingerPrintRequestApiController(new ApiWorkFlowService(new IntegrationManager(), null)))
                .Save(new ApiFingerPrintRequestModel { EmployeeId = 1, RequestDate = day, RecordAddBy = 1 }));
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(saved).Data, "Item1"));

            Func<List<FingerPrintRequestSignatureGridModel>> listed = () => ((IEnumerable<FingerPrintRequestSignatureGridModel>)((Kendo.Mvc.UI.DataSourceResult)Assert.IsType<JsonResult>(
                OnSite(() => OpenAdmin(new FingerPrintRequestSignatureApiController(new ApiWorkFlowService(new IntegrationManager(), null)))
                    .FingerPrintRequest_Read(new Kendo.Mvc.UI.DataSourceRequest { Page = 1, PageSize = 1000 }, new RequestSearch(), null))).Data).Data)
                .Where(p => p.RequestDate == day).ToList();
            var row = Assert.Single(listed());
            Assert.True(row.FingerPrintRequestSignatureId > 0 && row.FingerPrintRequestId > 0);

            var signed = OnSite(() => OpenAdmin(new FingerPrintRequestSignatureApiController(new ApiWorkFlowService(new IntegrationManager(), null))).Save(
                new List<ApiFingerPrintRequestSignatureModel> { new ApiFingerPrintRequestSignatureModel { FingerPrintRequestSignatureId = row.FingerPrintRequestSignatureId, FingerPrintRequestId = row.FingerPrintRequestId, Approved = 1 } }));
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(signed).Data, "IsSuccess"));
            Assert.Empty(listed());
            Assert.Equal(1, OnSite(() => new ApiWorkFlowService(new IntegrationManager(), null).GetFingerPrintRequest(row.FingerPrintRequestId)).Response.DepartmentApproval);
        }

        [Fact]
        public void AnEmployeePutOnATrackOnTheApiEmployeeTrackScreenIsOnItForHisNextRequest()
        {
            int track;
            string name = "employee track " + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var connection = new SqlConnection(Branch))
                track = connection.ExecuteScalar<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault) VALUES (@name, @name, 1, 1, 0); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS INT)", new { name });
            var tracks = new List<ApiEmployeeTrackModel> { new ApiEmployeeTrackModel { EmployeeCode = 3, RequestTypeId = 1, TrackId = track } };

            var saved = OpenAdmin(new EmployeeTrackApiController(null, new ApiWorkFlowService(new IntegrationManager(), null))).Save(tracks, false, 3).Result;

            Assert.Equal(true, Member(Assert.IsType<JsonResult>(saved).Data, "status"));
            Assert.Equal(track, new BLL.WorkFlow.EmployeeTrackRepository(Branch, Languages.English).GetEmployeeTrack(3, 1)?.TrackId);
            var listed = (IEnumerable<ApiEmployeeTrackModel>)((Kendo.Mvc.UI.DataSourceResult)Assert.IsType<JsonResult>(OnSite(() => OpenAdmin(new EmployeeTrackApiController(null,
                new ApiWorkFlowService(new IntegrationManager(), null))).EmployeeTrack_Read(new Kendo.Mvc.UI.DataSourceRequest { Page = 1, PageSize = 1000 }, new SerchEmpTrackModel()))).Data).Data;
            Assert.Contains(listed, p => p.EmployeeCode == 3 && p.TrackId == track && p.TrackName == name);
        }

        [Fact]
        public void AnEmployeesVacationRowOnTheOtherTrackScreenShowsHisVacationTrackNotAnotherTypesOfTheSameCode()
        {
            using (var connection = new SqlConnection(Branch))
            {
                int permission = connection.ExecuteScalar<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault) VALUES (N'p', N'p', 2, 1, 0); SELECT CAST(SCOPE_IDENTITY() AS INT)");
                int vacation = connection.ExecuteScalar<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault) VALUES (N'v', N'v', 11, 1, 0); SELECT CAST(SCOPE_IDENTITY() AS INT)");
                connection.Execute("INSERT INTO WF_OtherEmployeeTrack (EmployeeCode, RequestTypeId, OtherCode, TrackId) VALUES (2, 2, 1, @permission), (2, 11, 1, @vacation)", new { permission, vacation });
                try
                {
                    var controller = OpenAdmin(new OtherEmployeeTrackController());
                    ((LoggedUser)HttpContext.Current.Session["LoggedUser"]).UserPrivileges.Add((int)WorkFlowPrivileges.EditEmployeeTrack);
                    var form = Assert.IsType<ViewResult>(controller.Save((int?)2));
                    Assert.Equal(vacation, ((List<OtherEmployeeTrackModel>)form.ViewBag.employeeTrackDetails).Single(p => p.OtherCode == 1).TrackId);
                }
                finally
                {
                    connection.Execute("DELETE FROM WF_OtherEmployeeTrack WHERE EmployeeCode = 2");
                }
            }
        }
    }
}
