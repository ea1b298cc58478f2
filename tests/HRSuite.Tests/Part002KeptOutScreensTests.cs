using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.Attendance.Controllers;
using ERPWeb.Areas.NotificationService.Controllers;
using ERPWeb.Areas.WorkFlow;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.NotificationService;
using Models.NotificationService.Resources;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's screens that were kept out of the build until their missing types were written: the pay slip mail (SQL Server
    /// replacement, mail server on 127.0.0.1:2525) and the position tasks (web API stand-in on 127.0.0.1:8090), through their controllers.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002KeptOutScreensTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private const string Payroll = "Data Source=127.0.0.1,1433;Initial Catalog=Payroll;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Attendance, ApiUrl = "http://127.0.0.1:8090/" + ClientApi.Attendance, IsActive = true });
            SignedIn.Begin("keptout", user, Branch);
            HttpContext.Current.Session["PayrollAppConnection"] = Payroll;
            HttpContext.Current.Session["Token"] = "test";
            return SignedIn.Open(controller, new RouteCollection(), new Hosted(HttpContext.Current));
        }

        /// <summary>The request as the site's host has it: paths of the site mapped under the temporary folder.</summary>
        private class Hosted : HttpContextWrapper
        {
            public Hosted(HttpContext context) : base(context) { }
            public override HttpServerUtilityBase Server => new SiteFolder();
        }

        private class SiteFolder : HttpServerUtilityBase
        {
            public override string MapPath(string path) => Path.Combine(Path.GetTempPath(), path.TrimStart('~', '/'));
        }

        /// <summary>
        /// The pay slip screen in an application domain of its own: outside a host, this process's System.Web answers no web settings
        /// (the screen's cache and the mail client read them). Saves the sending and waits for its mails; answers its message.
        /// </summary>
        public class Clean : MarshalByRefObject
        {
            public string Send(short year, string section)
            {
                var model = new NotifPaySlipModel { PYear = year, Period = 4, CalculateNumber = 1, CreatedBy = 1, CreationDate = DateTime.Now, Status = 2, EmployeeType = 2,
                    ListSectionCode = new List<string> { section } };
                TestProcessStart.ReadTransactionSettings(); // before System.Web starts in this domain, as for the process
                HttpContext.Current = null;
                HttpRuntime.Cache["keptout"] = Run; // the cache reads its settings once, before a request of no host is current
                var result = Open(new EmailPaySlipController()).Save(model);
                using (var connection = new SqlConnection(Branch))
                    for (int i = 0; i < 100 && connection.ExecuteScalar<int>("SELECT COUNT(1) FROM NotifPaySlipDetail d JOIN NotifPaySlip p ON p.NotifPaySlipCode = d.NotifPaySlipCode " +
                        "WHERE p.PYear = @year AND (d.SentDate IS NOT NULL OR d.Reason IS NOT NULL)", new { year = (int)year }) == 0; i++)
                        Thread.Sleep(100);
                return (string)Field(result, "Message");
            }
        }

        private static string InClean(short year, string section)
        {
            var domain = AppDomain.CreateDomain("keptout " + Run, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                return ((Clean)domain.CreateInstanceAndUnwrap(typeof(Clean).Assembly.FullName, typeof(Clean).FullName)).Send(year, section);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// The month's net of a new employee of a section of this run is mailed to the employee through the pay slip mail server, once:
        /// a second sending of the same month and calculation is refused.
        /// </summary>
        [Fact]
        public void ThePaySlipMailTakesTheMonthsNetToTheEmployeesOfTheSectionOnce()
        {
            using (var connection = new SqlConnection(Branch))
            {
                int employee = connection.ExecuteScalar<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
                short year = (short)(2100 + new Random().Next(1, 800));
                connection.Execute("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, EMail, Active, EmployeeType, SectionCode) VALUES (@employee, @name, @name, @mail, 1, 0, @Run); " +
                    "INSERT INTO ResultNet (EmployeeCode, PYear, Period, Net) VALUES (@employee, @year, 4, 4321.5)",
                    new { employee, name = "Pay " + Run, mail = "p" + Run + "@hrsuite.local", Run, year = (int)year });
                Assert.Equal(EmailPaySlipRes.SendSuccess, InClean(year, Run));
                int code = connection.ExecuteScalar<int>("SELECT MAX(NotifPaySlipCode) FROM NotifPaySlip WHERE PYear = @year", new { year = (int)year });
                var detail = ((List<NotifPaySlipDetailModel>)Assert.IsType<ViewResult>(Open(new EmailPaySlipController()).Details(code)).Model).Single();
                Assert.Equal((employee, 4321.5, true), (detail.EmployeeCode, detail.Net.Value, detail.IsSent));
                string mailDir = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "hrsuite-mail");
                Assert.Contains(Directory.GetFiles(mailDir).Select(File.ReadAllText), m => m.Contains("p" + Run + "@hrsuite.local") && m.Contains("4321.5"));
                Assert.Equal(EmailPaySlipRes.MsgPaySlipDuplicated, InClean(year, Run));
            }
        }

        /// <summary>A position task saved through the screen is in its list, takes an edit and goes with a delete (the Attendance web API stand-in).</summary>
        [Fact]
        public void APositionTaskIsListedEditedAndDeleted()
        {
            Func<PositionTasksController> screen = () => Open(new PositionTasksController(new ApiWorkFlowService(new IntegrationManager(), null)));
            var task = new PositionTasksModel { TaskCode = "T" + Run, TaskName = "Check the stock " + Run, TaskArabicName = "جرد", DepartmentCode = "D1", positionCode = "P1" };
            Assert.Equal(true, Field(screen().Save(task).Result, "success"));
            Func<PositionTasksModel> mine = () => ((Kendo.Mvc.UI.DataSourceResult)Assert.IsType<JsonResult>(screen().PositionTasks_Read(new DataSourceRequest { Page = 1, PageSize = 100000 },
                new PositionTaskSerch()).Result).Data).Data.Cast<PositionTasksModel>().SingleOrDefault(p => p.TaskCode == "T" + Run);
            var saved = mine();
            saved.Description = "Weekly " + Run;
            Assert.Equal(true, Field(screen().Save(saved).Result, "success"));
            Assert.Equal("Weekly " + Run, mine().Description);
            Assert.Equal(true, Field(screen().Delete(saved.PositionTasksCode.Value).Result, "success"));
            Assert.Null(mine());
        }
    }
}
