using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Common.Resources;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002_ERPWeb security screens (quality standards, SQL interface, security settings, privileges, users online): the privilege checks and rules that run before any SQL Server call.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002SecurityScreensTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        /// <summary>
        /// Puts the controller in a request of its own whose session holds the user (none when null), as the
        /// sign-in leaves it; HttpContext.Current is that request too, for the helpers that read it.
        /// </summary>
        private static T InRequest<T>(T controller, LoggedUser user) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("h8", new SessionStateItemCollection(),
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

        [Fact]
        public void QualityStandardFormAsksTheAddOrTheEditPrivilege()
        {
            var adder = User((int)CommonPrivileges.View_Quality_standard_List, (int)CommonPrivileges.Add_Quality_standard);

            var list = (ViewResult)InRequest(new QualityStandardController(), adder).Index();
            Assert.Equal("", list.ViewName);

            var blank = (ViewResult)InRequest(new QualityStandardController(), adder).Save((int?)null);
            Assert.IsType<QualityStandardModel>(blank.Model);
            Assert.Null(((QualityStandardModel)blank.Model).QualityStandardCode);

            var edit = (ViewResult)InRequest(new QualityStandardController(), adder).Save(5);
            Assert.Equal(UnAuthorized, edit.ViewName);

            var nobody = (ViewResult)InRequest(new QualityStandardController(), null).Index();
            Assert.Equal(UnAuthorized, nobody.ViewName);
        }

        [Fact]
        public void SqlInterfaceRunsNoQueryForAUserWithoutItsPrivilege()
        {
            var result = (ViewResult)InRequest(new SqlInterfaceController(), User()).RunQuary("SELECT UserName FROM SecurityUser");

            Assert.Equal(UnAuthorized, result.ViewName);
        }

        [Fact]
        public void SqlInterfaceRefusesAnUpdateOrDeleteWithoutARealCondition()
        {
            var controller = InRequest(new SqlInterfaceController(), User((int)CommonPrivileges.PvSqlInterface));

            foreach (var query in new[] { "DELETE FROM Employee", "update Employee set Name = 'x'", "delete from Employee where EmployeeCode=EmployeeCode" })
            {
                var result = (PartialViewResult)controller.RunQuary(query);
                Assert.Equal("_Error", result.ViewName);
                Assert.Equal(SqlInterfaceRes.MsgCantRunUpdateQueryWithoutWhere, result.Model);
            }
        }

        [Fact]
        public void SystemSecurityConfigIsForTheSupportUserOnly()
        {
            var holder = User((int)ERPWeb.Enums.Permissions.SystemSecurityConfig_View, (int)ERPWeb.Enums.Permissions.SystemSecurityConfig_Edit);

            var index = (ViewResult)InRequest(new SystemSecurityConfigController(), holder).Index();
            Assert.Equal(UnAuthorized, index.ViewName);

            var save = (ViewResult)InRequest(new SystemSecurityConfigController(), holder).Save(new Dictionary<string, string> { { "SessionTimeOut", "30" } });
            Assert.Equal(UnAuthorized, save.ViewName);
        }

        [Fact]
        public void PrivilegeChangesAreSeenAgainstTheListFirstShown()
        {
            var controller = InRequest(new SecurityPrivilegeController(), User(1018, 1019));
            controller.ChangePrivilege("12-40,41,42");

            Assert.False((bool)((JsonResult)controller.CheckChangePrivilege("42,41,12-40")).Data);
            Assert.True((bool)((JsonResult)controller.CheckChangePrivilege("12-40,41")).Data);
            Assert.True((bool)((JsonResult)controller.CheckChangePrivilege("12-40,41,42,43")).Data);
        }

        [Fact]
        public void PrivilegesAreSavedWithEveryBoxTickedAndWithEveryBoxUnticked()
        {
            // The screen posts an empty list (bound as null) for the boxes left unticked, or for the ticked ones; the changes are audited.
            int group;
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
                group = Dapper.SqlMapper.ExecuteScalar<int>(connection, "INSERT INTO SecurityGroup (Name, Arabic_Name, SecurityLevel) VALUES ('Clerks', 'Clerks', 3); SELECT CAST(SCOPE_IDENTITY() AS int)");
            Func<SecurityPrivilegeController> screen = () =>
            {
                var controller = InRequest(new SecurityPrivilegeController(), User(1019));
                HttpContext.Current.Session["BranchAppConnection"] = Branch;
                HttpContext.Current.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc, AuditingDataEnabled = true };
                return controller;
            };
            Func<List<int>> granted = () => new BLL.Common.SecurityRepository(Branch, Languages.English).GetSecurityGroupPrivileges(group).Select(p => p.ID).OrderBy(p => p).ToList();

            Assert.Equal(true, JsonAnswer.Field(screen().Save(group.ToString(), "1019,1074", null, null), "success"));
            Assert.Equal(new[] { 1019, 1074 }, granted());
            Assert.Equal(true, JsonAnswer.Field(screen().Save(group.ToString(), null, "1019,1074", null), "success"));
            Assert.Empty(granted());
            Assert.Equal(true, JsonAnswer.Field(screen().Save(group.ToString(), null, "1019,1074", null), "success"));
        }

        [Fact]
        public void OrganizationPrivilegeGridIsEmptyUntilAUserIsChosen()
        {
            var controller = InRequest(new PrivilegeOrganizationStructureController(), User());

            var result = (JsonResult)controller.UserEmployeeOrganization_Read(new DataSourceRequest { Page = 1, PageSize = 10 }, new PrivilegeOrganizationSearch());

            var grid = Assert.IsType<DataSourceResult>(result.Data);
            Assert.Equal(0, grid.Total);
        }

        [Fact]
        public void OnlineUserIsLoggedOutByCodeAndSession()
        {
            var controller = InRequest(new UsersOnlineController(), User((int)CommonPrivileges.OnlineUsers));
            ERPWeb.Helper.OnlineUsersHelper.SetOnlineUsers(new Dictionary<string, OnlineUsersModel>
            {
                { "9_s1", new OnlineUsersModel { SecurityUserCode = 9, UserSessionID = "s1", Status = true } },
                { "9_s2", new OnlineUsersModel { SecurityUserCode = 9, UserSessionID = "s2", Status = true } }
            });

            controller.LogOutOnline(9, "s1");

            var users = ERPWeb.Helper.OnlineUsersHelper.GetOnlineUsers();
            Assert.False(users["9_s1"].Status);
            Assert.True(users["9_s2"].Status);
        }

        [Fact]
        public void OfflineMarkSignsOutOnlyTheSessionItNames()
        {
            // The user (7) has two sessions: s1, marked offline on the online users screen, and this request's own (h8).
            var controller = InRequest(new UsersOnlineController(), User());
            controller.ControllerContext.RouteData.Values["controller"] = "UsersOnline";
            ERPWeb.Helper.OnlineUsersHelper.SetOnlineUsers(new Dictionary<string, OnlineUsersModel>
            {
                { "7_s1", new OnlineUsersModel { SecurityUserCode = 7, UserSessionID = "s1", Status = false } },
                { "7_h8", new OnlineUsersModel { SecurityUserCode = 7, UserSessionID = "h8", Status = true } }
            });
            var action = new ReflectedActionDescriptor(typeof(UsersOnlineController).GetMethod("Index"), "Index", new ReflectedControllerDescriptor(typeof(UsersOnlineController)));

            new ERPWeb.OnlineUsersFilter().OnActionExecuting(new ActionExecutingContext(controller.ControllerContext, action, new Dictionary<string, object>()));

            // This session goes on; the offline mark stays for session s1's own next request.
            Assert.Null(HttpContext.Current.Response.RedirectLocation);
            var users = ERPWeb.Helper.OnlineUsersHelper.GetOnlineUsers();
            Assert.False(users["7_s1"].Status);
            Assert.True(users["7_h8"].Status);
        }
    }
}
