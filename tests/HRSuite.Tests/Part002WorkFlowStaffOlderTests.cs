using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.ERP.INV;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's older WorkFlow request screens that keep their rows in the branch database (promotion, store and monthly effects
    /// requests) on the SQL Server replacement, through their controllers with the user admin in the session: each request is
    /// filed for an employee of the test's own, on a one-step track admin signs, and signed through its signature screen.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowStaffOlderTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        /// <summary>
        /// Runs a test's body in an application domain rooted at the site: the signature link is encrypted with the key of the site's
        /// settings, which this process's System.Web reads only under a host.
        /// </summary>
        private static void InSite(string body) => SiteDomain.Run("erpweb-wfstaff2", typeof(Part002WorkFlowStaffOlderTests), body);

        /// <summary>The controller with admin (by default) or another user of all privileges signed in.</summary>
        private static T Open<T>(T controller, int userCode = 1) where T : Controller
        {
            var user = new LoggedUser { UserCode = userCode, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:8090/Workflow", IsActive = true });
            SignedIn.Begin("wfstaff2", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        /// <summary>A new employee hired a year ago, on a one-step track (admin signs) of its own for the request type.</summary>
        private static (int employee, int track) Hire(RequestType requestType)
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, HiringDate) " +
                "VALUES (@employee, @name, N'موظف', 1, 1, N'1', N'1', @hired)", new { employee, name = "Older " + employee, hired = DateTime.Today.AddYears(-1) });
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, @type, 1)",
                new { name = "Track " + employee, type = (int)requestType });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1); " +
                "INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId) VALUES (@employee, @type, @track)", new { track, employee, type = (int)requestType });
            return (employee, track);
        }

        private static PromotionRequestModel Promotion(int employee, int track, DateTime effectDate) => new PromotionRequestModel
        {
            EmployeeCode = employee, TrackCode = track, CreatedBy = 1, CreationDate = DateTime.Now, EffectDate = effectDate, PositionCode = "P1", SectionCode = "1",
            LstPromotionRequestDetail = new List<PromotionRequestDetailModel> { new PromotionRequestDetailModel { BandCode = 1, OldAmount = 10000, NewAmount = 12500 } }
        };

        [Fact]
        public void PromotionIsFiledListedSignedAndItsRaiseSummed() => InSite(nameof(PromotionIsFiledListedSignedAndItsRaiseSummedInSite));

        private static void PromotionIsFiledListedSignedAndItsRaiseSummedInSite()
        {
            var (employee, track) = Hire(RequestType.PromotionRequest);
            Answer(true, Open(new PromotionRequestController()).Save(Promotion(employee, track, DateTime.Today)));

            var mine = Rows<PromotionRequestModel>(Open(new PromotionRequestController()).PromotionRequest_Read(All, new RequestSearch { SrchEmployeeId = employee })).Single();
            var totals = Open(new PromotionRequestController()).GetNewAmountTotal(mine.PromotionRequestCode.Value);
            Assert.Equal(12500d, Field(totals, "NewAmount"));
            Assert.Equal(2500d, Field(totals, "DiffAmount"));

            var signature = Sql<int>("SELECT PromotionRequestSignatureCode FROM WF_PromotionRequestSignature WHERE PromotionRequestCode = @id AND UserCode = 1 AND Turn = 0",
                new { id = mine.PromotionRequestCode });
            Answer(true, Open(new PromotionRequestSignatureController()).Save(new List<PromotionRequestSignatureModel>
            {
                new PromotionRequestSignatureModel { PromotionRequestSignatureCode = signature, PromotionRequestCode = mine.PromotionRequestCode.Value, StepNumber = 1, Approved = 1 }
            }));
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_PromotionRequest WHERE PromotionRequestCode = @id", new { id = mine.PromotionRequestCode }));
        }

        [Fact]
        public void APromotionIsRefusedWhileAnotherIsOpenOrWhenItTakesEffectBeforeTheHiring() => InSite(nameof(APromotionIsRefusedWhileAnotherIsOpenOrWhenItTakesEffectBeforeTheHiringInSite));

        private static void APromotionIsRefusedWhileAnotherIsOpenOrWhenItTakesEffectBeforeTheHiringInSite()
        {
            var (employee, track) = Hire(RequestType.PromotionRequest);
            var early = Open(new PromotionRequestController()).Save(Promotion(employee, track, DateTime.Today.AddYears(-2)));
            Assert.Equal(PromotionRequestRes.MsgPromotionEffectDateNotVaild, Field(early, "errorMessage"));

            Answer(true, Open(new PromotionRequestController()).Save(Promotion(employee, track, DateTime.Today)));
            var second = Open(new PromotionRequestController()).Save(Promotion(employee, track, DateTime.Today));
            Assert.Equal(PromotionRequestRes.MsgEmployeeHaveOverlappedRequests, Field(second, "errorMessage"));
        }

        [Fact]
        public void StoreRequestIsFiledWithItsLinesAndSigned() => InSite(nameof(StoreRequestIsFiledWithItsLinesAndSignedInSite));

        private static void StoreRequestIsFiledWithItsLinesAndSignedInSite()
        {
            var (code, signature) = FileStoreRequest();
            Answer(true, Open(new StoreRequestSignatureController(new ApiWorkFlowService(new IntegrationManager(), null)))
                .Save(new MasterRequestsSignatureModel { MasterRequestSignatureCode = signature, MasterRequestCode = code, StepNumber = 1, Approved = 1 }));
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_MasterRequests WHERE MasterRequestCode = @code", new { code }));
        }

        [Fact]
        public void AStoreRequestsItemsAreIssuedByItsSignerOnly() => InSite(nameof(AStoreRequestsItemsAreIssuedByItsSignerOnlyInSite));

        private static void AStoreRequestsItemsAreIssuedByItsSignerOnlyInSite()
        {
            var (code, signature) = FileStoreRequest();
            var issue = new StoreTransactionMasterModel { MasterRequestSignatureCode = signature, MasterRequestCode = code,
                StoreTransactionDetails = new List<StoreTransactionDetailModel> { new StoreTransactionDetailModel { ItemCode = 5, UnitCode = 1, Quantity = 3 } } };
            string supplied = "SELECT ISNULL(d.QuantitySupplied, 0) FROM WF_StoreTransactionRequestsDetails d INNER JOIN WF_StoreTransactionRequests r " +
                "ON r.StoreTransactionRequestCode = d.StoreTransactionRequestCode WHERE r.MasterRequestCode = @code";

            // User 2 issues on admin's signature: nothing is supplied and the request stays unapproved.
            var refused = Open(new StoreRequestSignatureController(new ApiWorkFlowService(new IntegrationManager(), null)), 2).StoreTransaction(issue).Result;
            Assert.Equal(WFCommonRes.SignatureNotPendingInThisUser, Field(refused, "Message"));
            Assert.Equal(0d, Sql<double>(supplied, new { code }));
            Assert.Equal(0, Sql<int>("SELECT ISNULL(DepartmentApproval, 0) FROM WF_MasterRequests WHERE MasterRequestCode = @code", new { code }));

            // Admin, its signer, issues the three asked: they are supplied and the request approved.
            Open(new StoreRequestSignatureController(new ApiWorkFlowService(new IntegrationManager(), null))).StoreTransaction(issue).Wait();
            Assert.Equal(3d, Sql<double>(supplied, new { code }));
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_MasterRequests WHERE MasterRequestCode = @code", new { code }));
        }

        /// <summary>A store request of three of item 5 filed on a one-step track admin signs; its code and admin's signature.</summary>
        private static (int code, int signature) FileStoreRequest()
        {
            var (_, track) = Hire(RequestType.StoreRequest);
            string notes = "Store " + track;
            var request = new MasterRequestsModel
            {
                TrackCode = track, CreatedBy = 1, CreationDate = DateTime.Now, RequestDate = DateTime.Today, Notes = notes,
                WF_StoreTransactionRequests = new StoreTransactionRequestsModel
                {
                    StoreCode = 1,
                    WF_StoreTransactionRequestsDetails = new List<StoreTransactionRequestsDetailsModel> { new StoreTransactionRequestsDetailsModel { ItemCode = 5, ItemUnitCode = 1, Quantity = 3 } }
                }
            };
            var saved = Open(new StoreRequestController(new ApiWorkFlowService(new IntegrationManager(), null))).Save(request).Result;
            Assert.Equal(true, Field(saved, "Status"));

            int code = Sql<int>("SELECT MasterRequestCode FROM WF_MasterRequests WHERE RequestTypeCode = 79 AND Notes = @notes", new { notes });
            Assert.Equal(3d, Sql<double>("SELECT d.Quantity FROM WF_StoreTransactionRequestsDetails d INNER JOIN WF_StoreTransactionRequests r " +
                "ON r.StoreTransactionRequestCode = d.StoreTransactionRequestCode WHERE r.MasterRequestCode = @code", new { code }));
            return (code, Sql<int>("SELECT MasterRequestSignatureCode FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @code AND UserCode = 1 AND Turn = 0", new { code }));
        }

        private static MasterRequestsModel MonthlyEffect(int employee, int track, int year, int period) => new MasterRequestsModel
        {
            EmployeeCode = employee, TrackCode = track, CreatedBy = 1, CreationDate = DateTime.Now, RequestDate = DateTime.Today,
            WF_MonthlyEffectsRequest = new MonthlyEffectsRequestModel { MonthlyEffectTypeCode = 1, Amount = 300, PYear = year, Period = period }
        };

        [Fact]
        public void MonthlyEffectIsFiledListedAndSigned() => InSite(nameof(MonthlyEffectIsFiledListedAndSignedInSite));

        private static void MonthlyEffectIsFiledListedAndSignedInSite()
        {
            var (employee, track) = Hire(RequestType.MonthlyEffectsRequest);
            Answer(true, Open(new MonthlyEffectsRequestController()).Save(MonthlyEffect(employee, track, DateTime.Today.Year, DateTime.Today.Month)));

            var mine = Rows<MasterRequestsModel>(Open(new MonthlyEffectsRequestController()).MonthlyEffectsRequest_Read(All, new RequestSearch { SrchEmployeeId = employee })).Single();
            Assert.Equal(300m, Sql<decimal>("SELECT Amount FROM WF_MonthlyEffectsRequest WHERE MasterRequestCode = @id", new { id = mine.MasterRequestCode }));
            int signature = Sql<int>("SELECT MasterRequestSignatureCode FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @id AND UserCode = 1 AND Turn = 0",
                new { id = mine.MasterRequestCode });
            Answer(true, Open(new MonthlyEffectsRequestSignatureController()).Save(new List<MonthlyEffectsRequestSignatureSaveModel>
            {
                new MonthlyEffectsRequestSignatureSaveModel { MasterRequestSignatureCode = signature, MasterRequestCode = mine.MasterRequestCode.Value, Approved = 1,
                    PYear = DateTime.Today.Year, Period = DateTime.Today.Month }
            }, false));
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_MasterRequests WHERE MasterRequestCode = @id", new { id = mine.MasterRequestCode }));
        }

        [Fact]
        public void AMonthlyEffectInAClosedMonthIsRefused() => InSite(nameof(AMonthlyEffectInAClosedMonthIsRefusedInSite));

        private static void AMonthlyEffectInAClosedMonthIsRefusedInSite()
        {
            var (employee, track) = Hire(RequestType.MonthlyEffectsRequest);
            var closed = Open(new MonthlyEffectsRequestController()).Save(MonthlyEffect(employee, track, 2000, 1));
            Assert.Equal(WFCommonRes.MsgCantSelectYearAndPeriodLessThanLastClosing, Field(closed, "Errors"));
            Assert.Equal(0, Sql<int>("SELECT COUNT(1) FROM WF_MasterRequests WHERE EmployeeCode = @employee", new { employee }));
        }
    }
}
