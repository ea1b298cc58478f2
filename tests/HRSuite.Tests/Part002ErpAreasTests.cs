using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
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
using Archive = ERPWeb.Areas.Archive;
using GenerlLedger = ERPWeb.Areas.GenerlLedger;
using Inventory = ERPWeb.Areas.Inventory;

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
            var request = new RequestContext(new SiteContext(HttpContext.Current), new RouteData());
            controller.ControllerContext = new ControllerContext(request, controller);
            controller.Url = new UrlHelper(request);
            return controller;
        }

        /// <summary>The request as the site at the root answers it (Url.Content needs the application's path).</summary>
        private class SiteContext : HttpContextWrapper
        {
            private readonly HttpRequestBase _request;

            public SiteContext(HttpContext context) : base(context)
            {
                _request = new SiteRequest(context.Request);
            }

            public override HttpRequestBase Request => _request;
        }

        private class SiteRequest : HttpRequestWrapper
        {
            public SiteRequest(HttpRequest request) : base(request)
            {
            }

            public override string ApplicationPath => "/";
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
            SignIn(User(null, (int)UserMenus.OrganizationStructure_Edit, (int)UserMenus.OrganizationStructure_Add));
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
        public void OrganizationStructureIsMovedEditedAndAddedOnlyByAUserWithTheEditOrAddPrivilege()
        {
            SignIn(User(null, (int)UserMenus.OrganizationStructure_Index));
            var controller = Open(new BasicData.Controllers.OrganizationStructureController(new BasicData.ApiBasicDataService(new IntegrationManager())));
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(controller.ChangeFolderParent(5, 3).Result).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(controller.Save(new OrganizationStructureModel { OrganizationStructureId = 5, ParentId = 3 }).Result).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(controller.Save(new OrganizationStructureModel()).Result).ViewName);

            // The add privilege alone adds a node (this one stops at the form's own check) but neither moves nor edits one.
            SignIn(User(null, (int)UserMenus.OrganizationStructure_Index, (int)UserMenus.OrganizationStructure_Add));
            controller = Open(new BasicData.Controllers.OrganizationStructureController(new BasicData.ApiBasicDataService(new IntegrationManager())));
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(controller.ChangeFolderParent(5, 3).Result).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(controller.Save(new OrganizationStructureModel { OrganizationStructureId = 5, ParentId = 3 }).Result).ViewName);
            var model = new OrganizationStructureModel { ParentId = 1 };
            model.OrganizationStructureAndGroups.Add(new OrganizationStructureAndGroupModel { ManagerCode = 9, OrganizationGroupCode = 2 });
            model.OrganizationStructureAndGroups.Add(new OrganizationStructureAndGroupModel { ManagerCode = 9, OrganizationGroupCode = 2 });
            Assert.Equal(Models.BasicData.Resources.OrganizationStructureRes.MsgOrganizationGroupAndMangerRequired, Value(controller.Save(model).Result, "message"));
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

        [Fact]
        public void SuppliersAndCustomersAreOneRecordSentToTheirOwnGeneralLedgerRoutes()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"SupplierCode\":11}");
                SignIn(User(prefix));
                var supplier = Open(new GenerlLedger.Controllers.SupplierController(new GenerlLedger.Services.ApiGenerlLedgerService(new IntegrationManager())));
                var model = new Models.ERP.Common.SupplierModel { Name = "Acme" };
                Assert.Equal(true, Value(supplier.Save(model).Result, "success"));
                Assert.Equal("POST /Supplier", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(1, model.RowType);

                served = LocalApi.ServeOnce(listener, 200, "{\"SupplierCode\":5}");
                var customer = Open(new GenerlLedger.Controllers.CustomerController(new GenerlLedger.Services.ApiGenerlLedgerService(new IntegrationManager())));
                var edited = new Models.ERP.Common.SupplierModel { SupplierCode = 5, Name = "Beta" };
                customer.Save(edited).Wait();
                Assert.Equal("PUT /Customer/5", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(2, edited.RowType);
            }
        }

        [Fact]
        public void ACountrysCitiesAndAPaymentVouchersDatedSerialAreAskedOnTheirOwnRoutes()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "[{\"CityCode\":1,\"CountryCode\":3},{\"CityCode\":2,\"CountryCode\":3}]");
                SignIn(User(prefix));
                var cities = new BasicData.ApiBasicDataService(new IntegrationManager()).GetCitiesByCountry(3).Result;
                Assert.Equal("GET /City/GetAllCitiesByCountryCode/3", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(2, cities.Response.Count);

                served = LocalApi.ServeOnce(listener, 200, "\"7\"");
                var serial = new GenerlLedger.Services.ApiGenerlLedgerService(new IntegrationManager()).GetVoucherPaymentSerial(new DateTime(2024, 3, 1)).Result;
                Assert.Equal("GET /VoucherPayment/GetVoucherPaymentSerial", served.Result.Method + " " + served.Result.Path);
                Assert.Equal("7", serial.Response);
            }
        }

        /// <summary>The organisation structure's build is sent its date in the invariant culture, under a Hijri thread culture too.</summary>
        [Fact]
        public void TheOrganizationStructuresBuildIsSentItsGregorianDateUnderAHijriCulture()
        {
            var prefix = LocalApi.FreePrefix();
            var culture = Thread.CurrentThread.CurrentCulture;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "true");
                SignIn(User(prefix));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ar-SA");
                try
                {
                    new BasicData.ApiBasicDataService(new IntegrationManager()).SaveAddOrgStructure(7, "20/08/1445", new DateTime(2024, 3, 1, 9, 5, 0), true, TimeSpan.FromSeconds(30)).Wait();
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                Assert.Contains("&date=" + Uri.EscapeDataString("03/01/2024 09:05:00") + "&", served.Result.Url);
            }
        }

        [Fact]
        public void ItemTypesComeOneLevelAtATimeSortedAsAsked()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200,
                    "[{\"ItemTypeCode\":1,\"ParentId\":0,\"Name\":\"Alpha\"},{\"ItemTypeCode\":2,\"ParentId\":0,\"Name\":\"Zeta\"},{\"ItemTypeCode\":3,\"ParentId\":1,\"Name\":\"Child\"}]");
                SignIn(User(prefix));
                var controller = Open(new Inventory.Controllers.ItemTypeController(new Inventory.Services.ApiInventoryService(new IntegrationManager())));
                var result = controller.ItemType_Read(new DataSourceRequest(), null, (int)SortFolderBy.DescendingOrder).Result;

                Assert.Equal("GET /ItemType", served.Result.Method + " " + served.Result.Path);
                var nodes = Assert.IsType<List<TreeViewFolderModel>>(Assert.IsType<JsonResult>(result).Data);
                Assert.Equal(new[] { "Zeta", "Alpha" }, nodes.ConvertAll(p => p.FolderName).ToArray());
                Assert.True(nodes[1].hasChildren);
            }
        }

        [Fact]
        public void EmployeeDocumentsAreRefusedWhileARowHasNoDocumentType()
        {
            SignIn(User(null));
            var controller = Open(new Archive.Controllers.ArcEmpDocumentController(new Archive.ApiArchiveService(new IntegrationManager())));
            var model = new Models.Archive.EmpDocumentModel();
            model.EmpDocumentModelList.Add(new Models.Archive.EmpDocumentModel { DocumentTypeCodeString = "3", FileName = "a.pdf" });
            model.EmpDocumentModelList.Add(new Models.Archive.EmpDocumentModel { DocumentTypeCodeString = "0", FileName = "b.pdf" });
            var result = controller.SaveImportEmployeefile(model).Result;
            Assert.Equal(false, Value(result, "Result"));
            Assert.Equal(Models.Archive.Resources.EmpDocumentRes.DocumentTypeCodeRequired, Value(result, "ErrorMessage"));
        }

        [Fact]
        public void CentralCostTypesAndBranchGroupsNeedTheirSavePrivilegeAndAValidForm()
        {
            SignIn(User(null));
            var costTypes = Open(new ERPWeb.Areas.ConsolidatedDashboard.Controllers.CentralCostTypeController());
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(costTypes.Save(new Models.ConsolidatedDashboard.CentralCostTypeModel())).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(
                Open(new ERPWeb.Areas.ConsolidatedDashboard.Controllers.BranchGroupsController()).Save(new Models.ConsolidatedDashboard.BranchGroupModel())).ViewName);

            SignIn(User(null, (int)ConsolidatedDashboardPrivileges.ManageCentralCostTyepPage_SaveOption));
            costTypes = Open(new ERPWeb.Areas.ConsolidatedDashboard.Controllers.CentralCostTypeController());
            costTypes.ModelState.AddModelError("Name", "Name is required");
            var result = costTypes.Save(new Models.ConsolidatedDashboard.CentralCostTypeModel());
            Assert.Equal(false, Value(result, "result"));
            Assert.Contains("Name is required", (string)Value(result, "error"));
        }
    }
}
