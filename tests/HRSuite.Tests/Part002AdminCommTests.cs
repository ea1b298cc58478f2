using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;
using BLL.Housing.Services;
using Dapper;
using ERPWeb.Areas.Meeting;
using ERPWeb.Areas.Training.Services;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Meeting;
using Models.SSTWebClients;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The AdminComm, Meeting, Training, Housing, General and Dashboard areas of 002, called as MVC calls them with a signed-in
    /// user in the session (the meeting and training web APIs are a listener on 127.0.0.1; only the transactions tracking report
    /// reads the SQL Server replacement).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AdminCommTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static LoggedUser User(params int[] privileges)
        {
            return new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
        }

        private static LoggedUser ApiUser(ClientApi api, string prefix)
        {
            var user = User();
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = prefix, IsActive = true });
            return user;
        }

        [Fact]
        public void AdminCommScreensRefuseAUserWithoutTheirPrivilege()
        {
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ERPWeb.Areas.AdminComm.Controllers.ActionTypeController(), User())
                .Save(new Models.AdminComm.ActionTypeModel())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ERPWeb.Areas.AdminComm.Controllers.PriorityDegreeController(), User()).Delete(3)).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ERPWeb.Areas.AdminComm.Controllers.TransactionTypeController(), User()).Save((int?)4)).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ERPWeb.Areas.AdminComm.Controllers.TransactionNotesController(), User()).Index(1, 1)).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ERPWeb.Areas.AdminComm.Controllers.EmpTransactionArchiveController(), User()).Index()).ViewName);
        }

        [Fact]
        public void AnInvalidFormIsAnsweredWithItsFirstErrorBeforeAnyDatabaseWork()
        {
            var actionType = Open(new ERPWeb.Areas.AdminComm.Controllers.ActionTypeController(), User((int)AdminCommPrivileges.Save_ActionType));
            actionType.ModelState.AddModelError("Name", "Name is required");
            var result = actionType.Save(new Models.AdminComm.ActionTypeModel());
            Assert.Equal(false, Field(result, "IsSuccessful"));
            Assert.Contains("Name is required", (string)Field(result, "Message"));

            var regulation = Open(new ERPWeb.Areas.General.Controllers.CompanyRegulationController(), User((int)CommonPrivileges.SaveCompanyRegulation));
            regulation.ModelState.AddModelError("FilePath", "File is required");
            var saved = regulation.Save(new CompanyRegulationModel());
            Assert.Equal(false, Field(saved, "success"));
            Assert.Contains("File is required", (string)Field(saved, "error"));
        }

        [Fact]
        public void HousingAndTheAcademicRequestsChartNeedTheirPrivilege()
        {
            var housing = Open(new ERPWeb.Areas.Housing.Controllers.EmployeesHousingController(new HousingTransactionService(), new HousingLookupService()), User());
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(housing.Save(new Models.Housing.HousingTransactionModel())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(housing.Delete(2)).ViewName);

            var chart = Open(new ERPWeb.Areas.Dashboard.Controllers.AcademicRequestsChartController(), User());
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(chart.Index(new Models.Dashboard.DashboardModelSearch())).ViewName);
        }

        /// <summary>
        /// The transactions tracking report as its report service gives it, in an application domain rooted at the site (the report
        /// definition is read from the site's folder): in a location of the test's own, user 7 registered one transaction and user
        /// 8 another; user 7, asking the report with user 8's code where the screen puts the user, gets his own transaction only,
        /// as the screen's Excel export gives it.
        /// </summary>
        [Fact]
        public void TheTransactionsTrackingReportListsTheSignedInUsersTransactionsWhicheverUserCodeItIsAskedWith() =>
            SiteDomain.Run("erpweb-tracking", typeof(Part002AdminCommTests), nameof(TheTransactionsTrackingReportListsTheSignedInUsersTransactionsInSite));

        private static void TheTransactionsTrackingReportListsTheSignedInUsersTransactionsInSite()
        {
            int location;
            using (var connection = new SqlConnection(Branch))
            {
                location = connection.ExecuteScalar<int>("SELECT ISNULL(MAX(LocationCode), 0) + 1 FROM Location");
                connection.Execute("INSERT INTO Location (LocationCode, Name, Arabic_Name) VALUES (@location, @name, @name); " +
                    "INSERT INTO AC_Transaction (Subject, TransactionStatusCode, TransactionDate, IsExternal, LocationCode, CreatedBy) " +
                    "VALUES (@mine, 1, GETDATE(), 0, @location, 7), (@theirs, 1, GETDATE(), 0, @location, 8)",
                    new { location, name = "Tracking " + location, mine = "Mine " + location, theirs = "Theirs " + location });
            }
            Begin("tracking", User(), Branch, new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("AdminComm/ReportTransactionTracking", "", new StringWriter())));
            string folder = "App_Data/Branch1/Temp/" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/" + folder));
            File.WriteAllText(HttpContext.Current.Server.MapPath("~/" + folder + "/TransactionsTracking.trdx"), "<Report Name=\"Transactions tracking\" />");
            try
            {
                // locations, issuing authorities, serial, status, kind, from and to dates, authorities waited at, user
                string query = "name=" + string.Join("+", location + ",", "", "", "0", "0", "", "", "", "8");
                var answer = new ERPWeb.Areas.AdminComm.Controllers.ReportTransactionTrackingServiceController().Get(folder + "/TransactionsTracking.trdx?" + query);
                string pdf = Encoding.ASCII.GetString(answer.Content.ReadAsByteArrayAsync().Result);
                Assert.Contains("Mine " + location, pdf);
                Assert.DoesNotContain("Theirs " + location, pdf);
            }
            finally
            {
                Directory.Delete(HttpContext.Current.Server.MapPath("~/" + folder), true);
            }
        }

        [Fact]
        public void MeetingTopicsAreSearchedOnTheClientsErpApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"Items\":[{\"TopicCode\":1},{\"TopicCode\":2}],\"Count\":12}");

                var controller = Open(new ERPWeb.Areas.Meeting.Controllers.TopicController(new ApiMeetingService(new IntegrationManager())), ApiUser(ClientApi.ERP, prefix));
                var result = controller.Topic_Read(new DataSourceRequest { Page = 1, PageSize = 2 }, new QuickSearchModel()).Result;

                var asked = served.Result;
                Assert.Equal("POST /Topic/TopicSearch", asked.Method + " " + asked.Path);
                Assert.Equal(12, Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(result).Data).Total);
            }
        }

        [Fact]
        public void EditingAMeetingStampsItsCodeOnEveryRowItHolds()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"MeetingCode\":5}");

                var model = new MeetingModel { MeetingCode = 5 };
                model.MeetingTopics.Add(new MeetingTopicModel { TopicCode = 1 });
                model.MeetingMembers.Add(new MeetingMemberModel { MemberCode = 2 });
                model.MeetingBranchs.Add(new MeetingBranchModel { BranchCode = 3 });
                model.MeetingCategories.Add(new MeetingCategoryModel { MemberCategoryCode = 4 });
                var controller = Open(new ERPWeb.Areas.Meeting.Controllers.MeetingController(new ApiMeetingService(new IntegrationManager())), ApiUser(ClientApi.ERP, prefix));
                var result = controller.Save(model).Result;

                var asked = served.Result;
                Assert.Equal("PUT /Meeting/5", asked.Method + " " + asked.Path);
                Assert.Equal(true, Field(result, "Status"));
                Assert.Equal(5, model.MeetingTopics[0].MeetingCode);
                Assert.Equal(5, model.MeetingMembers[0].MeetingCode);
                Assert.Equal(5, model.MeetingBranchs[0].MeetingCode);
                Assert.Equal(5, model.MeetingCategories[0].MeetingCode);
            }
        }

        [Fact]
        public void TopicsAndMembersAddedToAMeetingAreSavedWithIt()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var controller = Open(new ERPWeb.Areas.Meeting.Controllers.MeetingController(new ApiMeetingService(new IntegrationManager())), ApiUser(ClientApi.ERP, prefix));
                var served = LocalApi.ServeOnce(listener, 200, "{\"TopicCode\":1,\"Name\":\"Budget\"}");
                controller.AddMeetingTopic(1).Wait();
                served = LocalApi.ServeOnce(listener, 200, "{\"MemberCode\":2,\"Name\":\"Ali\"}");
                controller.AddMeetingMember(2).Wait();
                served = LocalApi.ServeOnce(listener, 200, "{\"MeetingCode\":5}");
                var model = new MeetingModel { MeetingCode = 5 };
                Assert.Equal(true, Field(controller.Save(model).Result, "Status"));

                Assert.Equal("PUT /Meeting/5", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(new[] { 1 }, model.MeetingTopics.ConvertAll(p => p.TopicCode).ToArray());
                Assert.Equal(new[] { 2 }, model.MeetingMembers.ConvertAll(p => p.MemberCode).ToArray());
            }
        }

        [Fact]
        public void PuttingACoursePlanOnHoldIsSentToTheTrainingApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"CoursePlanCode\":3,\"Status\":0}");

                var controller = Open(new ERPWeb.Areas.Training.Controllers.CoursePlanController(new ApiTrainingService(new IntegrationManager())), ApiUser(ClientApi.Training, prefix));
                var result = controller.ChangeCoursePlanStatus(3, 0).Result;

                var asked = served.Result;
                Assert.Equal("POST /CoursePlan/ChangeCoursePlanStatus", asked.Method + " " + asked.Path);
                Assert.Equal(true, Field(result, "result"));
                Assert.Equal(Models.Training.Resources.CoursePlanRes.TheCourseStatusHasBeenChangedTheTrainingCourseplanisonHoldMsg, Field(result, "message"));
            }
        }
    }
}
