using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb;
using ERPWeb.Areas.Dashboard.Controllers;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.ClientRequestsDto;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// The jobs admin runs on the first data alone (database/SSTBranch on the SQL Server replacement, the web API stand-in on
    /// 127.0.0.1:8090, 002's Web.config): the transfer, purchases and salary advance requests on their types' default tracks,
    /// the business trip signature screen, the privileges the screens name, a promotion of admin's employee at his position's
    /// salary limits, his annual vacation, loan and overtime within his balance and salary, the backup, the report filters and
    /// the academic chart. Each runs in an application domain rooted at the site (its settings, its folders).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002FirstDataTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static void InSite(string body) => SiteDomain.Run("erpweb-firstdata", typeof(Part002FirstDataTests), body);

        /// <summary>The controller with admin (employee 1, section 1) in the session and the client's APIs on the stand-in.</summary>
        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, ClientCode = 1, Name = "Main", ServerName = "127.0.0.1,1433", DatabaseName = "SSTBranch", BranchAppConnection = Branch },
                UserPrivileges = Enumerable.Range(1, 60000).ToList(), UserEmployees = new List<int> { 1 }, UserSections = new List<string> { "1" },
                Client = new ClientModel { ClientCode = 1 } };
            foreach (ClientApi api in Enum.GetValues(typeof(ClientApi)))
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            SignedIn.Begin("firstdata", user, Branch, new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Home", "", new StringWriter())));
            HttpContext.Current.Application["AppConnection"] = Branch.Replace("SSTBranch", "SSTApp");
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static ApiWorkFlowService Service() => new ApiWorkFlowService(new IntegrationManager(), null);

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        [Fact]
        public void PurchasesRequestIsSignedOnItsTypesDefaultTrack() => InSite(nameof(PurchasesRequestIsSignedOnItsTypesDefaultTrackInSite));

        private static void PurchasesRequestIsSignedOnItsTypesDefaultTrackInSite()
        {
            string notes = "pens " + Guid.NewGuid().ToString("N");
            var request = new ApiMasterRequestsModel { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, Notes = notes,
                PurchasesRequest = new PurchasesRequestModel { ShipmentDate = DateTime.Today.AddDays(7) } };
            Assert.Equal(true, Field(OnSite(() => Open(new PurchasesRequestController(Service())).Save(request)), "IsSuccess"));

            var row = Rows<ApiMasterRequestsSignatureModel>(Open(new PurchasesRequestSignatureController(Service())).PurchasesRequest_Read(All, new RequestSearch()).Result)
                .Single(p => p.MasterRequestCodeNavigation?.Notes == notes);
            Assert.Equal(1, row.StepNumber);
            var signed = OnSite(() => Open(new PurchasesRequestSignatureController(Service())).Save(new List<ApiMasterRequestsSignatureModel>
                { new ApiMasterRequestsSignatureModel { MasterRequestSignatureCode = row.MasterRequestSignatureCode, MasterRequestCode = row.MasterRequestCode, StepNumber = 1, Approved = 1 } }));
            Assert.Equal(true, Field(signed, "Result"));
            Assert.DoesNotContain(Rows<ApiMasterRequestsSignatureModel>(Open(new PurchasesRequestSignatureController(Service())).PurchasesRequest_Read(All, new RequestSearch()).Result),
                p => p.MasterRequestCode == row.MasterRequestCode);
        }

        [Fact]
        public void TransferRequestIsSignedOnItsTypesDefaultTrack() => InSite(nameof(TransferRequestIsSignedOnItsTypesDefaultTrackInSite));

        private static void TransferRequestIsSignedOnItsTypesDefaultTrackInSite()
        {
            var before = Waiting().Select(p => p.MasterRequestCode).ToList();
            var saved = OnSite(() => Open(new ClientTransferRequestController(Service())).Save(new ApiClientMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, FromBranchCode = 1, SectionCode = "1" }));
            Assert.True(((Tuple<bool, string>)Assert.IsType<JsonResult>(saved).Data).Item1);

            var row = Waiting().Single(p => !before.Contains(p.MasterRequestCode));
            Assert.Equal((int)RequestType.ClientTransferRequest, row.RequestTypeCode);
            var signed = OnSite(() => Open(new ClientTransferRequestSignatureController(Service())).Save(new List<ApiClientMasterRequestsSignatureModel>
                { new ApiClientMasterRequestsSignatureModel { MasterRequestSignatureCode = row.MasterRequestSignatureCode, MasterRequestCode = row.MasterRequestCode, StepNumber = 1, Approved = 1 } }));
            Assert.Equal(true, Field(signed, "isSucceded"));
            Assert.DoesNotContain(Waiting(), p => p.MasterRequestCode == row.MasterRequestCode);
        }

        private static List<ApiClientMasterRequestsSignatureModel> Waiting() =>
            Rows<ApiClientMasterRequestsSignatureModel>(Open(new ClientTransferRequestSignatureController(Service())).ClientTransferRequestSignature_Read(All, new RequestSearch()).Result);

        [Fact]
        public void SalaryAdvanceOfAFollowRequestIsSignedOnItsTypesDefaultTrack() => InSite(nameof(SalaryAdvanceOfAFollowRequestIsSignedOnItsTypesDefaultTrackInSite));

        private static void SalaryAdvanceOfAFollowRequestIsSignedOnItsTypesDefaultTrackInSite()
        {
            Func<List<ApiMasterRequestsSignatureModel>> waiting = () => Rows<ApiMasterRequestsSignatureModel>(
                Open(new SalaryAdvanceRequestSignatureController(Service())).SalaryAdvanceRequestSignature_Read(All, new RequestSearch()).Result);
            var before = waiting().Select(p => p.MasterRequestCode).ToList();
            Assert.Equal(true, Field(OnSite(() => Open(new FollowRequestController(Service())).AddEmployeeSalaryAdvance(
                new FollowRequestSalaryAdvanceModel { EmployeeCode = 1, FollowRequestCode = 1 })), "status"));

            var row = waiting().Single(p => !before.Contains(p.MasterRequestCode));
            Assert.Equal((int)RequestType.SalaryAdvanceRequest, row.RequestTypeCode);
            var signed = OnSite(() => Open(new SalaryAdvanceRequestSignatureController(Service())).Save(new List<ApiMasterRequestsSignatureModel>
                { new ApiMasterRequestsSignatureModel { MasterRequestSignatureCode = row.MasterRequestSignatureCode, MasterRequestCode = row.MasterRequestCode, StepNumber = 1, Approved = 1 } }));
            Assert.Equal(true, Field(signed, "result"));
            Assert.DoesNotContain(waiting(), p => p.MasterRequestCode == row.MasterRequestCode);
        }

        [Fact]
        public void TheBusinessTripSignatureScreenOpensOnItsRequestType() => InSite(nameof(TheBusinessTripSignatureScreenOpensOnItsRequestTypeInSite));

        private static void TheBusinessTripSignatureScreenOpensOnItsRequestTypeInSite()
        {
            var index = Open(new TaskForceRequestSignatureController(Service())).Index(null).Result;
            Assert.NotEqual("ApiResponseFailure", Assert.IsType<ViewResult>(index).ViewName);
        }

        [Fact]
        public void AdminsGroupHoldsEveryPrivilegeTheScreensName()
        {
            // the privileges the sign-in gives admin: those of his group (SecurityGroupDetail)
            List<int> held;
            using (var connection = new SqlConnection(Branch))
                held = connection.Query<int>("SELECT d.PrivilegeID FROM SecurityGroupDetail d JOIN SecurityUser u ON u.SecurityGroupCode = d.SecurityGroupID " +
                    "WHERE u.UserName = N'admin'").ToList();
            var named = typeof(HomeController).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .SelectMany(m => m.GetCustomAttributes<SSTPermissionActionAttribute>()).SelectMany(a => a.SecurityPrivilegeIDs ?? new int[0]).Distinct().ToList();
            Assert.Contains(SecurityPrivilege.UserSettings + 1, named);
            Assert.Empty(named.Except(held));
        }

        [Fact]
        public void PromotionOfAdminsEmployeeOpensAtHisPositionsSalaryLimitsAndIsSigned() => InSite(nameof(PromotionOfAdminsEmployeeOpensAtHisPositionsSalaryLimitsAndIsSignedInSite));

        private static void PromotionOfAdminsEmployeeOpensAtHisPositionsSalaryLimitsAndIsSignedInSite()
        {
            var form = (PromotionRequestModel)Assert.IsAssignableFrom<ViewResultBase>(Open(new PromotionRequestController()).Save((int?)null)).Model;
            form.EmployeeCode = 1;
            form.CreatedBy = 1;
            form.CreationDate = DateTime.Now;
            form.EffectDate = DateTime.Today;
            form.PositionCode = "2";
            form.SectionCode = "1";
            form.LstPromotionRequestDetail = new List<PromotionRequestDetailModel> { new PromotionRequestDetailModel { BandCode = 1, OldAmount = 10000, NewAmount = 11000 } };
            Answer(true, Open(new PromotionRequestController()).Save(form));

            int request = Sql<int>("SELECT MAX(PromotionRequestCode) FROM WF_PromotionRequest WHERE EmployeeCode = 1");
            int signature = Sql<int>("SELECT PromotionRequestSignatureCode FROM WF_PromotionRequestSignature WHERE PromotionRequestCode = @request AND UserCode = 1 AND Turn = 0", new { request });
            var opened = Open(new PromotionRequestSignatureController());
            Assert.IsAssignableFrom<ViewResultBase>(opened.Save(BLL.Base.EncryptionManager.EncryptUrl(signature.ToString()), BLL.Base.EncryptionManager.EncryptUrl(request.ToString())).Result);
            Assert.Equal(10000d, (double?)opened.ViewBag.MinimumSalary);
            Assert.Equal(40000d, (double?)opened.ViewBag.MaximumSalary);

            Answer(true, Open(new PromotionRequestSignatureController()).Save(new List<PromotionRequestSignatureModel>
                { new PromotionRequestSignatureModel { PromotionRequestSignatureCode = signature, PromotionRequestCode = request, StepNumber = 1, Approved = 1 } }));
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_PromotionRequest WHERE PromotionRequestCode = @request", new { request }));
        }

        [Fact]
        public void AdminsAnnualVacationIsTakenWithinHisBalanceAndRefusedOverIt() => InSite(nameof(AdminsAnnualVacationIsTakenWithinHisBalanceAndRefusedOverItInSite));

        private static void AdminsAnnualVacationIsTakenWithinHisBalanceAndRefusedOverItInSite()
        {
            int track = Sql<int>("SELECT TrackId FROM WF_Track WHERE RequestTypeId = 11 AND IsDefault = 1");
            var from = DateTime.Today.AddDays(20 + new Random().Next(200));
            Func<int, CombinedVacationsRequestModel> request = days => new CombinedVacationsRequestModel
            {
                EmployeeId = 1, TrackCode = track, AddBy = 1, AddDate = DateTime.Now, Reason = "Family",
                CombinedVacationsRequestDetails = new List<CombinedVacationsRequestDetailModel>
                    { new CombinedVacationsRequestDetailModel { VacationTypeId = 1, FromDate = from, ToDate = from.AddDays(days - 1), DaysCount = (byte)days } }
            };
            Assert.Equal(false, Field(Open(new CombinedVacationsRequestController()).Save(request(45)), "result"));
            var taken = Open(new CombinedVacationsRequestController()).Save(request(3));
            Assert.True(true.Equals(Field(taken, "result")), (string)Field(taken, "message"));

            var mine = Rows<CombinedVacationsRequestModel>(Open(new CombinedVacationsRequestController()).CombinedVacationsRequest_Read(All, new RequestSearch { SrchEmployeeId = 1 }))
                .Single(p => p.CombinedVacationsRequestDetails.Any(d => d.FromDate == from) || p.FromDate == from);
            Assert.Equal(true, Field(Open(new CombinedVacationsRequestController()).Delete((long)mine.UnitNumber), "result"));
        }

        [Fact]
        public void AdminsLoanIsTakenUpToHalfHisBasicSalary() => InSite(nameof(AdminsLoanIsTakenUpToHalfHisBasicSalaryInSite));

        private static void AdminsLoanIsTakenUpToHalfHisBasicSalaryInSite()
        {
            int track = Sql<int>("SELECT TrackId FROM WF_Track WHERE RequestTypeId = 9 AND IsDefault = 1");
            Func<double, LoanRequestModel> loan = amount => new LoanRequestModel { EmployeeId = 1, LoanTypeCode = 1, LoanAmount = amount, NumberOfInstallments = 5,
                RequestDate = DateTime.Today, TrackCode = track, RecordAddBy = 1, RecordAddDate = DateTime.Now, RequestReason = "Car" };
            // loan type 1 lends up to 50% of the basic salary (band 1: 10000)
            Answer(false, Open(new LoanRequestController()).ValidateLoanRequest(loan(5001)));
            Answer(true, Open(new LoanRequestController()).ValidateLoanRequest(loan(5000)));
        }

        [Fact]
        public void AdminsOvertimeCostsHisHourlySalaryTimesItsHours() => InSite(nameof(AdminsOvertimeCostsHisHourlySalaryTimesItsHoursInSite));

        private static void AdminsOvertimeCostsHisHourlySalaryTimesItsHoursInSite()
        {
            var day = DateTime.Today.AddDays(60000 + new Random().Next(5000));
            var form = (OverTimeRequestModel)Assert.IsType<PartialViewResult>(Open(new OverTimeRequestController()).Save(null, false)).Model;
            form.RequestDate = day;
            form.TimeFrom = TimeSpan.Parse("17:00");
            form.TimeTo = TimeSpan.Parse("19:00");
            form.OvertimeTypeCode = 2;
            form.Factor = 1.5;
            form.MinutesCount = 120;
            form.HoursCount = 2;
            form.HoursCountAfterFactor = 3;
            form.MinutesCountAfterFactor = 180;
            Assert.Equal(true, Field(Open(new OverTimeRequestController()).Save(form), "success"));
            // the basic salary with its allowances (10000 + 2500) over 30 days of 8 hours, times 3 hours after the factor
            Assert.Equal(156.25, Sql<double>("SELECT Cost FROM WF_OverTimeRequest WHERE EmployeeId = 1 AND RequestDate = @day", new { day }));
        }

        [Fact]
        public void BackUpWritesTheBranchDatabaseToTheSetFolder() => InSite(nameof(BackUpWritesTheBranchDatabaseToTheSetFolderInSite));

        private static void BackUpWritesTheBranchDatabaseToTheSetFolderInSite()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("HRSUITE_SQLDATA") ?? Path.Combine(Path.GetTempPath(), "hrsuite-sqlserver"), "backup", "App_Data", "Backup");
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder, "SSTBranch*.Bak") : new string[0];
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                Open(new BackUpController()).BackUpAction();
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            var made = Assert.Single(Directory.GetFiles(folder, "SSTBranch*.Bak").Except(before));
            Assert.Contains("CREATE TABLE public.employee", File.ReadAllText(made));
        }

        [Fact]
        public void BackUpNeedsTheBackUpPrivilege() => InSite(nameof(BackUpNeedsTheBackUpPrivilegeInSite));

        private static void BackUpNeedsTheBackUpPrivilegeInSite()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("HRSUITE_SQLDATA") ?? Path.Combine(Path.GetTempPath(), "hrsuite-sqlserver"), "backup", "App_Data", "Backup");
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder, "SSTBranch*.Bak") : new string[0];
            var controller = Open(new BackUpController());
            ((LoggedUser)HttpContext.Current.Session["LoggedUser"]).UserPrivileges.Remove((int)MenuCodes.BackUp);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(controller.BackUpAction()).ViewName);
            Assert.Empty((Directory.Exists(folder) ? Directory.GetFiles(folder, "SSTBranch*.Bak") : new string[0]).Except(before));
        }

        [Fact]
        public void ReportFiltersListTheReportsStylesOfTheLanguagesFolder() => InSite(nameof(ReportFiltersListTheReportsStylesOfTheLanguagesFolderInSite));

        private static void ReportFiltersListTheReportsStylesOfTheLanguagesFolderInSite()
        {
            int report = Sql<int>("INSERT INTO Reports (ReportName, ReportNameEn) OUTPUT INSERTED.ReportCode VALUES (@name, @name)", new { name = "Filters" + Guid.NewGuid().ToString("N") + ".rpt" });
            foreach (int language in new[] { 1, 2 })
                Assert.Empty(((ReportFilterModel)Assert.IsType<PartialViewResult>(Open(new ReportsSettingController()).GetReportFilters(report, language)).Model).OtherReportStyles);
        }

        [Fact]
        public void AcademicChartCountsTheRequestsOfTheTypesMarkedAcademic() => InSite(nameof(AcademicChartCountsTheRequestsOfTheTypesMarkedAcademicInSite));

        private static void AcademicChartCountsTheRequestsOfTheTypesMarkedAcademicInSite()
        {
            Func<int> count = () => Rows<Models.Dashboard.Personnel.EmployeeDashboardModel>(Open(new AcademicRequestsChartController())
                .AcademicRequests_Read(All, new Models.Dashboard.DashboardModelSearch())).Where(p => p.EmployeeCode == 1).Sum(p => p.RequestsCount);
            int before = count();
            Sql<int>("INSERT INTO WF_MasterRequests (RequestTypeCode, EmployeeCode, RequestDate, CreatedBy, CreationDate) VALUES (@award, 1, GETDATE(), 1, GETDATE()); " +
                "INSERT INTO WF_MasterRequests (RequestTypeCode, EmployeeCode, RequestDate, CreatedBy, CreationDate) VALUES (@store, 1, GETDATE(), 1, GETDATE())",
                new { award = (int)RequestType.AcademicAward, store = (int)RequestType.StoreRequest });
            Assert.Equal(before + 1, count());
        }
    }
}
