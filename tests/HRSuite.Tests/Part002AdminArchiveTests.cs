using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using BLL.Archive.Services;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Areas.PUR.IServices;
using ERPWeb.Areas.PUR.Services;
using ERPWeb.Areas.WorkFlow;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.ERP.PUR;
using Models.SSTWebClients;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The Archive (tags, delegations, storage), NotificationService (templates, e-mail groups) and PUR (quotations, orders)
    /// screens of 002, called as MVC calls them with a signed-in user in the session (no SQL Server here; the purchases web API
    /// is a listener on 127.0.0.1).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AdminArchiveTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private static LoggedUser User(params int[] privileges)
        {
            return new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
        }

        [Fact]
        public void ArchiveSettingsRefuseAUserWithoutTheirPrivilege()
        {
            var tags = Open(new ERPWeb.Areas.Archive.Controllers.ArcTageController(new TageService()), User());
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(tags.Index()).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(tags.Save((int?)null)).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(tags.Delete(3).Result).ViewName);

            // adding a delegation needs the add privilege, even for a user who may edit
            var delegations = Open(new ERPWeb.Areas.Archive.Controllers.ArcDelegationController(new ArcDelegationService()),
                User((int)ArchivePrivileges.DelegationEdit));
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(delegations.Save(new Models.Archive.Arc_DelegationModel())).ViewName);

            var storage = Open(new ERPWeb.Areas.Archive.Controllers.UsersArchiveStorageController(new UsersArchiveStorageService()),
                User((int)ArchivePrivileges.UpdateUserArchiveStorageCapacity));
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(storage.Save(new List<Models.Archive.UserArchiveStorageModel>())).ViewName);
        }

        [Fact]
        public void NotificationFormsAnswerTheirFirstErrorAndTemplatesListTheFieldsOfTheirKind()
        {
            var groups = Open(new ERPWeb.Areas.NotificationService.Controllers.EmailEmployeesGroupController(), User());
            groups.ModelState.AddModelError("GroupName", "Group name is required");
            var saved = groups.Save(new Models.NotificationService.NotifEmployeesGroupModel());
            Assert.Equal(false, Field(saved, "Success"));
            Assert.Contains("Group name is required", (string)Field(saved, "ValidationMessage"));

            // a vacation-due template (kind 27) offers the employee's fields and the due month, as @Model.<Field>
            var templates = Open(new ERPWeb.Areas.NotificationService.Controllers.NotificationTemplateController(), User());
            var fields = ((IEnumerable<object>)Assert.IsType<JsonResult>(templates.GetDynamicFieldsByType(27)).Data)
                .Select(f => (string)f.GetType().GetProperty("Value").GetValue(f)).ToList();
            Assert.Contains("<span contenteditable='false'>@Model.VactionDueMonth</span>", fields);
            Assert.Contains("<span contenteditable='false'>@Model.EmployeeName</span>", fields);
            Assert.Empty((IEnumerable<object>)Assert.IsType<JsonResult>(templates.GetDynamicFieldsByType(99)).Data);
        }

        [Fact]
        public void TransactionTracksNeedTheirPrivilegeAndAnEmployeeMustBeGivenATrack()
        {
            var tracks = Open(new ERPWeb.Areas.AdminComm.Controllers.ACTrackController(), User((int)AdminCommPrivileges.ADD_ACTrack));
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(tracks.Save(new Models.WorkFlow.TrackModel())).ViewName);
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(tracks.Delete(5)).ViewName);

            var employeeTracks = Open(new ERPWeb.Areas.AdminComm.Controllers.ACEmployeeTrackController(), User(2088));
            var noTrack = new List<Models.AdminComm.Tracks.EmployeeTrackModel>
            {
                new Models.AdminComm.Tracks.EmployeeTrackModel { EmployeeCode = 3, TransactionTypeCode = 1, TrackCode = -1 },
                new Models.AdminComm.Tracks.EmployeeTrackModel { EmployeeCode = 3, TransactionTypeCode = 2, TrackCode = -1 }
            };
            var answer = Assert.IsType<System.Tuple<bool, string>>(Assert.IsType<JsonResult>(employeeTracks.Save(noTrack, 0, true, null, 3)).Data);
            Assert.False(answer.Item1);
            Assert.Equal(Models.AdminComm.Resources.EmployeeTrackRes.EnterTrack, answer.Item2);
        }

        [Fact]
        public void APurchaseOrderWithoutPricesOrRequestIsRefusedBeforeTheApiIsCalled()
        {
            var orders = Open(new ERPWeb.Areas.PUR.Controllers.PurchaseOrderController(new ApiServicePUR(new IntegrationManager()), null, null), User());

            var noPrice = new PurchasesOrderModel { ConslidatedPurchasesRequestCode = 4 };
            noPrice.PurchasesOrderDetails.Add(new PurchasesOrderDetailModel { ItemCardCode = 1, Quantity = 2, UnitPrice = 0 });
            var refused = orders.Save(noPrice).Result;
            Assert.Equal(false, Field(refused, "Result"));
            Assert.Equal(Models.ERP.Resources.PUR.PurchaseRes.MsgUnitPriceMustBeGraterThanZero, Field(refused, "ErrorMessage"));

            var noRequest = new PurchasesOrderModel();
            noRequest.PurchasesOrderDetails.Add(new PurchasesOrderDetailModel { ItemCardCode = 1, Quantity = 2, UnitPrice = 5 });
            Assert.Equal(Models.ERP.Resources.PUR.PurchaseRes.MsgConslidatedPurchasesRequestCodeRequired, Field(orders.Save(noRequest).Result, "ErrorMessage"));

            var direct = new PurchasesOrderModel();
            direct.PurchasesOrderDetails.Add(new PurchasesOrderDetailModel { ItemCardCode = 1, Quantity = 0, UnitPrice = 5 });
            Assert.Equal(Models.ERP.Resources.PUR.PurchaseRes.MsgQuantityMustBeGraterThanZero, Field(orders.SaveDirectPurchasesOrder(direct).Result, "ErrorMessage"));
        }

        [Fact]
        public void PurchaseQuotationsAreSearchedOnTheClientsInventoryApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"Items\":[{\"PurchasesQuotationCode\":1},{\"PurchasesQuotationCode\":2}],\"Count\":9}");

                var user = User();
                user.Client = new ClientModel();
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Inventory, ApiUrl = prefix, IsActive = true });
                var controller = Open(new ERPWeb.Areas.PUR.Controllers.PurchaseQuotationController(new ApiServicePUR(new IntegrationManager()), null, null), user);
                var result = controller.PurchaseQuotation_Read(new DataSourceRequest { Page = 1, PageSize = 2 }, new SearchPurchasesQuotationModel()).Result;

                var asked = served.Result;
                Assert.Equal("POST /PurchasesQuotation/GetPurchasesQuotation_Read", asked.Method + " " + asked.Path);
                Assert.Equal(9, Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(result).Data).Total);
            }
        }
    }
}
