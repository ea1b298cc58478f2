using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using BLL.Housing.Services;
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
    /// user in the session (no SQL Server here; the meeting and training web APIs are a listener on 127.0.0.1).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AdminCommTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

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
