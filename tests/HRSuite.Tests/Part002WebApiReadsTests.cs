using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dapper;
using ERPWeb.Areas.Meeting;
using ERPWeb.Areas.Meeting.Controllers;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using Models.Common;
using Models.ERP.INV;
using Models.Meeting;
using BranchModel = Models.Base.BranchModel;
using Models.SSTWebClients;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// The reads of 002's API screens that the web API stand-in (127.0.0.1:8090) builds from what was stored or from the
    /// branch database (SSTBranch on the SQL Server replacement): a meeting's own topics and members, the appraisal's section
    /// relationships, the bonus types read as a list and as a page, the employees' other tracks (and the monthly effects track
    /// lookups that read them with the employee), the add forms' combined lookups and the HR financial payment types (a request filed
    /// with a payment line of one, opened again for edit; a type saved on the type screen among them); an item card's own units and default unit and the cards of the nature searched (and the card and unit read by key through the workflow API), a different value's conditions, the
    /// combined vacations on the bridge (the stand-in's one rule of selection by key, query and search, in the caller's type). Through the controllers the
    /// screens use, the user admin in the session; values are unique per run.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WebApiReadsTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly string Unique = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>The controller with admin signed in; employee null: the add forms then read no track of his.</summary>
        private static T Open<T>(T controller, int? employee = 1) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = employee, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, ClientCode = 1, ServerName = "127.0.0.1,1433", DatabaseName = "SSTBranch", BranchAppConnection = Branch },
                UserPrivileges = Enumerable.Range(1, 60000).ToList(), UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            foreach (ClientApi api in new[] { ClientApi.ERP, ClientApi.Workflow, ClientApi.MainAPI, ClientApi.Attendance, ClientApi.PMS })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            SignedIn.Begin("webreads", user, Branch);
            return SignedIn.Open(controller);
        }

        private static ApiWorkFlowService WorkFlow() => new ApiWorkFlowService(new IntegrationManager(), null);

        private static void Execute(string sql, object values = null)
        {
            using (var connection = new SqlConnection(Branch))
                connection.Execute(sql, values);
        }

        [Fact]
        public void ANewMeetingStartsWithNoTopicsOrMembers_AndAStoredMeetingListsOnlyItsOwn()
        {
            var service = new ApiMeetingService(new IntegrationManager());
            Open(new TopicController(service)).Save(new TopicModel { Name = "Topic " + Unique, Arabic_Name = "Topic " + Unique }).Wait();
            Open(new MemberController(service)).Save(new MemberModel { Name = "Member " + Unique, Arabic_Name = "Member " + Unique }).Wait();
            int topic = service.GetTopic().Result.Response.Single(p => p.Name == "Topic " + Unique).TopicCode.Value;
            int member = service.GetMember().Result.Response.Single(p => p.Name == "Member " + Unique).MemberCode.Value;

            var fresh = Open(new MeetingController(service));
            Assert.IsType<ViewResult>(OnSite(() => fresh.Save((int?)null)));
            Assert.Empty(Rows<TopicModel>(fresh.MeetingTopic_Read(All)));
            Assert.Empty(Rows<MemberModel>(fresh.Member_Read(All)));

            var saved = fresh.Save(new MeetingModel { MeetingDate = DateTime.Today, Notes = "Meeting " + Unique,
                MeetingTopics = { new MeetingTopicModel { TopicCode = topic } }, MeetingMembers = { new MeetingMemberModel { MemberCode = member } } }).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(saved).Data, "Status"));
            int meeting = service.GetMeeting().Result.Response.Single(p => p.Notes == "Meeting " + Unique).MeetingCode.Value;

            var edit = Open(new MeetingController(service));
            Assert.IsType<ViewResult>(OnSite(() => edit.Save(meeting)));
            Assert.Equal(new[] { topic }, Rows<TopicModel>(edit.MeetingTopic_Read(All)).Select(p => p.TopicCode.Value).ToArray());
            Assert.Equal(new[] { member }, Rows<MemberModel>(edit.Member_Read(All)).Select(p => p.MemberCode.Value).ToArray());
        }

        [Fact]
        public void ATopicAddedAgainToAMeetingIsListedOnce()
        {
            var service = new ApiMeetingService(new IntegrationManager());
            Open(new TopicController(service)).Save(new TopicModel { Name = "Again " + Unique, Arabic_Name = "Again " + Unique }).Wait();
            int topic = service.GetTopic().Result.Response.Single(p => p.Name == "Again " + Unique).TopicCode.Value;

            var meeting = Open(new MeetingController(service));
            Assert.IsType<ViewResult>(OnSite(() => meeting.Save((int?)null)));
            foreach (var time in new[] { 1, 2 })
                Assert.IsType<JsonResult>(meeting.AddMeetingTopic(topic).Result);
            Assert.Equal(new[] { topic }, Rows<TopicModel>(meeting.MeetingTopic_Read(All)).Select(p => p.TopicCode.Value).ToArray());
        }

        [Fact]
        public void ADepartmentRelationshipListsTheRelatedDepartmentsSections_SelectedAsSavedAndClearedWhenUnticked()
        {
            string division = "V" + Unique, department = "D" + Unique, related = "R" + Unique, section = "S" + Unique, relatedSection = "T" + Unique;
            Execute("INSERT INTO Division (DivisionCode, Name, LocationCode) VALUES (@division, @division, 1); " +
                "INSERT INTO Department (DepartmentCode, Name, DivisionCode) VALUES (@department, @department, @division), (@related, @related, @division); " +
                "INSERT INTO Section (SectionCode, Name, Arabic_Name, DepartmentCode, LocationCode) VALUES (@section, @section, @section, @department, 1), (@relatedSection, @relatedSection, @relatedSection, @related, 1)",
                new { division, department, related, section, relatedSection });
            try
            {
                var service = new ERPWeb.Areas.Appraisal.Services.ApiAppraisalService(new IntegrationManager());
                List<SectionRelationshipModel> Read() => Rows<SectionRelationshipModel>(
                    Open(new ERPWeb.Areas.Appraisal.Controllers.DepartmentRelationshipApiController(service)).SectionRelationship_Read(All, department, related, section).Result);
                void Save(bool selected) => Open(new ERPWeb.Areas.Appraisal.Controllers.DepartmentRelationshipApiController(service)).Save(
                    new List<SectionRelationshipModel> { new SectionRelationshipModel { SectionCode = section, RelatedSectionCode = relatedSection, IsSelected = selected } }, department, related).Wait();

                Assert.False(Assert.Single(Read()).IsSelected);
                Save(true);
                var row = Assert.Single(Read());
                Assert.Equal((relatedSection, relatedSection, true), (row.RelatedSectionCode, row.RelatedSectionName, row.IsSelected));
                Assert.Equal(new[] { department }, service.GetRelatedDepartmentLst(related).Result.Response.ToArray());
                Save(false);
                Assert.False(Assert.Single(Read()).IsSelected);
            }
            finally
            {
                Execute("DELETE FROM Section WHERE SectionCode IN (@section, @relatedSection); DELETE FROM Department WHERE DepartmentCode IN (@department, @related); " +
                    "DELETE FROM Division WHERE DivisionCode = @division", new { division, department, related, section, relatedSection });
            }
        }

        [Fact]
        public void ABonusTypeSavedOnWorkFlowIsListedThereAndOnPayrollsPagedList()
        {
            var name = "Bonus " + Unique;
            Open(new BonusTypeController(WorkFlow())).Save(new BonusTypeModel { Name = name, Arabic_Name = name }).Wait();
            Assert.Contains(Rows<BonusTypeModel>(Open(new BonusTypeController(WorkFlow())).BonusType_Read(All, new QuickSearchModel()).Result), p => p.Name == name);
            var payroll = Open(new ERPWeb.Areas.Payroll.Controllers.BonusTypeController(new ERPWeb.Areas.Payroll.Services.ApiPayrollService(new IntegrationManager())));
            Assert.Contains(Rows<BonusTypeModel>(payroll.BonusType_Read(All, new QuickSearchModel()).Result), p => p.Name == name);
        }

        [Fact]
        public void AnEmployeesOtherTrackIsSavedFromItsListEditedAndDeleted_AndARowWithoutTrackIsRefused()
        {
            int employee = 800000 + new Random().Next(99999), type = 6;
            int track = new SqlConnection(Branch).ExecuteScalar<int>("SELECT MIN(TrackId) FROM WF_Track"), other = new SqlConnection(Branch).ExecuteScalar<int>("SELECT MAX(TrackId) FROM WF_Track");
            ActionResult Save(int trackId, bool isAdd) => Open(new OtherEmployeeTrackApiController(WorkFlow())).Save(
                new List<ApiOtherEmployeeTrackModel> { new ApiOtherEmployeeTrackModel { EmployeeId = employee, RequestTypeId = type, TrackId = trackId } }, 0, isAdd, null, null).Result;
            List<ApiOtherEmployeeTrackModel> Listed() => Rows<ApiOtherEmployeeTrackModel>(Open(new OtherEmployeeTrackApiController(WorkFlow())).EmployeeTrack_Read(All, null).Result)
                .Where(p => p.EmployeeId == employee).ToList();

            Assert.Equal(false, Member(Assert.IsType<JsonResult>(Save(-1, true)).Data, "Status"));
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(Save(track, true)).Data, "Status"));
            var row = Assert.Single(Listed());
            Assert.Equal((type, track), (row.RequestTypeId, row.TrackId));
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(Save(other, true)).Data, "Status"));
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(Save(other, false)).Data, "Status"));
            Assert.Equal(other, Assert.Single(Listed()).TrackId);
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new OtherEmployeeTrackApiController(WorkFlow())).Delete(row.OtherEmployeeTrackId.Value).Result).Data, "Status"));
            Assert.Empty(Listed());
        }

        [Fact]
        public void AResidenceRequestIsFiledOnTheTrackGivenFromTheOtherTracksAddForm_AndItsFormOpensOnTheTypesDefaultTrackForATypeWithout()
        {
            int employee = 600000 + new Random().Next(99999), residenceType = 700000 + new Random().Next(99999), type = (int)RequestType.ResidenceRequest;
            int track = new SqlConnection(Branch).ExecuteScalar<int>("SELECT MIN(TrackId) FROM WF_Track");
            // the Add form lists WF_Track's tracks, whose IsOverloadBudget is null
            var tracks = Open(new OtherEmployeeTrackApiController(WorkFlow()), employee);
            Assert.IsType<ViewResult>(OnSite(() => tracks.Save((int?)null)));
            Assert.Equal(true, Field(tracks.Save(new List<ApiOtherEmployeeTrackModel> { new ApiOtherEmployeeTrackModel { EmployeeId = employee, RequestTypeId = type, OtherCode = residenceType, TrackId = track } },
                0, true, null, employee).Result, "Status"));

            var residence = Open(new ResidenceRequestController(WorkFlow()), employee);
            Assert.Equal(new SqlConnection(Branch).ExecuteScalar<int>("SELECT TrackId FROM WF_Track WHERE RequestTypeId = @type AND IsDefault = 1", new { type }),
                ((ApiMasterRequestsModel)Assert.IsType<PartialViewResult>(OnSite(() => residence.SaveOther(null, residenceType + 1))).Model).TrackCode);
            var form = (ApiMasterRequestsModel)Assert.IsType<PartialViewResult>(OnSite(() => residence.SaveOther(null, residenceType))).Model;
            Assert.Equal(track, form.TrackCode);
            form.Notes = "Residence " + Unique;
            Assert.Equal(true, Field(residence.SaveOther(form).Result, "success"));
            Assert.Contains(Rows<Models.WorkFlow.ResidenceRequestOutPutGridModel>(residence.ResidenceRequest_Read(All, new Models.WorkFlow.RequestSearch()).Result), p => p.Notes == form.Notes && p.EmployeeCode == employee);
        }

        [Fact]
        public void TheMonthlyEffectsTrackLookupsAnswerTheEmployeesOwnTrack_AndTheTypesDefaultOneForAnEmployeeWithout()
        {
            int type = (int)RequestType.MonthlyEffectsRequest, effect = 700000 + new Random().Next(99999);
            int fallback = new SqlConnection(Branch).ExecuteScalar<int>("SELECT TrackId FROM WF_Track WHERE RequestTypeId = @type AND IsDefault = 1", new { type });
            int own = new SqlConnection(Branch).ExecuteScalar<int>("SELECT MIN(TrackId) FROM WF_Track WHERE TrackId <> @fallback", new { fallback });
            Assert.NotEqual(0, fallback);
            // employee 1 is given a track of his own for the monthly effect type from the other tracks' form (an edit: he may have rows already)
            Assert.Equal(true, Field(Open(new OtherEmployeeTrackApiController(WorkFlow())).Save(new List<ApiOtherEmployeeTrackModel> {
                new ApiOtherEmployeeTrackModel { EmployeeId = 1, RequestTypeId = type, OtherCode = effect, TrackId = own } }, 0, false, null, 1).Result, "Status"));

            var tracks = Open(new EmployeeTrackApiController(new ERPWeb.Areas.WFAcademic.ApiWFAcademicService(new IntegrationManager()), WorkFlow()));
            foreach (var (employee, track) in new[] { (1, own), (2, fallback) })
            {
                var branch = new BLL.Personal.EmployeeRepository(Branch, Languages.English).GetById(employee);
                foreach (var answer in new[] { tracks.GetEmpTrackMonthlyEffectsReq(employee, type, effect).Result, tracks.GetEmpTrackAndCostCenterForMonthlyEffectsReq(employee, type, effect).Result })
                {
                    Assert.Equal(track, Member(answer.Data, "TrackId"));
                    Assert.False(string.IsNullOrEmpty((string)Member(answer.Data, "TrackName")));
                    Assert.Equal((branch.PositionName, branch.CostCenter), ((string)Member(answer.Data, "PositionName"), (string)Member(answer.Data, "CostCenter")));
                }
            }
        }

        [Fact]
        public void AnItemCardsUnitsAndDefaultUnitAreItsOwn_AndTheCardSearchListsOnlyTheCardsOfTheNatureAsked()
        {
            var inventory = new ERPWeb.Areas.Inventory.Services.ApiInventoryService(new IntegrationManager());
            var units = Open(new ERPWeb.Areas.Inventory.Controllers.ItemUnitController(inventory));
            foreach (var name in new[] { "Piece", "Box", "Kilo" })
                units.Save(new ItemUnitModel { Name = name + Unique, Arabic_Name = name }).Wait();
            var unit = Rows<ItemUnitModel>(units.ItemUnit_Read(All, new QuickSearchModel()).Result).Where(p => p.Name.EndsWith(Unique))
                .ToDictionary(p => p.Name.Substring(0, p.Name.Length - Unique.Length), p => p.ItemUnitCode.Value);
            int nature = 700000 + new Random().Next(99999);
            var cards = Open(new ERPWeb.Areas.Inventory.Controllers.ItemCardController(inventory));
            cards.Save(new ItemCardModel { Name = "Pen " + Unique, Arabic_Name = "قلم", NatureItemCode = nature, ItemCardUnit = {
                new ItemCardUnitModel { ItemUnitCode = unit["Piece"], Factor = 1 }, new ItemCardUnitModel { ItemUnitCode = unit["Box"], Factor = 10, IsDefault = true } } }).Wait();
            cards.Save(new ItemCardModel { Name = "Rice " + Unique, Arabic_Name = "أرز", NatureItemCode = nature + 1, ItemCardUnit = {
                new ItemCardUnitModel { ItemUnitCode = unit["Kilo"], Factor = 1, IsDefault = true } } }).Wait();
            ItemCardModel OfNature(int code) => Assert.Single(((IEnumerable<ItemCardModel>)Assert.IsType<JsonResult>(cards.GetItemCardListSearch(null, null, code, null, null, null, null).Result).Data));

            var pen = OfNature(nature);
            var rice = OfNature(nature + 1);
            Assert.EndsWith("Pen " + Unique, pen.Name);
            Assert.EndsWith("Rice " + Unique, rice.Name);
            int[] UnitsOf(ItemCardModel card) => ((IEnumerable<ItemUnitModel>)Assert.IsType<JsonResult>(cards.GetItemUnitByCard(card.ItemCardCode).Result).Data).Select(p => p.ItemUnitCode.Value).OrderBy(p => p).ToArray();
            Assert.Equal(new[] { unit["Piece"], unit["Box"] }.OrderBy(p => p), UnitsOf(pen));
            Assert.Equal(new[] { unit["Kilo"] }, UnitsOf(rice));
            Assert.Equal(unit["Box"], Assert.IsType<JsonResult>(cards.GetDefaultItemUnitByCard(pen.ItemCardCode.Value).Result).Data);
            Assert.Equal(unit["Kilo"], Assert.IsType<JsonResult>(cards.GetDefaultItemUnitByCard(rice.ItemCardCode.Value).Result).Data);
        }

        [Fact]
        public void ACardWithNoDefaultUnitIsListedByTheCardSearch()
        {
            var inventory = new ERPWeb.Areas.Inventory.Services.ApiInventoryService(new IntegrationManager());
            var units = Open(new ERPWeb.Areas.Inventory.Controllers.ItemUnitController(inventory));
            units.Save(new ItemUnitModel { Name = "Sheet " + Unique, Arabic_Name = "ورقة" }).Wait();
            int unit = inventory.GetItemUnit().Result.Response.Single(p => p.Name == "Sheet " + Unique).ItemUnitCode.Value;
            int nature = 700000 + new Random().Next(99999);
            var cards = Open(new ERPWeb.Areas.Inventory.Controllers.ItemCardController(inventory));
            cards.Save(new ItemCardModel { Name = "Card " + Unique, Arabic_Name = "بطاقة", NatureItemCode = nature,
                ItemCardUnit = { new ItemCardUnitModel { ItemUnitCode = unit, Factor = 1 } } }).Wait();

            var listed = Assert.Single((IEnumerable<ItemCardModel>)Assert.IsType<JsonResult>(cards.GetItemCardListSearch(null, null, nature, null, null, null, null).Result).Data);
            Assert.EndsWith("Card " + Unique, listed.Name);
        }

        [Fact]
        public void AnItemCardAndUnitSavedOnInventoryAreReadByKeyThroughTheWorkFlowApi()
        {
            var inventory = new ERPWeb.Areas.Inventory.Services.ApiInventoryService(new IntegrationManager());
            Open(new ERPWeb.Areas.Inventory.Controllers.ItemUnitController(inventory)).Save(new ItemUnitModel { Name = "Ream " + Unique, Arabic_Name = "رزمة" }).Wait();
            int unit = inventory.GetItemUnit().Result.Response.Single(p => p.Name == "Ream " + Unique).ItemUnitCode.Value;
            Open(new ERPWeb.Areas.Inventory.Controllers.ItemCardController(inventory)).Save(new ItemCardModel { Name = "Paper " + Unique, Arabic_Name = "ورق",
                ItemCardUnit = { new ItemCardUnitModel { ItemUnitCode = unit, Factor = 1, IsDefault = true } } }).Wait();
            int card = inventory.GetItemCard().Result.Response.Single(p => p.Name == "Paper " + Unique).ItemCardCode.Value;

            Assert.Equal("Paper " + Unique, WorkFlow().GetItemCard(card).Result.Response.Name);
            Assert.Equal("Ream " + Unique, WorkFlow().GetItemUnit(unit).Result.Response.Name);
        }

        [Fact]
        public void ADifferentValuesConditionsAreListedAsConditions_NotAsTheDifferentValueTheActionNames()
        {
            var budget = new ERPWeb.Areas.Budget.ApiBudgetService(new IntegrationManager());
            var conditions = Open(new ERPWeb.Areas.Budget.Controllers.DifferentValueConditionController(budget));
            int value = budget.AddDifferentValue(new Models.Budget.DifferentValueModel { Name = "Value " + Unique }).Result.Response.DifferentValueCode.Value;
            foreach (var name in new[] { "First ", "Second " })
                Assert.Equal(true, Field(conditions.Save(new Models.Budget.DifferentValueConditionModel { Name = name + Unique, DifferentValueCode = value }).Result, "IsSuccess"));

            var listed = Rows<Models.Budget.DifferentValueConditionModel>(conditions.DifferentValueCondition_Read(All, value).Result);
            Assert.Equal(new[] { "First " + Unique, "Second " + Unique }, listed.Select(p => p.Name).ToArray());
            Assert.All(listed, p => Assert.NotNull(p.DifferentValueConditionCode));
        }

        [Fact]
        public void ACombinedVacationFiledFromItsScreenIsListedOnTheBridge()
        {
            int employee = 900000 + new Random().Next(99999);
            var filed = Field(Open(new CombinedVacationsRequestApiController(WorkFlow())).SaveRequest(new Models.WorkFlow.ApiCombinedVacationsRequestModel
                { EmployeeId = employee, AddDate = DateTime.Today, FromDate = DateTime.Today.AddDays(6), ToDate = DateTime.Today.AddDays(10) }).Result, "Status");
            Assert.Equal(true, filed);

            var bridge = Rows<Models.WorkFlow.ApiCombinedVacationsRequestModel>(Open(new CombinedVacationsRequestSignatureApiController(WorkFlow())).VacationRequest_ReadBridge(All, new Models.WorkFlow.RequestSearch(), null).Result);
            Assert.Contains(bridge, p => p.EmployeeId == employee && p.DepartmentApproval == 0);
        }

        [Fact]
        public void AnHrFinancialPaymentRequestFiledWithALineOfAnHrPaymentTypeOpensForEditWithIt()
        {
            var form = Assert.IsType<PartialViewResult>(OnSite(() => Open(new FinancialPaymentHrRequestController(WorkFlow())).Save((int?)null)));
            int type = ((List<Models.WorkFlow.FinancialPaymentTypeModel>)form.ViewBag.FinancialPaymentTypes).First().FinancialPaymentTypeCode.Value;
            var request = (ApiMasterRequestsModel)form.Model;
            request.Notes = "Payment " + Unique;
            request.FinancialPaymentHrRequestNavigations.FinancialPaymentHrRequestDetails.Add(new Models.WorkFlow.FinancialPaymentHrRequestDetailModel { FinancialPaymentTypeCode = type, CostCenterCode = 7 });
            var controller = Open(new FinancialPaymentHrRequestController(WorkFlow()));
            Assert.Equal(true, Field(OnSite(() => controller.Save(request)), "status"));

            int code = Rows<Models.WorkFlow.FinancialPaymentHrRequestOutPutGridmodel>(controller.FinancialPaymentHrRequest_Read(All, new Models.WorkFlow.RequestSearch()).Result).Single(p => p.Notes == request.Notes).MasterRequestCode.Value;
            var edit = (ApiMasterRequestsModel)Assert.IsType<PartialViewResult>(OnSite(() => Open(new FinancialPaymentHrRequestController(WorkFlow())).Save(code))).Model;
            var line = Assert.Single(edit.FinancialPaymentHrRequestNavigations.FinancialPaymentHrRequestDetails);
            Assert.Equal((type, 7), (line.FinancialPaymentTypeCode.Value, line.CostCenterCode.Value));
        }

        [Fact]
        public void AFinancialPaymentTypeSavedThroughItsScreensControllerIsAmongTheHrRequestsPaymentTypes()
        {
            string name = "Payment type " + Unique;
            var type = new Models.WorkFlow.FinancialPaymentTypeModel { Name = name, Arabic_Name = name };
            Assert.Equal(true, Field(OnSite(() => Open(new FinancialPaymentTypeController(WorkFlow())).Save(type)), "Success"));

            var form = Assert.IsType<PartialViewResult>(OnSite(() => Open(new FinancialPaymentHrRequestController(WorkFlow())).Save((int?)null)));
            Assert.Contains((List<Models.WorkFlow.FinancialPaymentTypeModel>)form.ViewBag.FinancialPaymentTypes, p => p.Name == name);
        }

        [Fact]
        public void TheAddFormsGetTheirLookupsFromTheBranchDatabase_AndTheFingerPrintFormStartsAfterTheLastClosedPeriod()
        {
            var casual = Open(new CasualRequestController(WorkFlow()), null);
            var view = Assert.IsType<ViewResult>(casual.Save((int?)null).Result);
            var sections = new BLL.Common.SectionRepository(Branch, Languages.English).GetSections(1, null).Select(p => p.SectionCode);
            Assert.Equal(sections, ((List<LookupModel>)view.ViewBag.Sections).Select(p => p.LookUpCodeStr));

            var mission = Assert.IsType<ViewResult>(Open(new MissionPlaceController(WorkFlow()), null).Save((int?)null).Result);
            Assert.Equal(new SqlConnection(Branch).Query<int>("SELECT BandCode FROM Basis ORDER BY BandCode"), ((List<LookupModel>)mission.ViewBag.Basis).Select(p => p.LookupCode));

            bool added = new SqlConnection(Branch).ExecuteScalar<int>("SELECT COUNT(1) FROM Closing") == 0;
            if (added)
                Execute("INSERT INTO Closing (PYear, Period) VALUES (2000, 1)");
            try
            {
                int year = new SqlConnection(Branch).ExecuteScalar<int>("SELECT MAX(PYear) FROM Closing");
                int month = new SqlConnection(Branch).ExecuteScalar<int>("SELECT MAX(Period) FROM Closing WHERE PYear = @year", new { year });
                var form = Assert.IsType<ViewResult>(Open(new FingerPrintRequestApiController(WorkFlow()), null).Save(null, null).Result);
                Assert.Equal((year, month), (((DateTime)form.ViewBag.MonthStartDate).Year, ((DateTime)form.ViewBag.MonthStartDate).Month));
            }
            finally
            {
                if (added)
                    Execute("DELETE FROM Closing WHERE PYear = 2000 AND Period = 1");
            }
        }
    }
}
