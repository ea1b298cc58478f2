using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002_ERPWeb root screens that no other test opens: each one's privilege check, and the jobs that run
    /// without SQL Server (the error log, the upload's file rules, the password policy's form check).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002RootScreensTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private static T InRequest<T>(T controller, LoggedUser user) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("root", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["BranchAppConnection"] = "Data Source=127.0.0.1;Initial Catalog=HR;Connect Timeout=1";
            if (user != null)
                context.Session["LoggedUser"] = user;
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), controller);
            return controller;
        }

        private static LoggedUser User(params int[] privileges)
        {
            return new LoggedUser { UserCode = 7, UserName = "hr", UserPrivileges = new List<int>(privileges) };
        }

        private static string ViewOf(ActionResult result) => Assert.IsType<ViewResult>(result).ViewName;

        [Fact]
        public void ScreensOpenForTheHolderOfTheirPrivilegeOnly()
        {
            var screens = new List<Tuple<int, Func<LoggedUser, ActionResult>>>
            {
                Tuple.Create((int)CommonPrivileges.SearchBackgroundEvent, (Func<LoggedUser, ActionResult>)(u => InRequest(new BackgroundEventController(), u).Index())),
                Tuple.Create((int)Privileges.BandSalaryConfiguration, (Func<LoggedUser, ActionResult>)(u => InRequest(new BandSalaryConfigurationController(), u).Index())),
                Tuple.Create((int)SecurityPrivilegeIDs.EmployeeOrientation, (Func<LoggedUser, ActionResult>)(u => InRequest(new EmployeOrientationController(), u).Index())),
                Tuple.Create((int)CommonPrivileges.View, (Func<LoggedUser, ActionResult>)(u => InRequest(new EmployeeSkillController(), u).Index())),
                Tuple.Create((int)Privileges.LabelsName, (Func<LoggedUser, ActionResult>)(u => InRequest(new LabelsNameController(), u).Index())),
                Tuple.Create((int)CommonPrivileges.ViewOrientation, (Func<LoggedUser, ActionResult>)(u => InRequest(new OrientationController(), u).Index())),
                Tuple.Create((int)CommonPrivileges.Read, (Func<LoggedUser, ActionResult>)(u => InRequest(new PasswordPolicyController(), u).Index())),
                Tuple.Create((int)Privileges.SkillType, (Func<LoggedUser, ActionResult>)(u => InRequest(new SkillTypeController(), u).Index())),
                Tuple.Create((int)SystemMenus.ViewResult, (Func<LoggedUser, ActionResult>)(u => InRequest(new VotingResultController(), u).Index())),
            };

            foreach (var screen in screens)
            {
                Assert.Equal(UnAuthorized, ViewOf(screen.Item2(User())));
                Assert.Equal("", ViewOf(screen.Item2(User(screen.Item1))));
            }

            // These read SQL Server once the check passes: only the refusal runs here.
            var refused = new Func<ActionResult>[]
            {
                () => InRequest(new CandidacySetupController(), User()).Index(),
                () => InRequest(new EmailTemplateLevelController(), User()).Index(),
                () => InRequest(new NewsController(), User()).Index(),
                () => InRequest(new NotificationController(), User()).Index(null, null),
                () => InRequest(new PaySlipPrivilegeController(), User()).Index(),
                () => InRequest(new ReportSettingFilterController(), User()).Index(),
                () => InRequest(new ReportsSettingController(), User()).Index(),
                () => InRequest(new SecurityGroupController(), User()).Index(),
                () => InRequest(new SyncServiceConfigParameterController(), User()).Index(),
                () => InRequest(new SystemMenuModuleController(), User()).Index(),
                () => InRequest(new VoteSettingController(), User()).Index(),
                () => InRequest(new VotingCandidateController(), User()).Index(),
            };
            foreach (var index in refused)
                Assert.Equal(UnAuthorized, ViewOf(index()));
        }

        [Fact]
        public void SupportScreensRefuseAPrivilegeHolderWhoIsNotTheSupportUser()
        {
            Assert.Equal(UnAuthorized, ViewOf(InRequest(new AppModuleController(), User((int)CommonPrivileges.ViewModuelsGrid)).Index()));
            Assert.Equal(UnAuthorized, ViewOf(InRequest(new DashboardConfigController(), User((int)CommonPrivileges.ViewDashboard)).Index()));
            Assert.Equal(UnAuthorized, ViewOf(InRequest(new SystemMenuController(), User((int)CommonPrivileges.SystemMenu)).Index()));
        }

        [Fact]
        public void ErrorLogViewerListsTheLoggedErrorsButNotTheInformation()
        {
            var marker = Guid.NewGuid().ToString("N");
            LogInterface.WriteLog("failed " + marker, LogInterface.LogCategory.Error, "root screens");
            LogInterface.WriteLog("started " + marker, LogInterface.LogCategory.Information, "root screens");

            var result = (JsonResult)InRequest(new ErrorLogViewerController(), User()).ErrorLog_Read(new DataSourceRequest { Page = 1, PageSize = 1000 });

            var messages = ((DataSourceResult)result.Data).Data.Cast<LogInterface.LogEntry>().Select(e => e.Message).ToList();
            Assert.Contains("failed " + marker, messages);
            Assert.DoesNotContain("started " + marker, messages);
        }

        private class PostedFile : HttpPostedFileBase
        {
            private readonly string name;
            public PostedFile(string name) { this.name = name; }
            public override string FileName => name;
        }

        [Fact]
        public void UploadRefusesAFileNameWithASymbol()
        {
            var controller = InRequest(new UploadController(), User());

            var result = (ContentResult)controller.AsyncSaveEmp(new[] { new PostedFile("salary+bonus.pdf") }, 4);

            Assert.Equal(ValidationMessageRes.FileContainSymboleNotValid, result.Content);
        }

        [Fact]
        public void PasswordPolicySaveAsksTheSavePrivilegeAndAValidForm()
        {
            Assert.Equal(UnAuthorized, ViewOf(InRequest(new PasswordPolicyController(), User()).Save(new PasswordPolicyModel())));

            var controller = InRequest(new PasswordPolicyController(), User((int)CommonPrivileges.Save));
            controller.ModelState.AddModelError("SecurityGroupCode", "Security group required");
            var reply = (Reply<bool, string>)((JsonResult)controller.Save(new PasswordPolicyModel())).Data;

            Assert.False(reply.Result);
            Assert.Contains("Security group required", reply.Message);
        }

        [Fact]
        public void ForeignerPagesRunInArabicWithGregorianDatesWhenNoLanguageIsChosen()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            var initialize = typeof(Controller).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/ForeignerLogin", ""), new HttpResponse(new StringWriter()));
                HttpContext.Current = context;
                initialize.Invoke(new ForeignerLoginController(), new object[] { new RequestContext(new HttpContextWrapper(context), new RouteData()) });

                Assert.True(ERPWeb.Helper.CommonHelper.IsRtl);
                Assert.Equal(Languages.Arabic, ERPWeb.Helper.AppBranchProperties.CurrentLanguage);
                Assert.Equal("13/12/2026", new DateTime(2026, 12, 13).ToShortDateString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}
