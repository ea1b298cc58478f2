using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dapper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.ERP.INV;
using Models.ERP.PUR;
using Models.SSTWebClients;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using BasicData = ERPWeb.Areas.BasicData;
using Budget = ERPWeb.Areas.Budget;
using GenerlLedger = ERPWeb.Areas.GenerlLedger;
using Inventory = ERPWeb.Areas.Inventory;
using PUR = ERPWeb.Areas.PUR;
using WFAcademic = ERPWeb.Areas.WFAcademic;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's Inventory, PUR, Budget, General Ledger, BasicData and WFAcademic areas on the SQL Server replacement (database
    /// SSTBranch, scripts database/SSTBranch/&lt;Area&gt;.sql) and the web API stand-in (127.0.0.1:8090), through their
    /// controllers with the user admin in the session; forms are bound by MVC's model binder, as the site binds them.
    /// The stand-in keeps this run's records under a branch of its own.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AreasInventoryTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly int BranchId = new Random().Next(1000, int.MaxValue);

        private static readonly string Unique = Guid.NewGuid().ToString("N").Substring(0, 8);

        private static DataSourceRequest All => new DataSourceRequest { Page = 1, PageSize = 1000 };

        private static T Open<T>(T controller, params int[] privileges) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = 1, SelectedBranchId = BranchId,
                SelectedBranch = new BranchModel { ClientCode = 1, BranchId = BranchId, BranchAppConnection = Branch },
                UserPrivileges = privileges.Length > 0 ? privileges.ToList() : Enumerable.Range(1, 60000).ToList(), Client = new ClientModel { ClientCode = 1 } };
            foreach (var api in new[] { ClientApi.ERP, ClientApi.Inventory, ClientApi.Workflow, ClientApi.BasicData, ClientApi.MainAPI, ClientApi.PsyPortal, ClientApi.DistributionService })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            SignedIn.Begin("inventory", user, Branch);
            HttpContext.Current.Application["AppConnection"] = "Data Source=127.0.0.1,1433;Initial Catalog=SSTApp;User ID=sa;Password=";
            return SignedIn.Open(controller);
        }

        /// <summary>The form posted, bound and validated by MVC's binder into the controller's ModelState.</summary>
        private static T Form<T>(Controller controller, params string[] fields) where T : class
        {
            var form = new NameValueCollection();
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(fields[i], fields[i + 1]);
            // MVC's metadata cache reads its settings from the configuration, which a test's HttpContext.Current sends to a web.config
            var current = HttpContext.Current;
            HttpContext.Current = null;
            try
            {
                var binding = new ModelBindingContext
                {
                    ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(T)),
                    ModelState = controller.ModelState,
                    ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture)
                };
                return (T)new DefaultModelBinder().BindModel(controller.ControllerContext, binding);
            }
            finally
            {
                HttpContext.Current = current;
            }
        }

        private static Inventory.Services.ApiInventoryService InventoryApi => new Inventory.Services.ApiInventoryService(new IntegrationManager());

        private static void Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                connection.Execute(sql, parameters);
        }

        [Fact]
        public void ANewStoreIsRefusedWhileTheBranchsStoresReachItsLicensedCount()
        {
            // The branch's stores (Inv.Store) against its licensed count: the first data licenses none.
            Sql("INSERT INTO Inv.Store (StoreSerial, Name, Arabic_Name) VALUES (@serial, @name, N'مخزن')", new { serial = Unique, name = "Store " + Unique });
            var branch = new SSTWebClients.BranchLicenseSetupRepository("Data Source=127.0.0.1,1433;Initial Catalog=SSTApp;User ID=sa;Password=")
                .GetBranchLicenseByClientCode("1", 1, true);
            using (var connection = new SqlConnection(Branch))
                Assert.Equal(connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Inv.Store"), branch.InvStoreCount);
            Assert.Equal(0, Convert.ToInt32(branch.InventoryBranchCountLicense));

            var controller = Open(new Inventory.Controllers.StoreController(InventoryApi));
            var before = ((IList<StoreModel>)Assert.IsType<JsonResult>(controller.GetStore().Result).Data).Count;
            var saved = controller.Save(Form<StoreModel>(controller, "Name", "Store " + Unique, "Arabic_Name", "مخزن", "ParentId", "0")).Result;
            Assert.Equal(false, Field(saved, "Success"));
            Assert.Equal(before, ((IList<StoreModel>)Assert.IsType<JsonResult>(controller.GetStore().Result).Data).Count);
        }

        [Fact]
        public void ItemCardsInTheirUnitsAreListedEditedAndDeletedAndOneWithoutANameIsRefused()
        {
            var units = Open(new Inventory.Controllers.ItemUnitController(InventoryApi));
            Assert.Equal(true, Field(units.Save(Form<ItemUnitModel>(units, "Name", "Piece " + Unique, "Arabic_Name", "قطعة")).Result, "Success"));
            int unit = Rows<ItemUnitModel>(units.ItemUnit_Read(All, new QuickSearchModel()).Result).Single(p => p.Name == "Piece " + Unique).ItemUnitCode.Value;

            var cards = Open(new Inventory.Controllers.ItemCardController(InventoryApi));
            foreach (var name in new[] { "Pen ", "Paper " })
                Assert.Equal(true, Field(cards.Save(Form<ItemCardModel>(cards, "Name", name + Unique, "Arabic_Name", "صنف", "IsActive", "true",
                    "ItemCardUnit[0].ItemUnitCode", unit.ToString(), "ItemCardUnit[0].IsDefault", "true")).Result, "success"));
            var listed = Rows<ItemCardModel>(cards.ItemCard_Read(All, new ItemCardSearch()).Result).Where(p => p.Name.EndsWith(Unique)).ToList();
            Assert.Equal(2, listed.Count);
            Assert.All(listed, p => Assert.Equal(unit, p.ItemCardUnit.Single(u => u.IsDefault).ItemUnitCode));

            var pen = listed.Single(p => p.Name == "Pen " + Unique);
            cards.Save(Form<ItemCardModel>(cards, "ItemCardCode", pen.ItemCardCode.ToString(), "Name", "Pens " + Unique, "Arabic_Name", "أقلام")).Wait();
            Assert.Equal(true, Field(cards.Delete(listed.Single(p => p.Name == "Paper " + Unique).ItemCardCode.Value).Result, "success"));
            Assert.Equal(new[] { "Pens " + Unique }, Rows<ItemCardModel>(cards.ItemCard_Read(All, new ItemCardSearch()).Result)
                .Where(p => p.Name.EndsWith(Unique)).Select(p => p.Name).ToArray());

            cards = Open(new Inventory.Controllers.ItemCardController(InventoryApi));
            var refused = cards.Save(Form<ItemCardModel>(cards, "Name", "", "Arabic_Name", "صنف")).Result;
            Assert.Equal(false, Field(refused, "success"));
        }

        [Fact]
        public void ADirectPurchaseOrderIsListedWithItsLinesAndOneWithoutAPriceOrARequestIsRefused()
        {
            var controller = Open(new PUR.Controllers.PurchaseOrderController(new PUR.Services.ApiServicePUR(new IntegrationManager()),
                new ERPWeb.Areas.WorkFlow.ApiWorkFlowService(new IntegrationManager(), null), InventoryApi));
            var saved = controller.SaveDirectPurchasesOrder(Form<PurchasesOrderModel>(controller, "PurchasesOrderDate", "2026-12-01", "MasterRequestNo", "77" + BranchId % 1000,
                "PurchasesOrderDetails[0].ItemCardCode", "1", "PurchasesOrderDetails[0].Quantity", "5", "PurchasesOrderDetails[0].UnitPrice", "2.5",
                "PurchasesOrderDetails[1].ItemCardCode", "2", "PurchasesOrderDetails[1].Quantity", "3", "PurchasesOrderDetails[1].UnitPrice", "4")).Result;
            Assert.Equal(true, Field(saved, "Result"));
            var order = Rows<PurchasesOrderModel>(OnSite(() => controller.PurchaseOrder_Read(All, new SearchPurchasesOrderModel()))).Last();
            Assert.Equal(new[] { 12.5m, 12m }, order.PurchasesOrderDetails.Select(p => p.Quantity * p.UnitPrice).ToArray());
            Assert.False(order.IsConslidatedPurchasesRequest);
            // its signature is kept on the order it names, not as an order of its own
            var signature = Open(new PUR.Controllers.PurchaseOrderSignatureController(new PUR.Services.ApiServicePUR(new IntegrationManager())));
            Assert.Equal(true, Field(signature.Save(Form<PurchaseOrderSignatureModel>(signature, "PurchasesOrderCode", order.PurchasesOrderCode.ToString())).Result, "Success"));
            Assert.Equal(order.PurchasesOrderCode, Rows<PurchasesOrderModel>(OnSite(() => controller.PurchaseOrder_Read(All, new SearchPurchasesOrderModel()))).Last().PurchasesOrderCode);

            var noPrice = controller.SaveDirectPurchasesOrder(Form<PurchasesOrderModel>(controller, "PurchasesOrderDetails[0].ItemCardCode", "1",
                "PurchasesOrderDetails[0].Quantity", "5", "PurchasesOrderDetails[0].UnitPrice", "")).Result;
            Assert.Equal(Models.ERP.Resources.PUR.PurchaseRes.MsgUnitPriceMustBeGraterThanZero, Field(noPrice, "ErrorMessage"));
            var noRequest = controller.Save(Form<PurchasesOrderModel>(controller, "PurchasesOrderDetails[0].ItemCardCode", "1",
                "PurchasesOrderDetails[0].Quantity", "5", "PurchasesOrderDetails[0].UnitPrice", "3")).Result;
            Assert.Equal(Models.ERP.Resources.PUR.PurchaseRes.MsgConslidatedPurchasesRequestCodeRequired, Field(noRequest, "ErrorMessage"));
        }

        [Fact]
        public void AnOrderFromAConsolidatedRequestReopensWithItsLinesAndLocksTheRequestsQuotationsTillItIsDeleted()
        {
            var units = Open(new Inventory.Controllers.ItemUnitController(InventoryApi));
            units.Save(Form<ItemUnitModel>(units, "Name", "Box " + Unique, "Arabic_Name", "علبة")).Wait();
            int unit = Rows<ItemUnitModel>(units.ItemUnit_Read(All, new QuickSearchModel()).Result).Single(p => p.Name == "Box " + Unique).ItemUnitCode.Value;
            var cards = Open(new Inventory.Controllers.ItemCardController(InventoryApi));
            cards.Save(Form<ItemCardModel>(cards, "Name", "Ink " + Unique, "Arabic_Name", "حبر", "ItemCardUnit[0].ItemUnitCode", unit.ToString(), "ItemCardUnit[0].IsDefault", "true")).Wait();
            int card = Rows<ItemCardModel>(cards.ItemCard_Read(All, new ItemCardSearch()).Result).Single(p => p.Name == "Ink " + Unique).ItemCardCode.Value;
            var workflow = new ERPWeb.Areas.WorkFlow.ApiWorkFlowService(new IntegrationManager(), null);
            int request = workflow.AddConslidatedPurchasesRequest(new ApiMasterRequestsModel { ConslidatedPurchasesRequest = new Models.WorkFlow.ConslidatedPurchasesRequestModel
                { ConslidatedPurchasesRequestDetailNavigations = { new Models.WorkFlow.ConslidatedPurchasesRequestDetailModel { ItemCardCode = card, ItemUnitCode = unit, Quantity = 3 } } } })
                .Result.Response.MasterRequestCode.Value;
            string[] lines = { "ItemCardCode", card.ToString(), "ItemUnitCode", unit.ToString(), "Quantity", "3", "UnitPrice", "7" };

            var quotations = Open(new PUR.Controllers.PurchaseQuotationController(new PUR.Services.ApiServicePUR(new IntegrationManager()), workflow, InventoryApi));
            Assert.Equal("Box " + Unique, Rows<PurchasesQuotationDetailModel>(OnSite(() => quotations.PurchaseQuotationDetails_Read(All, request, 0, null))).Single().UnitName);
            Assert.Equal(true, Field(quotations.Save(Form<PurchasesQuotationModel>(quotations, new[] { "ConslidatedPurchasesRequestCode", request.ToString() }
                .Concat(lines.Select((p, i) => i % 2 == 0 ? "PurchasesQuotationDetails[0]." + p : p)).ToArray())).Result, "success"));
            var quotation = Rows<PurchasesQuotationModel>(quotations.PurchaseQuotation_Read(All, new SearchPurchasesQuotationModel()).Result).Last();
            Assert.Equal("Ink " + Unique, Rows<PurchasesQuotationDetailModel>(quotations.PurchaseQuotationDetails_Read(All, request, request, quotation.PurchasesQuotationCode).Result).Single().ItemName);
            Func<object> editQuotation = () => Field(OnSite(() => quotations.Save(Form<PurchasesQuotationModel>(quotations, new[] { "PurchasesQuotationCode", quotation.PurchasesQuotationCode.ToString(),
                "ConslidatedPurchasesRequestCode", request.ToString() }.Concat(lines.Select((p, i) => i % 2 == 0 ? "PurchasesQuotationDetails[0]." + p : p)).ToArray()))), "message");

            var orders = Open(new PUR.Controllers.PurchaseOrderController(new PUR.Services.ApiServicePUR(new IntegrationManager()), workflow, InventoryApi));
            Assert.Equal(true, Field(OnSite(() => orders.Save(Form<PurchasesOrderModel>(orders, new[] { "ConslidatedPurchasesRequestCode", request.ToString() }
                .Concat(lines.Select((p, i) => i % 2 == 0 ? "PurchasesOrderDetails[0]." + p : p)).ToArray()))), "Result"));
            var order = Rows<PurchasesOrderModel>(OnSite(() => orders.PurchaseOrder_Read(All, new SearchPurchasesOrderModel()))).Last();
            var reopened = (PurchasesOrderModel)Assert.IsType<ViewResult>(orders.Save(order.PurchasesOrderCode).Result).Model;
            Assert.Equal("Ink " + Unique, reopened.PurchasesOrderDetails.Single().ItemCardName);
            Assert.Equal(21m, Rows<PurchasesOrderDetailModel>(orders.PurchasesOrderDetails_Read(All, order.PurchasesOrderCode, request, request).Result).Sum(p => p.Quantity * p.UnitPrice));
            Assert.Equal(Models.ERP.Resources.PUR.PurchaseRes.MsgQuotationCannotModified, editQuotation());

            Assert.Equal(true, Field(OnSite(() => orders.Delete(order.PurchasesOrderCode.Value, request)), "Result"));
            Assert.Equal(Models.Base.Resources.ValidationMessageRes.SaveSuccess, editQuotation());
        }

        [Fact]
        public void PositionsAreTheBranchsPositionTableListedByJobCategoryAndEdited()
        {
            int category = 700000 + BranchId % 90000;
            Sql("INSERT INTO Position (PositionCode, Name, Arabic_Name, JobCategoryCode) VALUES (@code, N'Clerk', N'كاتب', @category)", new { code = "P" + Unique, category });
            var controller = Open(new BasicData.Controllers.PositionController(new BasicData.ApiBasicDataService(new IntegrationManager())));
            var branch = ((LoggedUser)HttpContext.Current.Session["LoggedUser"]).SelectedBranch;
            (branch.ServerName, branch.DatabaseName) = ("127.0.0.1,1433", "SSTBranch");
            try
            {
                Assert.Contains(Rows<Models.BasicData.PositionModel>(controller.Job_Read(All).Result), p => p.PositionCode == "P" + Unique);
                Assert.Equal(new[] { "P" + Unique }, ((IEnumerable<Models.BasicData.PositionModel>)Assert.IsType<JsonResult>(controller.GetJobsByCategory(category).Result).Data).Select(p => p.PositionCode));
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(controller.Edit(Form<Models.BasicData.PositionModel>(controller, "PositionCode", "P" + Unique, "Name", "Senior clerk",
                    "Arabic_Name", "كاتب أول", "JobCategoryCode", category.ToString(), "MinimumSalary", "1000", "MaximumSalary", "2500")).Result).Data, "success"));
                var edited = (Models.BasicData.PositionModel)Assert.IsType<PartialViewResult>(controller.Edit("P" + Unique).Result).Model;
                Assert.Equal(("Senior clerk", (decimal?)2500m), (edited.Name, edited.MaximumSalary));
            }
            finally
            {
                Sql("DELETE FROM Position WHERE PositionCode = @code", new { code = "P" + Unique });
            }
        }

        [Fact]
        public void PaymentTermsAreKeptWithTheirNamesEditedAndDeleted()
        {
            var terms = Open(new PUR.Controllers.PaymentTermController(new PUR.Services.ApiServicePUR(new IntegrationManager())));
            Assert.Equal(true, Field(terms.Save(Form<PaymentTermModel>(terms, "Name", "30 days " + Unique, "Arabic_Name", "30 يوم")).Result, "Success"));
            var term = Rows<PaymentTermModel>(terms.PaymentTerm_Read(All, new QuickSearchModel()).Result).Single(p => p.Name == "30 days " + Unique);
            terms.Save(Form<PaymentTermModel>(terms, "PaymentTermCode", term.PaymentTermCode.ToString(), "Name", "60 days " + Unique, "Arabic_Name", "60 يوم")).Wait();
            Assert.Equal("60 days " + Unique, Rows<PaymentTermModel>(terms.PaymentTerm_Read(All, new QuickSearchModel()).Result).Single(p => p.PaymentTermCode == term.PaymentTermCode).Name);
            Assert.Equal(true, Field(terms.Delete(term.PaymentTermCode.Value).Result, "Success"));
            Assert.DoesNotContain(Rows<PaymentTermModel>(terms.PaymentTerm_Read(All, new QuickSearchModel()).Result), p => p.PaymentTermCode == term.PaymentTermCode);
        }

        [Fact]
        public void StocktakingsAreListedAndDeletedAndTheDashboardCountsTheStoreTransactionsByType()
        {
            var stocktaking = Open(new Inventory.Controllers.StocktakingController(InventoryApi));
            foreach (var name in new[] { "Count A ", "Count B " })
                Assert.Equal(true, Field(stocktaking.Save(Form<StocktakingMasterModel>(stocktaking, "Name", name + Unique, "Arabic_Name", "جرد",
                    "StoreCode", "1", "StocktakingDate", "2026-12-01")).Result, "Success"));
            var listed = Rows<StocktakingMasterModel>(stocktaking.Stocktaking_Read(All, new SearchStockTakingModel()).Result).Where(p => p.Name.EndsWith(Unique)).ToList();
            Assert.Equal(2, listed.Count);
            Assert.Equal(true, Field(stocktaking.Delete(listed[0].StocktakingMasterCode.Value).Result, "Success"));
            Assert.Single(Rows<StocktakingMasterModel>(stocktaking.Stocktaking_Read(All, new SearchStockTakingModel()).Result).Where(p => p.Name.EndsWith(Unique)));

            // The store transactions the inventory backend keeps in the branch database, counted by type for a day of their own.
            int type = 900000 + BranchId % 90000;
            var day = new DateTime(2001, 1, 1).AddDays(BranchId % 9000);
            Sql("INSERT INTO Inv.TransactionType (TransactionTypeCode, Name, Arabic_Name) VALUES (@type, @name, N'صرف')", new { type, name = "Issue " + Unique });
            Sql("INSERT INTO Inv.StoreTransactionMaster (TransactionDate, TransactionTypeCode) VALUES (@day, @type), (@day, @type), (@day, 1)", new { day, type });
            var dashboard = Open(new Inventory.Controllers.InventoryDashboardController());
            var counted = Assert.IsType<List<ActivityStoreSearchModel>>(Assert.IsType<JsonResult>(dashboard.GetStoreTransaction(day, day)).Data);
            Assert.Equal(2, counted.Single(p => p.TransactionTypeCode == type).TransactionsCount);
            Assert.Equal("Issue " + Unique, counted.Single(p => p.TransactionTypeCode == type).TransactionTypeName);
        }

        [Fact]
        public void BudgetsAreListedAndOneWithoutANameIsRefused()
        {
            var controller = Open(new Budget.Controllers.BudgetHeadController(new Budget.ApiBudgetService(new IntegrationManager())));
            foreach (var year in new[] { "2027", "2028" })
                Assert.Equal(true, Field(controller.Save(Form<Models.Budget.BudgetHeadModel>(controller, "Name", "Budget " + year + " " + Unique,
                    "Arabic_Name", "ميزانية", "FromYear", year, "FromMonth", "1", "ToYear", year, "ToMonth", "12", "MonthsCount", "12")).Result, "IsSucceded"));
            var listed = Rows<Models.Budget.BudgetHeadModel>(controller.BudgetHead_Read(All, new QuickSearchModel()).Result).Where(p => p.Name.EndsWith(Unique)).ToList();
            Assert.Equal(new int?[] { 2027, 2028 }, listed.Select(p => p.FromYear).ToArray());

            controller = Open(new Budget.Controllers.BudgetHeadController(new Budget.ApiBudgetService(new IntegrationManager())));
            Assert.Equal(false, Field(controller.Save(Form<Models.Budget.BudgetHeadModel>(controller, "Name", "", "FromYear", "2029")).Result, "IsSucceded"));
        }

        [Fact]
        public void CustomersAreKeptOnAnAccountOfTheChartsSubAccountLevel()
        {
            var controller = Open(new GenerlLedger.Controllers.CustomerController(new GenerlLedger.Services.ApiGenerlLedgerService(new IntegrationManager())));
            var accounts = Assert.IsType<List<ChartOfAccountModel>>(Assert.IsType<JsonResult>(controller.GetAccountNo()).Data);
            Assert.Contains(accounts, p => p.IntAccountCode == 2113);
            Assert.All(accounts, p => Assert.Equal(4, p.Level));

            foreach (var name in new[] { "Client A ", "Client B " })
                Assert.Equal(true, Field(controller.Save(Form<Models.ERP.Common.SupplierModel>(controller, "Name", name + Unique, "Arabic_Name", "عميل",
                    "AccountCode", "2113", "IsActive", "true")).Result, "success"));
            var listed = Rows<Models.ERP.Common.SupplierModel>(controller.Customer_Read(All, new Models.ERP.Common.SupplierSearch()).Result).Where(p => p.Name.EndsWith(Unique)).ToList();
            Assert.Equal(2, listed.Count);
            Assert.All(listed, p => Assert.Equal(2, p.RowType));
        }

        [Fact]
        public void ConditionsAreKeptByCategoryAndOneAPositionAsksForIsNotDeleted()
        {
            var categories = Open(new BasicData.Controllers.ConditionCategoryController());
            Assert.Equal(true, Field(categories.Save(Form<ConditionCategoryModel>(categories, "Name", "Education " + Unique, "Arabic_Name", "التعليم")), "Success"));
            var empty = Open(new BasicData.Controllers.ConditionCategoryController());
            Assert.Equal(false, Field(empty.Save(Form<ConditionCategoryModel>(empty, "Name", "")), "Success"));
            int category = Rows<ConditionCategoryModel>(categories.ConditionCategory_Read(All, new QuickSearchModel())).Single(p => p.Name == "Education " + Unique).ConditioncategoryCode.Value;

            var conditions = Open(new BasicData.Controllers.ConditionController());
            foreach (var name in new[] { "Degree ", "Experience " })
                Assert.Equal(true, Field(conditions.Save(Form<ConditionModel>(conditions, "ConditioncategoryCode", category.ToString(), "Name", name + Unique, "Arabic_Name", "شرط")), "Success"));
            var listed = Rows<ConditionModel>(conditions.Condition_Read(All, new CommonQuickSearchModel())).Where(p => p.Name.EndsWith(Unique)).ToList();
            Assert.Equal(2, listed.Count);
            Assert.All(listed, p => Assert.Equal("Education " + Unique, p.ConditionCategoryName));

            Sql("INSERT INTO PositionCondition (PositionCode, ConditionCode) VALUES (N'P1', @code)", new { code = listed[0].ConditionCode });
            var refused = conditions.Delete(listed[0].ConditionCode.Value);
            Assert.Equal(false, Field(refused, "Success"));
            Assert.Equal(true, Field(conditions.Delete(listed[1].ConditionCode.Value), "Success"));
        }

        [Fact]
        public void AnAcademicRequestOpensOnItsTypesDefaultTrackAndTheConsolidationReportOffersTheKindsTheUserMaySee()
        {
            var service = new WFAcademic.ApiWFAcademicService(new IntegrationManager());
            var types = Open(new WFAcademic.Controllers.AwardTypeController(service));
            Assert.Equal(true, Field(types.Save(Form<Models.WorkFlow.AcademicDto.AcademicAwardTypeModel>(types, "Name", "Teaching " + Unique, "Arabic_Name", "تدريس")).Result, "success"));
            Assert.Contains(Rows<Models.WorkFlow.AcademicDto.AcademicAwardTypeModel>(types.AcademicAwardType_Read(All).Result), p => p.Name == "Teaching " + Unique);

            var requests = Open(new WFAcademic.Controllers.AwardRequestController(service));
            var form = Assert.IsType<ApiMasterRequestsModel>(Assert.IsType<PartialViewResult>(requests.Save((int?)null).Result).Model);
            Assert.Equal("Default track - Academic award request", form.TrackName);
            foreach (var title in new[] { "Best teacher ", "Research prize " })
                Assert.Equal(true, Field(requests.Save(Form<ApiMasterRequestsModel>(requests, "EmployeeCode", "1", "CreatedBy", "1", "TrackCode", form.TrackCode.ToString(),
                    "RequestDate", "2026-12-13", "AcademicAward.AwardTitle", title + Unique)).Result, "isSuccess"));
            var listed = Rows<ApiMasterRequestsModel>(requests.AwardRequest_Read(All, new Models.WorkFlow.RequestSearch()).Result)
                .Where(p => p.AcademicAward?.AwardTitle?.EndsWith(Unique) == true).ToList();
            Assert.Equal(2, listed.Count);
            Assert.All(listed, p => Assert.Equal((int)Models.Base.RequestType.AcademicAward, p.RequestTypeCode));

            // Its signer's approval is saved (and mailed); a signature without a reply is not.
            var signatures = Open(new WFAcademic.Controllers.AwardSignatureController(service));
            Assert.Equal(true, Field(OnSite(() => signatures.Save(new ApiMasterRequestsSignatureModel { MasterRequestCode = listed[0].MasterRequestCode.Value, Approved = 1 })), "status"));
            Assert.Equal(false, Field(signatures.Save(new ApiMasterRequestsSignatureModel { MasterRequestCode = listed[0].MasterRequestCode.Value }).Result, "status"));

            var report = Open(new WFAcademic.Controllers.ConsolidationReportController(), 15329, 15333);
            var kinds = Assert.IsType<List<Models.WorkFlow.RequestTypeModel>>(Assert.IsType<JsonResult>(report.GetAcademicRequestHaveReportViewPrivilege()).Data);
            Assert.Equal(new int?[] { 1, 106 }, kinds.Select(p => p.RequestTypeId).ToArray());
        }
    }
}
