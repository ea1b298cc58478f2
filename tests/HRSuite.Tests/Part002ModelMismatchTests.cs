using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using BLL.Common;
using BLL.Personal;
using Dapper;
using ERPWeb.Areas.BasicData;
using ERPWeb.Areas.BasicData.Controllers;
using ERPWeb.Areas.Personal.Controllers;
using ERPWeb.Areas.Personal.Services;
using ERPWeb.Areas.Training.Controllers;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.Attendance;
using Models.Base;
using Models.BasicData;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;
using Models.Training;
using ERPWeb.Models;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// Jobs of 002 where a model, repository or table written later meets the first-commit code that reads or writes it:
    /// called through the controllers and repositories the screens use, on the SQL Server replacement (database
    /// SSTBranch) or a listener standing in for the web API, with the user in the session.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ModelMismatchTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly int Unique = new Random().Next(700000, 799999);

        private static T Open<T>(Func<T> make, string apiUrl = "http://127.0.0.1:1/", int userCode = 1, List<UserAuthorityModel> authorities = null) where T : Controller
        {
            var user = new LoggedUser { UserCode = userCode, UserName = "admin", IsAdmin = 1, LocationCode = 1, SelectedBranchId = 1, UserAuthorities = authorities,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                Client = new ClientModel { ClientCode = 1 } };
            foreach (ClientApi api in Enum.GetValues(typeof(ClientApi)))
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = apiUrl, IsActive = true });
            SignedIn.Begin("mismatch", user, Branch);
            return SignedIn.Open(make(), RouteTable.Routes);
        }

        private static void Execute(string sql, object parameters)
        {
            using (var connection = new SqlConnection(Branch))
                connection.Execute(sql, parameters);
        }

        [Fact]
        public void APersonalLookupWithoutACodeIsAddedNotEdited()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var asked = LocalApi.ServeOnce(listener, 200, "{\"NationalityCode\":4}");
                Open(() => new NationalityController(new ApiPersonalService(new IntegrationManager())), prefix).Save(new NationalityModel { Name = "Omani" }).Wait();
                Assert.Equal("POST /Nationality", asked.Result.Method + " " + asked.Result.Path);
            }
        }

        [Fact]
        public void CoursePlanTraineesAreTheActiveEmployeesOfTheChosenSectionsAndPositions()
        {
            string section = "S" + Unique;
            Execute("INSERT INTO Employee (EmployeeCode, English_Name, Active, LocationCode, SectionCode, PositionCode) VALUES " +
                    "(@first, N'Trainee', 1, 1, @section, N'P1'), (@second, N'Other position', 1, 1, @section, N'P2')", new { first = Unique, second = Unique + 1, section });
            var read = Open(() => new CoursePlanController(null)).CoursePlanEmployees_Read(new DataSourceRequest { Page = 1, PageSize = 100 }, null,
                new List<CoursePlanSectionModel> { new CoursePlanSectionModel { SectionCode = section } }, new List<CoursePlanPositionModel> { new CoursePlanPositionModel { PositionCode = "P1" } }, null);
            var trainees = ((DataSourceResult)Assert.IsType<JsonResult>(read).Data).Data.Cast<CoursePlanEmployeeModel>();
            Assert.Equal(new[] { Unique }, trainees.Select(t => t.EmployeeCode));
        }

        [Fact]
        public void TheWorkFlowNoticeCountsTheSignerTurnsOfEverySignatureTable()
        {
            Execute("INSERT INTO WF_LoanRequestSignature (LoanRequestId, StepNumber, UserId, Turn) VALUES (1, 1, @signer, 0), (2, 1, @signer, 0), (3, 2, @signer, 2)", new { signer = Unique });
            var all = (WorkFlowNotificationModel)Assert.IsType<JsonResult>(Open(() => new SharedLayoutController(null), userCode: Unique).GetWorkFlowNotifications()).Data;
            Assert.Equal(2, all.WorkFlowRequestTypesList.Single(t => t.RequestTypeId == (int)RequestType.LoanRequest).RequestTypeCount);
        }

        [Fact]
        public void TheAdminCommNoticeListsTheOpenTransactionsWithTheirDate()
        {
            var date = new DateTime(2026, 3, 4, 9, 30, 0);
            Execute("INSERT INTO AC_Transaction (TransactionNo, Subject, AuthorityCode, TransactionStatusCode, TransactionDate) VALUES (N'T-1', N'Open', @Unique, 1, @date)", new { Unique, date });
            var controller = Open(() => new SharedLayoutController(null), authorities: new List<UserAuthorityModel> { new UserAuthorityModel { AuthorityCode = Unique } });
            var open = ((ActiveTransactionsModel)Assert.IsType<JsonResult>(controller.GetACNotifications()).Data).ActiveTransactions;
            Assert.Equal(date, Assert.Single(open).TransactionDate);
        }

        [Fact]
        public void AReportKeepsItsSettingsOnAddAndEdit()
        {
            var repository = new ReportsRepository(Branch, Languages.English);
            var report = new ReportsModel { ReportName = "تقرير " + Unique, ReportNameEn = "Report " + Unique, ShowGroup = true, Sortable = true, ShowMonthAndYear = true,
                DependOnFinancialPrivilege = true, DefaultTableGroupPrefix = 2, FixedFormula = "{Month} = FixMonth" };
            report.ReportCode = repository.Add(report);
            report.FixedFormula = "{Year} = FixYear";
            report.Sortable = false;
            repository.Edit(report);
            var stored = repository.GetById(report.ReportCode.Value);
            Assert.Equal(new object[] { true, false, true, true, 2, "{Year} = FixYear" },
                new object[] { stored.ShowGroup, stored.Sortable, stored.ShowMonthAndYear, stored.DependOnFinancialPrivilege, stored.DefaultTableGroupPrefix, stored.FixedFormula });
        }

        [Fact]
        public void TheOrganisationChartShowsANodeWithoutAHiringDate()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var asked = LocalApi.ServeOnce(listener, 200, "[{\"OrganizationStructureId\":1,\"ParentId\":0,\"Name\":\"Board\",\"HiringDate\":null}," +
                    "{\"OrganizationStructureId\":2,\"ParentId\":1,\"Name\":\"Finance\",\"HiringDate\":\"2020-05-01T00:00:00\"}]");
                var controller = Open(() => new OrganisationChartController(new ApiBasicDataService(new IntegrationManager())), prefix);
                var chart = OnSite(() => controller.GetOrganisationChart(1, 1));
                var nodes = (List<OrganizationStructureModel>)Assert.IsType<JsonResult>(chart).Data;
                Assert.Equal(new[] { "", "2020-05-01" }, nodes.Select(n => n.HiringDate));
            }
        }

        [Fact]
        public void AMailTemplateTypeOffersTheFieldsOfTheMailSentUnderItsNumber()
        {
            IEnumerable<string> Fields(EmailTemplateCodes code) => ((IEnumerable)Open(() => new EmailTemplateController()).GetDynamicFieldsByType((int)code).Data)
                .Cast<object>().Select(x => (string)x.GetType().GetProperty("value").GetValue(x));
            Assert.Contains("<span contenteditable='false'>@Raw(Model.EmployeeName)</span>", Fields(EmailTemplateCodes.EmployeeBirthDate));
            Assert.DoesNotContain(Fields(EmailTemplateCodes.AddSecurityUserEmailTemplate), f => f.Contains("Transaction"));
        }

        [Fact]
        public void AttendanceAndLeavingInOneMinuteAreBothRegistered()
        {
            var repository = new AttendanceLeavingRegistrationRepositry(Branch, Languages.English);
            var day = new DateTime(2026, 3, 4);
            foreach (var (inOut, at) in new[] { ("I", day.AddHours(8).AddSeconds(10)), ("O", day.AddHours(8).AddSeconds(40)) })
            {
                repository.AttendanceLeavingRegistrationToday(new TimeCheckInOutPureDataModel { EmployeeCode = Unique, InOut = inOut, MyDate = at, AddDate = at, MDT = at });
                Assert.Equal(1, repository.OperationResult);
            }
            Assert.Equal(new[] { "08:00:40", "08:00:10" }, repository.GettimeCheckInOutPureDataByEmployeeCode(Unique, day, day).Select(r => r.MyTime));
        }
    }
}
