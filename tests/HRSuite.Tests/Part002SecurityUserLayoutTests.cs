using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002_ERPWeb security users screen and shared layout: the privilege checks and rules that run before any SQL Server call.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002SecurityUserLayoutTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        /// <summary>Puts the controller in a request of its own whose session holds the user (none when null).</summary>
        private static T InRequest<T>(T controller, LoggedUser user) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("h14", new SessionStateItemCollection(),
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

        private static object MessageOf(ActionResult result)
        {
            object data = ((JsonResult)result).Data;
            return data.GetType().GetProperty("Message").GetValue(data);
        }

        [Fact]
        public void SecurityUsersScreenAndItsDeleteAskTheirOwnPrivileges()
        {
            var lister = User((int)CommonPrivileges.SecurityUserList);

            Assert.Equal("", ((ViewResult)InRequest(new SecurityUserController(), lister).Index()).ViewName);
            Assert.Equal(UnAuthorized, ((ViewResult)InRequest(new SecurityUserController(), lister).Delete(3)).ViewName);
            Assert.Equal(UnAuthorized, ((ViewResult)InRequest(new SecurityUserController(), lister).ActivateUser(3, true)).ViewName);
            Assert.Equal(UnAuthorized, ((ViewResult)InRequest(new SecurityUserController(), null).Index()).ViewName);
        }

        [Fact]
        public void RandomPasswordIsResetAndMailedOnlyByAUserEditor()
        {
            var lister = User((int)CommonPrivileges.SecurityUserList);

            Assert.Equal(UnAuthorized, ((ViewResult)InRequest(new SecurityUserController(), lister).SaveRestPasswordRandom("hr", "hr@example.com")).ViewName);
        }

        [Fact]
        public void RandomPasswordNeedsAUserNameAndAValidEmail()
        {
            var controller = InRequest(new SecurityUserController(), User((int)CommonPrivileges.SecurityUserEdit));

            Assert.Equal(ValidationMessageRes.MsgUserNameRequired, MessageOf(controller.SaveRestPasswordRandom("", "a@b.c")));
            Assert.Equal(ValidationMessageRes.MsgEmailRequired, MessageOf(controller.SaveRestPasswordRandom("hr", null)));
            Assert.Equal(ValidationMessageRes.EmailNotValidToSendEmail, MessageOf(controller.SaveRestPasswordRandom("hr", "not-an-address")));
        }

        [Fact]
        public void RandomPasswordForAllIsRefusedForSentStatusesAndForNonSupportUsers()
        {
            var controller = InRequest(new SecurityUserController(), User());

            Assert.Equal(SecurityUserRes.RandomPasswordCannotForEmployeesMsg, MessageOf(controller.ResetPasswordAll(new SecurityUserSearch { SrchRandomPasswordStatus = 2 })));
            Assert.Equal(SecurityUserRes.NotAuthorizedToSetRandomPasswordEmployeesMsg, MessageOf(controller.ResetPasswordAll(new SecurityUserSearch())));
        }

        [Fact]
        public void LayoutCircularsAreEmptyForAUserWithoutEmployeeOrWhenTheApiFails()
        {
            var noEmployee = InRequest(new SharedLayoutController(null), User());
            var empty = (JsonResult)noEmployee.GetCircularsDecisionNotifications().Result;
            Assert.IsType<CircularsDecisionNotificationModel>(empty.Data);

            var employee = User();
            employee.EmployeeCode = 12;
            var failing = (JsonResult)InRequest(new SharedLayoutController(null), employee).GetCircularsDecisionNotifications().Result;
            Assert.IsType<CircularsDecisionNotificationModel>(failing.Data);
        }

        [Fact]
        public void LayoutSendMailSwitchChangesTheSignedInUser()
        {
            var user = User();
            user.IsSendMail = true;
            var controller = InRequest(new SharedLayoutController(null), user);

            Assert.Equal(false, ((JsonResult)controller.SetIsSendMail(false)).Data);
            Assert.False(((LoggedUser)HttpContext.Current.Session["LoggedUser"]).IsSendMail);
        }
    }
}
