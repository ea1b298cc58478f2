using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Dapper;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using Newtonsoft.Json.Linq;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// The loan, penalty, promotion and bonus request screens, called as MVC calls them with a signed-in user in the
    /// session; the workflow web API is a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowLoanTests
    {
        private static T Open<T>(T controller, LoggedUser user) where T : Controller => SignedIn.Open(controller, user, SignedIn.Utc);

        private static LoggedUser User(string api = null, params int[] privileges)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            if (api != null)
            {
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = api, IsActive = true });
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = api, IsActive = true });
            }
            return user;
        }

        private static ApiWorkFlowService Service() => new ApiWorkFlowService(new IntegrationManager(), null);

        [Fact]
        public void LoanSignaturesNeedTheEditPrivilegeAndAReplyOnEveryRow()
        {
            var rows = new List<LoanRequestSignatureApiModel>
            {
                new LoanRequestSignatureApiModel { LoanRequestSignatureId = 1, LoanRequestId = 10, Approved = (byte)RequestSignatureReply.Approved },
                new LoanRequestSignatureApiModel { LoanRequestSignatureId = 2, LoanRequestId = 11, Approved = (byte)RequestSignatureReply.None }
            };

            // Without the privilege the screen refuses before reading anything.
            var refused = Open(new LoanRequestSignatureApiController(Service()), User()).Save(rows).Result;
            Assert.IsType<ViewResult>(refused);

            // With it, a batch holding a row without a reply is refused before any save (no API is set).
            var result = (JsonResult)Open(new LoanRequestSignatureApiController(Service()), User(null, (int)WorkFlowPrivileges.EditLoanRequestSignature)).Save(rows).Result;
            var data = JObject.FromObject(result.Data);
            Assert.False((bool)data["Status"]);
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, (string)data["Message"]);
        }

        [Fact]
        public void ALoanStepSignedOnTheApiScreenShowsTheDayItWasSignedOnTheRequestsStatus()
        {
            // admin (user and employee 1) of the branch database files on his default loan track, whose step he signs; the ERP API
            // is the web API stand-in (127.0.0.1:8090)
            const string branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            var user = User("http://127.0.0.1:8090/ERP", (int)WorkFlowPrivileges.EditLoanRequestSignature);
            user.UserCode = 1;
            user.EmployeeCode = 1;
            user.SelectedBranch = new BranchModel { BranchId = 1, ClientCode = 1, ServerName = "127.0.0.1,1433", DatabaseName = "SSTBranch", BranchAppConnection = branch };
            SignedIn.Begin("loanapi", user, branch);

            var request = SignedIn.Open(new LoanRequestApiController(Service()));
            var filed = OnSite(() => request.Save(new LoanRequestApiModel { EmployeeId = 1, LoanTypeCode = (int)LoanType.CanLoan, NumberOfInstallments = 3, RequestDate = DateTime.Today, RecordAddBy = 1 }));
            Assert.Equal(true, Field(filed, "success"));
            var signatures = SignedIn.Open(new LoanRequestSignatureApiController(Service()));
            var step = Rows<LoanRequestSignatureGridModel>(OnSite(() => signatures.LoanRequest_Read(All, new RequestSearch(), null))).OrderBy(p => p.LoanRequestId).Last();

            var signature = SignedIn.Open(new LoanRequestSignatureApiController(Service()));
            var signed = OnSite(() => signature.Save(new List<LoanRequestSignatureApiModel> { new LoanRequestSignatureApiModel
                { LoanRequestSignatureId = step.LoanRequestSignatureId, LoanRequestId = step.LoanRequestId, StepNumber = step.StepNumber, Approved = (byte)RequestSignatureReply.Approved } }));
            Assert.Equal(true, Field(signed, "Status"));

            var status = SignedIn.Open(new LoanRequestApiController(Service()));
            var rows = Assert.IsType<List<LoanRequestSignatureApiModel>>(Assert.IsType<ViewResult>(OnSite(() => status.LoanRequestSignatures(step.LoanRequestId))).Model);
            var row = rows.Single(p => p.LoanRequestSignatureId == step.LoanRequestSignatureId);
            Assert.Equal((byte)RequestSignatureReply.Approved, row.Approved);
            Assert.Equal(DateTime.UtcNow.Date, row.SignatureDate?.Date);
        }

        [Fact]
        public void ALoansSignaturesShowToTheUserWhoAddedItAndNotToAnother()
        {
            const string branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            long id;
            using (var connection = new SqlConnection(branch))
                id = connection.ExecuteScalar<long>("INSERT INTO WF_LoanRequest (EmployeeId, LoanAmount, NumberOfInstallments, RequestDate, RecordAddBy, RecordAddDate) " +
                    "VALUES (1, 900, 3, GETDATE(), 1, GETDATE()); SELECT CAST(SCOPE_IDENTITY() AS BIGINT)");
            // Added by user 1; user 2 is neither its employee, nor has him among his employees, nor signs it.
            foreach (var (code, view) in new[] { (1, ""), (2, "Security/UnAuthorized") })
            {
                var user = User(null, (int)WorkFlowPrivileges.LoanRequestView);
                user.UserCode = code;
                SignedIn.Begin("loan", user, branch);
                Assert.Equal(view, Assert.IsType<ViewResult>(SignedIn.Open(new LoanRequestController()).LoanRequestSignatures(id)).ViewName);
            }
        }

        [Fact]
        public void PenaltyDiscountCheckAsksTheWorkflowApiAndPassesItsAnswerOn()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"AmountValue\":150.5,\"status\":false,\"Message\":\"over the limit\"}");
                var controller = Open(new PenaltyRequestSignatureApiController(Service()), User(prefix));

                var result = (JsonResult)controller.CheckDiscount(2, null, 3, 1).Result;
                var asked = served.Result;

                Assert.Equal("GET", asked.Method);
                Assert.StartsWith("/PenaltyRequest/CheckDiscount", asked.Path);
                Assert.Contains("DiscountByDay=2", asked.Url);
                var data = JObject.FromObject(result.Data);
                Assert.False((bool)data["status"]);
                Assert.Equal("over the limit", (string)data["message"]);
            }
        }

        [Fact]
        public void PromotionTotalsAreZeroForANewRequestAndReadFromTheApiForASavedOne()
        {
            var fresh = JObject.FromObject(((JsonResult)Open(new PromotionRequestApiController(Service(), null), User()).GetNewAmountTotal(0).Result).Data);
            Assert.Equal(0m, (decimal)fresh["totalNewAmount"]);

            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"totalNewAmount\":5200,\"totalEffectAmount\":700}");
                var result = (JsonResult)Open(new PromotionRequestApiController(Service(), null), User(prefix)).GetNewAmountTotal(12).Result;

                Assert.StartsWith("/PromotionRequest/GetNewAmountTotal", served.Result.Path);
                var data = JObject.FromObject(result.Data);
                Assert.Equal(5200m, (decimal)data["totalNewAmount"]);
                Assert.Equal(700m, (decimal)data["totalEffectAmount"]);
            }
        }

        [Fact]
        public void ABonusForSeveralEmployeesStopsAtTheFirstEmployeeWithoutATrack()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // The employee's track comes back empty: no request may be saved for him.
                var served = LocalApi.ServeOnce(listener, 200, "{\"TrackId\":null}");
                var controller = Open(new BonusRequestController(Service()), User(prefix));
                var model = new ApiMasterRequestsModel { EmployeeCodes = "41,42", CostCenter = "1", RequestDate = DateTime.Today, BonusesRequestNavigations = new BonusesRequestModel() };

                var result = (JsonResult)controller.Save(model).Result;

                Assert.StartsWith("/WfEmployeeTrack/GetEmployeeTrackAndCostCenter", served.Result.Path);
                var data = JObject.FromObject(result.Data);
                Assert.False((bool)data["success"]);
                Assert.Equal(string.Format(WFCommonRes.MsgEmployeeDontHavetrack, 41), (string)data["errors"]);
            }
        }

        [Fact]
        public void TheOlderPromotionSignatureScreenRefusesAUserWithoutItsPrivilege()
        {
            var rows = new List<PromotionRequestSignatureModel> { new PromotionRequestSignatureModel { PromotionRequestSignatureCode = 1, PromotionRequestCode = 5, Approved = 1 } };

            var result = Open(new PromotionRequestSignatureController(), User()).Save(rows);

            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(result).ViewName);
        }
    }
}
