using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Controllers;
using Models.Base.Resources;
using Models.Common;
using Models.Personal.Resources;
using Models.Security;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002_ERPWeb MyEmployeeController (the employee's self-service screen): the checks that run before any SQL Server call,
    /// and the pay slip sending's error path when the database can't be reached.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002MyEmployeeTests
    {
        private static MyEmployeeController InRequest(LoggedUser user)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("h15", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["BranchAppConnection"] = "Data Source=127.0.0.1;Initial Catalog=HR;Connect Timeout=1";
            context.Session["LoggedUser"] = user;
            HttpContext.Current = context;
            var controller = new MyEmployeeController();
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), controller);
            return controller;
        }

        private static LoggedUser User(params int[] privileges)
        {
            return new LoggedUser { UserCode = 7, UserName = "hr", EmployeeCode = 12, UserPrivileges = new List<int>(privileges) };
        }

        private static object MessageOf(ActionResult result)
        {
            object data = ((JsonResult)result).Data;
            return data.GetType().GetProperty("Message").GetValue(data);
        }

        [Fact]
        public void TasksTabIsRefusedWithoutItsPrivilege()
        {
            Assert.Equal("Security/UnAuthorized", ((ViewResult)InRequest(User()).EmployeeTask()).ViewName);
            Assert.Equal("MyEmployeesTask", ((PartialViewResult)InRequest(User((int)SecurityPermissions.ShowMyTasks)).EmployeeTask()).ViewName);
        }

        [Fact]
        public void SubContractsOfAnEmployeeNotTheUsersAreRefused()
        {
            var result = (JsonResult)InRequest(User()).EmployeesSubContractsView_Read(new Kendo.Mvc.UI.DataSourceRequest(), 99);
            Assert.Equal(ValidationMessageRes.MsgUnauthorizedAccess, result.Data);
        }

        [Fact]
        public void VacationBalanceOfAnEmployeeNotTheUsersIsRefused()
        {
            var result = (JsonResult)InRequest(User((int)SecurityPermissions.ShowMyVacation)).GetEmployeeVacationBalanceByCode(99);
            Assert.Equal(ValidationMessageRes.MsgUnauthorizedAccess, result.Data);
        }

        [Fact]
        public void VacationsAttendanceAndPermissionsOfAnEmployeeNotTheUsersAreRefused()
        {
            var request = new Kendo.Mvc.UI.DataSourceRequest();
            Assert.Equal(ValidationMessageRes.MsgUnauthorizedAccess, ((JsonResult)InRequest(User()).EmployeeVacationWithHijryDate_Read(request, 2026, null, 99)).Data);
            Assert.Equal(ValidationMessageRes.MsgUnauthorizedAccess, ((JsonResult)InRequest(User()).EmployeeAttendance_Read(request, 2026, 11, 99, 0, null, null)).Data);
            Assert.Equal(ValidationMessageRes.MsgUnauthorizedAccess, ((JsonResult)InRequest(User()).EmployeesPermission_Read(request, 99, null, 2026)).Data);
        }

        [Fact]
        public void PaySlipsAreNotSentWhileTheUsersMailIsOffAndAFailedReadGivesTheGeneralError()
        {
            Assert.Equal(MyProfileRes.MsgCantSendEmailSendMailIsOFF, MessageOf(InRequest(User()).SendSalaryNotification(2026, 11)));

            var mailOn = User();
            mailOn.IsSendMail = true;
            Assert.Equal(ValidationMessageRes.GeneralError, MessageOf(InRequest(mailOn).SendSalaryNotification(2026, 11)));
        }
    }
}
