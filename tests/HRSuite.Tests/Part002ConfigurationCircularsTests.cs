using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The configuration, mobile notification template and circulars screens of 002, called as MVC calls them with a
    /// signed-in user in the session (no SQL Server here; the circulars' web API is a listener on 127.0.0.1).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ConfigurationCircularsTests
    {
        private static LoggedUser User(bool isSST, params int[] privileges)
        {
            return new LoggedUser { UserCode = 7, IsSST = isSST, UserPrivileges = new List<int>(privileges) };
        }

        [Fact]
        public void ConfigurationOpensOnlyForASystemUserWithThePrivilege()
        {
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new ConfigParameterController(), User(false, 1021)).Index()).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new ConfigParameterController(), User(true)).Settings(1)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new ConfigParameterController(), User(false)).RestartApp()).ViewName);
        }

        [Fact]
        public void MobileTemplateSaveNeedsItsPrivilegeAndAValidForm()
        {
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new MobileNotificationTemplateController(), User(false, 1373)).Save(new MobileNotificationTemplateModel())).ViewName);

            var controller = Open(new MobileNotificationTemplateController(), User(false, 1374));
            controller.ModelState.AddModelError("Body", "Body is required");
            var data = Assert.IsType<JsonResult>(controller.Save(new MobileNotificationTemplateModel())).Data;
            Assert.Equal(false, data.GetType().GetProperty("error").GetValue(data));
            Assert.Contains("Body is required", (string)data.GetType().GetProperty("msg").GetValue(data));
        }

        [Fact]
        public void CircularsAreReadFromTheClientsErpApiAndMyCircularsNeedAnEmployee()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "[{\"CircularsDecisionCode\":5},{\"CircularsDecisionCode\":6}]");

                var user = User(false);
                user.Client = new ClientModel();
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = prefix, IsActive = true });
                var service = new ApiWorkFlowService(new IntegrationManager(), null);
                var controller = Open(new CircularsDecisionController(service), user);
                var result = controller.CircularsDecision_Read(new DataSourceRequest { Page = 1, PageSize = 10 }, new QuickSearchModel()).Result;
                var asked = served.Result;

                Assert.Equal("POST /CircularsDecision/GetCircularsDecisionSearch", asked.Method + " " + asked.Path);
                Assert.Equal(2, Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(result).Data).Total);

                // No employee behind the user: an empty list, and no call to the API.
                var mine = Open(new CircularsDecisionEmployeeController(service), User(false))
                    .CircularsDecisionEmployee_Read(new DataSourceRequest { Page = 1, PageSize = 10 }, new CircularsDecisionEmployee()).Result;
                Assert.Equal(0, Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(mine).Data).Total);
            }
        }
    }
}
