using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The e-mail template screen of 002, called as MVC calls it with a signed-in user in the session (no SQL Server here).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002EmailTemplateTests
    {
        private static EmailTemplateController Open(params int[] privileges)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
            HttpContext.Current = context;
            var controller = new EmailTemplateController();
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void MergeFieldsOfATypeAreItsFieldsClassPlaceholders()
        {
            var list = (IEnumerable)Open().GetDynamicFieldsByType((int)EmailTemplateTypes.SignDecisionInboxTransaction).Data;
            var values = list.Cast<object>().Select(x => (string)x.GetType().GetProperty("value").GetValue(x)).ToList();
            Assert.Contains("<span contenteditable='false'>@Raw(Model.DecisionEncode)</span>", values);
            Assert.Equal(4, values.Count);
            Assert.Empty((IEnumerable)Open().GetDynamicFieldsByType(0).Data);
        }

        [Fact]
        public void WritesNeedTheirPrivilege()
        {
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open().Delete(1)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open().Save(new EmailTemplateModel())).ViewName);
        }
    }
}
