using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.ERP.INV;
using Models.WorkFlow;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The store request signature screen of 002, called as MVC calls it with a signed-in user in the session.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowStoreTests
    {
        private static StoreRequestSignatureController Open(params int[] privileges)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            var controller = new StoreRequestSignatureController(new ApiWorkFlowService(new IntegrationManager(), null));
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void ASignatureNeedsItsPrivilegeAndAReply()
        {
            var refused = Open().Save(new MasterRequestsSignatureModel { MasterRequestSignatureCode = 4, Approved = 1 });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var data = Assert.IsType<JsonResult>(Open((int)SystemMenus.Store_Request_Closure_Save)
                .Save(new MasterRequestsSignatureModel { MasterRequestSignatureCode = 4, Approved = 0 })).Data;
            var answer = Assert.IsType<AjaxResult<bool, string>>(data);
            Assert.False(answer.Result);
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, answer.Message);
        }

        [Fact]
        public void AStoreIssueNeedsItsPrivilege()
        {
            var refused = Open().StoreTransaction(new StoreTransactionMasterModel { MasterRequestSignatureCode = 4, MasterRequestCode = 2 }).Result;
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);
        }

        [Fact]
        public void TheSameItemUnitAndExpiryAddedTwiceMakesOneLineWithBothQuantities()
        {
            var controller = Open();
            var line = new StoreTransactionDetailModel { ItemCode = 5, UnitCode = 2, Quantity = 3, StrExpireDate = "2026-01-31", StoreTransactionDetail = new StoreTransactionDetailModel() };
            controller.AddStoreTransactionDetails(line);
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 5, UnitCode = 2, Quantity = 4, StrExpireDate = "2026-01-31", StoreTransactionDetail = new StoreTransactionDetailModel() });
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 6, UnitCode = 2, Quantity = 1, StoreTransactionDetail = new StoreTransactionDetailModel() });

            var result = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(controller.StoreTransactionDetails_Read(new DataSourceRequest())).Data);
            var lines = result.Data.Cast<StoreTransactionDetailModel>().ToList();
            Assert.Equal(2, lines.Count);
            Assert.Equal(7, lines.Single(p => p.ItemCode == 5).Quantity);

            controller.RemoveStoreTransactionDetail(5, 2);
            lines = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(controller.StoreTransactionDetails_Read(new DataSourceRequest())).Data).Data.Cast<StoreTransactionDetailModel>().ToList();
            Assert.Equal(6, lines.Single().ItemCode);
        }

        [Fact]
        public void ALineAddedAfterTheFirstOfTwoWasRemovedIsKept()
        {
            var controller = Open();
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 5, UnitCode = 2, Quantity = 3, StoreTransactionDetail = new StoreTransactionDetailModel() });
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 6, UnitCode = 2, Quantity = 1, StoreTransactionDetail = new StoreTransactionDetailModel() });
            controller.RemoveStoreTransactionDetail(5, 2);
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 7, UnitCode = 2, Quantity = 2, StoreTransactionDetail = new StoreTransactionDetailModel() });

            var lines = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(controller.StoreTransactionDetails_Read(new DataSourceRequest())).Data).Data.Cast<StoreTransactionDetailModel>();
            Assert.Equal(new[] { 6, 7 }, lines.Select(p => p.ItemCode).OrderBy(p => p));
        }
    }
}
