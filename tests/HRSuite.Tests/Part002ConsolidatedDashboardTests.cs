using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.ConsolidatedDashboard.Controllers;
using Models.Base;
using Models.Common;
using Models.ConsolidatedDashboard;
using Models.ConsolidatedDashboard.Personnel;
using Dapper;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// The ConsolidatedDashboard area of 002 (branches, branch privileges, consolidated report screens), called as MVC calls
    /// them with a signed-in user in the session; the report services and the branch's mail on the SQL Server replacement
    /// (the branch's database SSTBranch, the client's branches in SSTApp) and the local mail server, values unique per run.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ConsolidatedDashboardTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly int Run = 800000 + new Random().Next(99999);

        private static T Open<T>(T controller, params int[] privileges) where T : Controller => SignedIn.Open(controller, new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) });

        [Fact]
        public void ConsolidatedScreensRefuseAUserWithoutTheirPrivilege()
        {
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new BranchController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new BranchController()).Save(new BranchModel())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new BranchPrivilegesController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new TotalSalariesReportController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new EmployeesTurnOverStaticsController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ConsolidatedReportController()).Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new EmployeesStatusStaticsController()).Index()).ViewName);
        }

        [Fact]
        public void AnEmptyBranchPrivilegeListSavesNothing()
        {
            var privileges = Open(new BranchPrivilegesController()).SaveUserBranchs(new List<SecurityUserBranchModel>());
            Assert.Equal(false, Field(privileges, "saveSuccess"));
        }

        [Fact]
        public void AConsolidatedReportIsThePdfOfTheBranchesRows_ThroughTheAreasReportRoute()
        {
            var routes = new RouteCollection();
            new ERPWeb.Areas.ConsolidatedDashboard.ConsolidatedDashboardAreaRegistration().RegisterArea(new AreaRegistrationContext("ConsolidatedDashboard", routes));
            Assert.Contains(routes.OfType<Route>(), r => r.Url == "ConsolidatedDashboard/api/{controller}/{id}");

            Execute("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, HiringDate) VALUES (@Run, @name, @name, 1, @hired)",
                new { Run, name = "Hired " + Run, hired = new DateTime(2011, 2, 3) });
            var pdf = InSite(site => site.ReportPdf("Areas/ConsolidatedDashboard/Reports/EmployeesStatus.trdx?name=2011-02-03+2011-02-03+1"));
            Assert.StartsWith("application/pdf %PDF", pdf);
            Assert.Contains("Report: Hirings and resignations", pdf);
            Assert.Contains(Run + " | Hired " + Run + " |", pdf);
            Assert.Contains("| 1 | Main branch", pdf);
        }

        [Fact]
        public void TheBranchsExpiryMailGoesToTheEmployeeOfTheBranchsDatabase()
        {
            string mail = "e" + Run + "@hrsuite.local";
            Execute("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, EMail) VALUES (@code, @name, @name, 1, @mail)",
                new { code = Run + 1, name = "Expiry " + Run, mail });
            Assert.Equal("True ", InSite(site => site.SendExpiryMail(Run + 1, 69, new DateTime(2031, 5, 6), mail)));
            Assert.Contains(Directory.GetFiles(MailDir).Select(File.ReadAllText), m => m.Contains(mail) && m.Contains("2031-05-06"));
        }

        private static string MailDir => Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "hrsuite-mail");

        private static void Execute(string sql, object values)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
                connection.Execute(sql, values);
        }

        private static T InSite<T>(Func<Site, T> job)
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "002_ERPWeb")) + Path.DirectorySeparatorChar;
            var domain = AppDomain.CreateDomain("erpweb-cd-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = root, PrivateBinPath = "bin", ConfigurationFile = Path.Combine(root, "Web.config") });
            domain.SetData(".appDomain", "*");
            domain.SetData(".appPath", root);
            domain.SetData(".appVPath", "/");
            domain.SetData(".hostingVirtualPath", "/");
            domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            try
            {
                return job((Site)domain.CreateInstanceFromAndUnwrap(typeof(Site).Assembly.Location, typeof(Site).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>The site's folder as its host maps "~/" (report definitions, mail files): admin's requests in a domain of its own.</summary>
        public class Site : MarshalByRefObject
        {
            private static T InRequest<T>(T controller) where T : Controller
            {
                HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("ConsolidatedDashboard", "", new StringWriter()));
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("cd", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                HttpContext.Current.Session["BranchAppConnection"] = Branch;
                HttpContext.Current.Session["LoggedUser"] = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = 1, SelectedBranchId = 1, IsSendMail = true,
                    SelectedBranch = new BranchModel { BranchId = 1, BranchCode = 1, Name = "Main branch", BranchAppConnection = Branch, EmailFilesFolder = "~/App_Data/Branch1/EmailFiles/" },
                    UserPrivileges = Enumerable.Range(1, 60000).ToList(), Client = new Models.SSTWebClients.ClientModel { ClientCode = 1 } };
                HttpContext.Current.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
                HttpContext.Current.Application["AppConnection"] = Branch.Replace("SSTBranch", "SSTApp");
                if (controller != null)
                    controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(HttpContext.Current), new RouteData()), controller);
                return controller;
            }

            public string ReportPdf(string report)
            {
                InRequest<Controller>(null);
                var answer = new ReportEmployeesStatusStaticsController().Get(report);
                return answer.Content.Headers.ContentType.MediaType + " " + System.Text.Encoding.ASCII.GetString(answer.Content.ReadAsByteArrayAsync().Result);
            }

            /// <summary>The send's answer, once the mail it sends in the background reached the mail server's folder (or 10 s passed).</summary>
            public string SendExpiryMail(int employee, int document, DateTime expires, string mail)
            {
                var sent = InRequest(new ExpiryNotificationBranchController())
                    .SendEmail(new ExpiryNotificationModel { BranchCode = 1, EmployeeCode = employee, ExpiryNotificationCode = document, ExpireDate = expires });
                for (int i = 0; i < 50 && !Directory.GetFiles(MailDir).Any(f => File.ReadAllText(f).Contains(mail)); i++)
                    System.Threading.Thread.Sleep(200);
                return Field(sent, "Success") + " " + Field(sent, "Error");
            }
        }
    }
}
