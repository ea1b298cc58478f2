using System;
using System.Collections;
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
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The workflow base controller and the scholarship and fingerprint type screens of 002 with their web API calls,
    /// called as MVC calls them with a signed-in user in the session; the workflow web API is a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowBaseTests
    {
        private static LoggedUser User(string workflowApi = null)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(), Client = new ClientModel() };
            if (workflowApi != null)
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = workflowApi, IsActive = true });
            return user;
        }

        [Fact]
        public void ReportFilterTurnsTheTickedDepartmentStatesIntoOneConditionAndKeepsTheUserToOwnEmployees()
        {
            var controller = Open(new WorkFlowBaseController(), User());

            string both = controller.GetFilterWfReport(new RequestSearch { DeptPending = true, DeptRefused = true, SrchSection = "O'Neil" }).ToString();
            Assert.StartsWith("where 1=1", both);
            Assert.Contains("And(DepartmentApproval = 0 or DepartmentApproval = 2)", both);
            Assert.DoesNotContain("DepartmentApproval = 1", both);
            Assert.Contains("Employees.SectionCode = 'O''Neil'", both);
            Assert.Contains("SecurityUserCode =7", both);

            string any = controller.GetFilterWfReport(new RequestSearch { RequestNotForEmployee = true }).ToString();
            Assert.DoesNotContain("DepartmentApproval", any);
            Assert.DoesNotContain("SecurityUserEmployee", any);
        }

        [Fact]
        public void AWorkflowNoticeToTwoUsersIsStoredOnceForEachOnTheBranchDatabase()
        {
            const string branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            int request = 900000000 + new Random().Next(99999999);
            var controller = Open(new WorkFlowBaseController(), User());
            var template = new EmailTemplateModel { EmailTemplateTypeCode = 1, Subject = "Request " + request, Body = "Signed" };

            Assert.True(controller.SendWorkFlowNotificationToUser(DateTime.Now, request, template, new List<int> { 1, 2 },
                new SendEmailDataThread { ConnectionString = branch, CurrentLanguage = Languages.English, UserCode = 1 }));

            using (var connection = new SqlConnection(branch))
                Assert.Equal(new[] { 1, 2 }, connection.Query<int>("SELECT u.UserCode FROM Notification n INNER JOIN NotificationUser u ON u.NotificationCode = n.NotificationCode " +
                    "WHERE n.EntityCode = @request ORDER BY u.UserCode", new { request }));
        }

        [Fact]
        public void ScholarshipTypeEditPutsTheModelsOwnCodeToTheWorkflowApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"ScholarshipTypeCode\":12}");
                Open(new WorkFlowBaseController(), User(prefix));

                var service = new ApiWorkFlowService(new IntegrationManager(), null);
                var response = service.EditScholarshipType(new ScholarshipTypeModel { ScholarshipTypeCode = 12 }, 99).Result;
                var asked = served.Result;

                Assert.Equal("PUT /ScholarshipType/12", asked.Method + " " + asked.Path);
                Assert.Equal(12, response.Response.ScholarshipTypeCode);
            }
        }

        [Fact]
        public void FingerPrintTypesForTracksAreOnlyTheProjectOnes()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200,
                    "[{\"FingerPrintTypeCode\":1,\"Name\":\"Office\",\"FingerPrintByProject\":false},{\"FingerPrintTypeCode\":2,\"Name\":\"Site\",\"FingerPrintByProject\":true}]");
                var controller = Open(new FingerPrintTypeController(new ApiWorkFlowService(new IntegrationManager(), null)), User(prefix));

                var result = controller.GetFingerPrintTypeForTrack().Result;
                served.Wait();

                var rows = ((IEnumerable)result.Data).Cast<LookUpModel>().ToList();
                Assert.Single(rows);
                Assert.Equal(2, rows[0].LookupCode);
                Assert.Equal("Site", rows[0].Name);
            }
        }
    }
}
