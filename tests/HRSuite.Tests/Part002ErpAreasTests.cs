using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Kendo.Mvc.UI;
using Models.Base;
using Models.BasicData;
using Models.Common;
using Models.SSTWebClients;
using SST.Integration;
using Xunit;
using BasicData = ERPWeb.Areas.BasicData;
using Budget = ERPWeb.Areas.Budget;
using Payroll = ERPWeb.Areas.Payroll;

namespace HRSuite.Tests
{
    /// <summary>
    /// The basic-data, payroll and budget areas of 002, called as MVC calls them with a signed-in user in the session
    /// (no SQL Server here; the areas' web APIs are a listener on 127.0.0.1).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ErpAreasTests
    {
        /// <summary>The request's context first: the area controllers write the menu code into the session when built.</summary>
        private static HttpContext SignIn(LoggedUser user)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = user;
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            return context;
        }

        private static T Open<T>(T controller) where T : Controller
        {
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(HttpContext.Current), new RouteData()), controller);
            return controller;
        }

        private static LoggedUser User(string prefix, params int[] privileges)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            if (prefix != null)
                foreach (ClientApi api in new[] { ClientApi.BasicData, ClientApi.ERP, ClientApi.MainAPI })
                    user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = prefix, IsActive = true });
            return user;
        }

        private static object Value(ActionResult result, string name)
        {
            var data = Assert.IsType<JsonResult>(result).Data;
            return data.GetType().GetProperty(name).GetValue(data);
        }

        [Fact]
        public void BasicDataScreensRefuseAUserWithoutThePrivilege()
        {
            SignIn(User(null));
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new BasicData.Controllers.CityController()).Save(new Models.Common.CityModel())).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new BasicData.Controllers.CountryController()).Delete(3)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new BasicData.Controllers.ConditionController()).Index()).ViewName);
        }

        [Fact]
        public void OrganizationStructureRefusesItsOwnParentAndOneManagerTwiceInAGroup()
        {
            SignIn(User(null));
            var controller = Open(new BasicData.Controllers.OrganizationStructureController(new BasicData.ApiBasicDataService(new IntegrationManager())));
            Assert.Equal(((int)UserMenus.OrganizationStructure).ToString(), HttpContext.Current.Session["CurrentMenuCode"]);

            var moved = controller.ChangeFolderParent(5, 5).Result;
            Assert.Equal(false, Value(moved, "status"));
            Assert.Equal(Models.BasicData.Resources.OrganizationStructureRes.MsgParentProblem, Value(moved, "message"));

            var model = new OrganizationStructureModel { ParentId = 1 };
            model.OrganizationStructureAndGroups.Add(new OrganizationStructureAndGroupModel { ManagerCode = 9, OrganizationGroupCode = 2 });
            model.OrganizationStructureAndGroups.Add(new OrganizationStructureAndGroupModel { ManagerCode = 9, OrganizationGroupCode = 2 });
            var saved = controller.Save(model).Result;
            Assert.Equal(Models.BasicData.Resources.OrganizationStructureRes.MsgOrganizationGroupAndMangerRequired, Value(saved, "message"));
        }

        [Fact]
        public void ReligionsAreReadFromTheClientsBasicDataApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "[{\"ReligionCode\":1,\"Name\":\"A\"},{\"ReligionCode\":2,\"Name\":\"B\"}]");
                SignIn(User(prefix));
                var controller = Open(new BasicData.Controllers.ReligionController(new BasicData.ApiBasicDataService(new IntegrationManager())));
                var result = controller.Religion_Read(new DataSourceRequest { Page = 1, PageSize = 10 }).Result;

                Assert.Equal("GET /Religion", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(2, Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(result).Data).Total);
            }
        }

        [Fact]
        public void AMaritalStatusWithACodeIsEditedOnTheErpApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"MaritalCode\":3}");
                SignIn(User(prefix, (int)PersonalPrivileges.MaritalStatusSave));
                var controller = Open(new Payroll.Controllers.MaritalStatusController(new Payroll.Services.ApiPayrollService(new IntegrationManager())));
                var result = controller.Save(new Models.Payroll.MaritalStatusModel { MaritalCode = 3, Name = "Married" }).Result;

                Assert.Equal("PUT /MaritalStatus/3", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(true, Value(result, "IsSucceded"));
            }
        }

        [Fact]
        public void BudgetDashboardAsksNothingForAnIncompleteSearchAndABudgetIsOpenedOnTheMainApi()
        {
            SignIn(User(null));
            var dashboard = Open(new Budget.Controllers.DashBoardController(new Budget.ApiBudgetService(new IntegrationManager())));
            var empty = dashboard.GetBudgetCompareByItem(new Models.Budget.SearchBudgetDashBoard { SearchBudgetHeadCodeByItem = 1 }).Result;
            Assert.Empty(Assert.IsType<List<Models.Budget.BudgetDashboardModel>>(Assert.IsType<JsonResult>(empty).Data));

            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "true");
                SignIn(User(prefix));
                var controller = Open(new Budget.Controllers.BudgetHeadController(new Budget.ApiBudgetService(new IntegrationManager())));
                var result = controller.OpenCloseBudget(4).Result;

                Assert.Equal("POST /BudgetHead/OpenCloseBudget", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(true, Value(result, "IsSucceded"));
            }
        }
    }
}
