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
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The candidacy, company licence, mail, employee filter and event screens of 002, called as MVC calls them, with a signed-in user in the
    /// session and the branch database pointed at a closed port on 127.0.0.1 (no SQL Server here).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002CandidacyLicenseEventTests
    {
        private const string NoDatabase = "Data Source=127.0.0.1,1;Initial Catalog=Branch;Integrated Security=False;User ID=sa;Password=x;Connect Timeout=2";

        /// <summary>
        /// A request whose session holds a user with the given privileges.
        /// </summary>
        private static T Open<T>(T controller, params int[] privileges) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, IsSST = true, UserPrivileges = new List<int>(privileges) };
            context.Session["BranchAppConnection"] = NoDatabase;
            HttpContext.Current = context;
            var wrapper = new HttpContextWrapper(context);
            controller.ControllerContext = new ControllerContext(new RequestContext(wrapper, new RouteData()), controller);
            return controller;
        }

        private static object Json(ActionResult result, string property)
        {
            var data = Assert.IsType<JsonResult>(result).Data;
            return data.GetType().GetProperty(property).GetValue(data);
        }

        [Fact]
        public void ScreensRefuseAUserWithoutTheirPrivilegeAndOpenForOneWithIt()
        {
            var refused = Assert.IsType<ViewResult>(Open(new CandidacyTypeController()).Index());
            Assert.Equal("Security/UnAuthorized", refused.ViewName);

            var opened = Assert.IsType<ViewResult>(Open(new CandidacyTypeController(), (int)CommonPrivileges.ViewCandidacyType).Index());
            Assert.Equal("", opened.ViewName);

            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new EmailController()).Index()).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new EmployeeCandidacyController()).Delete(1)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new CompanyLicenseController()).Index()).ViewName);
        }

        [Fact]
        public void SaveOfAnInvalidFormAnswersWithTheValidationMessage()
        {
            var type = Open(new CandidacyTypeController(), (int)CommonPrivileges.SaveCandidacyType);
            type.ModelState.AddModelError("Name", "Name is required");
            var result = type.Save(new CandidacyTypeModel());
            Assert.Equal(false, Json(result, "Success"));
            Assert.Contains("Name is required", (string)Json(result, "Msg"));

            var candidacy = Open(new EmployeeCandidacyController(), (int)CommonPrivileges.AddEmployeeCandidacy);
            candidacy.ModelState.AddModelError("EmpCode", "Employee is required");
            result = candidacy.Save(new EmployeeCandidacyModel());
            Assert.Equal(false, Json(result, "Status"));
            Assert.Contains("Employee is required", (string)Json(result, "Message"));

            var calendar = Open(new EventController(), (int)CommonPrivileges.SaveEvent);
            calendar.ModelState.AddModelError("Title", "Title is required");
            result = calendar.Save(new EventModel());
            Assert.Equal(false, Json(result, "Success"));
            Assert.Equal("Title is required", Json(result, "Message"));
        }

        [Fact]
        public void EmployeeFilterSaveThatCannotReachTheDatabaseReportsTheGeneralError()
        {
            var controller = Open(new EmployeeFilteringController());
            var result = controller.FilteringEmployeeSave(new EmployeeFilteringModel { TypeCode = 1, ReferenceId = 2, SectionCodes = "01" });
            Assert.Equal(false, Json(result, "result"));
            Assert.Equal(ValidationMessageRes.GeneralError, Json(result, "message"));
        }
    }
}
