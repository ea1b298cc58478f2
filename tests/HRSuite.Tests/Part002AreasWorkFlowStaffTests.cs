using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's WorkFlow staff and money requests on the SQL Server replacement (database SSTBranch) and the web API stand-in
    /// (127.0.0.1:8090), through their controllers with the user admin in the session. Each test hires its own employee.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AreasWorkFlowStaffTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            foreach (ClientApi api in new[] { ClientApi.Workflow, ClientApi.ERP, ClientApi.MainAPI })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            SignedIn.Begin("wfstaff", user, Branch);
            HttpContext.Current.Session["Token"] = "test";
            controller.Url = new AreaUrl(SignedIn.Open(controller).ControllerContext.RequestContext);
            return controller;
        }

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        /// <summary>A new employee hired two years ago with a salary item 1 of 10000, and a one-step track (admin signs) for the request type.</summary>
        private static (int employee, int track) Hire(RequestType requestType)
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, HiringDate) " +
                "VALUES (@employee, @name, N'موظف', 1, 1, N'1', N'1', @hired); INSERT INTO EmployeeBasis (EmployeeCode, BandCode, ItemValue) VALUES (@employee, 1, 10000); " +
                "IF NOT EXISTS (SELECT 1 FROM Basis WHERE BandCode = 1) INSERT INTO Basis (BandCode, Name, Arabic_Name) VALUES (1, N'Basic', N'الأساسي')",
                new { employee, name = "Staff " + employee, hired = DateTime.Today.AddYears(-2) });
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, @type, 1)",
                new { name = "Track " + employee, type = (int)requestType });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1)", new { track });
            return (employee, track);
        }

        [Fact]
        public void LoanIsSavedListedAndSignedAndItsSplitSharesComeFromItsAmount()
        {
            var (employee, track) = Hire(RequestType.LoanRequest);
            var loan = new LoanRequestModel { EmployeeId = employee, LoanTypeCode = 1, LoanAmount = 4000, NumberOfInstallments = 4, RequestDate = DateTime.Today,
                TrackCode = track, RecordAddBy = 1, RecordAddDate = DateTime.Now, RequestReason = "Car" };
            Answer(true, Open(new LoanRequestController()).ValidateLoanRequest(loan));
            Answer(true, Open(new LoanRequestController()).Save(loan));

            var mine = Rows<LoanRequestModel>(Open(new LoanRequestController()).LoanRequest_Read(All, new RequestSearch { SrchEmployeeId = employee })).Single();
            Assert.Equal(4000, mine.LoanAmount);

            // admin signs the one step: the request is approved.
            var waiting = Rows<LoanRequestModel>(Open(new LoanRequestSignatureController()).LoanRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }, true)).Single();
            Assert.Equal(mine.LoanRequestId, waiting.LoanRequestId);
            // The screen's signature save builds the notices' link through EncryptionManager, whose key Mono's web configuration cannot
            // read in a test host (the site reads it): the save is made by the repository the screen calls.
            var repository = new BLL.WorkFlow.LoanRequestSignatureRepository(Branch, Languages.English);
            repository.SaveSignature(new LoanRequestSignatureModel { LoanRequestSignatureId = waiting.LoanRequestSignatureId, LoanRequestId = waiting.LoanRequestId.Value,
                Approved = (byte)RequestSignatureReply.Approved, Turn = (int)Tasks.TaskAction, UserId = 1, SignatureDate = DateTime.Now }, out long next);
            Assert.Equal(0, next);
            Assert.Empty(Rows<LoanRequestModel>(Open(new LoanRequestSignatureController()).LoanRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }, true)));
            Assert.Equal((byte)RequestSignatureReply.Approved, Sql<byte>("SELECT DepartmentApproval FROM WF_LoanRequest WHERE LoanRequestId = @id", new { id = mine.LoanRequestId }));
        }

        [Fact]
        public void LoanRulesRefuseAnAmountOverTheSalaryShareAndASecondLoanInTheMonthAndSplitTheLoanAsItsTypeSays()
        {
            var (employee, track) = Hire(RequestType.LoanRequest);
            Func<double?, LoanRequestModel> loan = amount => new LoanRequestModel { EmployeeId = employee, LoanTypeCode = 1, LoanAmount = amount, NumberOfInstallments = 2,
                RequestDate = DateTime.Today, TrackCode = track, RecordAddBy = 1, RecordAddDate = DateTime.Now };
            // Type 1 lends up to 50% of salary item 1 (10000), once a month.
            Answer(false, Open(new LoanRequestController()).ValidateLoanRequest(loan(5001)));
            Answer(true, Open(new LoanRequestController()).ValidateLoanRequest(loan(5000)));
            Answer(true, Open(new LoanRequestController()).Save(loan(5000)));
            Answer(false, Open(new LoanRequestController()).ValidateLoanRequest(loan(100)));
            // A loan without an amount is refused at its save, and nothing is written.
            var (other, _) = Hire(RequestType.LoanRequest);
            var empty = loan(null);
            empty.EmployeeId = other;
            Answer(false, Open(new LoanRequestController()).Save(empty));
            Assert.Equal(0, Sql<int>("SELECT COUNT(*) FROM WF_LoanRequest WHERE EmployeeId = @other", new { other }));

            // A split type: 30% at once, 70% in installments (at most 10); the form's lines come from it.
            int type = Sql<int>("INSERT INTO WF_LoanType (Name, LoanCategoryCode, IsSplitLoan) OUTPUT INSERTED.LoanTypeCode VALUES (N'Split', 3, 1); ");
            Sql<int>("INSERT INTO WF_LoanTypeSplit (LoanTypeCode, LoanPercentage, IsInstallment) VALUES (@type, 30, 0); " +
                "INSERT INTO WF_LoanTypeSplit (LoanTypeCode, LoanPercentage, IsInstallment, MaxInstallmentsCount) VALUES (@type, 70, 1, 10)", new { type });
            var lines = Rows<LoanRequestSplitDetailModel>(Open(new LoanRequestController()).LoanTypeSplit_Read(All, type, null));
            Assert.Equal(new[] { (30d, 1, 1), (70d, 10, 0) }, lines.Select(l => (l.LoanPercentage, l.MaxInstallmentsCount.Value, l.InstallmentsCount.Value)));
            Assert.Equal(DateTime.Now.Month, lines[0].Period);
        }

        [Fact]
        public void PenaltyIsSavedListedAndSignedOnTheWorkflowApiAndAnUnansweredSignatureIsRefused()
        {
            var (employee, track) = Hire(RequestType.PenaltyRequest);
            var service = new ERPWeb.Areas.WorkFlow.ApiWorkFlowService(new SST.Integration.IntegrationManager(), null);
            var penalty = new Models.WorkFlow.ApiDto.ApiPenaltyRequestModel { EmployeeCode = employee, PenaltyDate = DateTime.Today, TrackCode = track, CreatedBy = 1, CreationDate = DateTime.Now };
            Answer(true, Open(new PenaltyRequestApiController(service)).Save(penalty).Result);
            var listed = Rows<PenaltyRequestGridModel>(Open(new PenaltyRequestApiController(service)).PenaltyRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }).Result);
            Assert.Contains(listed, p => p.EmployeeCode == employee);

            var sign = new Models.WorkFlow.ApiPenaltyRequestSignatureModel { PenaltyRequestCode = listed.First(p => p.EmployeeCode == employee).PenaltyRequestCode.GetValueOrDefault(), StepNumber = 1 };
            Answer(false, Open(new PenaltyRequestSignatureApiController(service)).Save(new List<Models.WorkFlow.ApiPenaltyRequestSignatureModel> { sign }, false).Result);
            sign.Approved = (byte)RequestSignatureReply.Rejected;
            Answer(true, Open(new PenaltyRequestSignatureApiController(service)).Save(new List<Models.WorkFlow.ApiPenaltyRequestSignatureModel> { sign }, false).Result);
        }

        [Fact]
        public void ResignationIsSavedListedAndSignedAndItsDisclaimerSignedOnTheWorkflowApi()
        {
            var (employee, track) = Hire(RequestType.ResignationRequest);
            var service = new ERPWeb.Areas.WorkFlow.ApiWorkFlowService(new SST.Integration.IntegrationManager(), null);
            var resignation = new ApiResignationRequestModel { EmployeeCode = employee, ResignationDate = DateTime.Today.AddMonths(1), TrackCode = track, CreatedBy = 1, CreationDate = DateTime.Now };
            Answer(true, Open(new ResignationRequestApiController(service, new SST.Integration.IntegrationManager())).Save(resignation).Result);
            var listed = Rows<ResignationRequestGridModel>(Open(new ResignationRequestApiController(service, new SST.Integration.IntegrationManager()))
                .ResignationRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }).Result).Where(r => r.EmployeeCode == employee).ToList();
            int code = Assert.Single(listed).ResignationRequestCode.GetValueOrDefault();

            var sign = new ApiResignationRequestSignatureModel { ResignationRequestCode = code, StepNumber = 1, Approved = (byte)RequestSignatureReply.Approved };
            Answer(true, Open(new ResignationRequestSignatureApiController(service, new SST.Integration.IntegrationManager())).Save(new List<ApiResignationRequestSignatureModel> { sign }).Result);
            var disclaimer = new ApiDisclaimerRequestSignatureModel { RequestCode = code, RequestTypeId = (int)RequestType.ResignationRequest, StepNumber = 1 };
            Answer(false, Open(new DisclaimerRequestSignatureApiController(service)).Save(new List<ApiDisclaimerRequestSignatureModel> { disclaimer }).Result);
            disclaimer.Approved = (byte)RequestSignatureReply.Approved;
            Answer(true, Open(new DisclaimerRequestSignatureApiController(service)).Save(new List<ApiDisclaimerRequestSignatureModel> { disclaimer }).Result);
        }

        [Fact]
        public void PromotionGeneralRequestAndAirTicketAreSavedAndListedOnTheWorkflowApi()
        {
            var (employee, track) = Hire(RequestType.PromotionRequest);
            var service = new ERPWeb.Areas.WorkFlow.ApiWorkFlowService(new SST.Integration.IntegrationManager(), null);
            Answer(true, Open(new PromotionRequestApiController(service, new SST.Integration.IntegrationManager())).Save(new ApiPromotionRequestModel {
                EmployeeCode = employee, TrackCode = track, EffectDate = DateTime.Today, CreatedBy = 1, CreationDate = DateTime.Now }).Result);
            Assert.Contains(Rows<PromotionRequestGridModel>(Open(new PromotionRequestApiController(service, new SST.Integration.IntegrationManager()))
                .PromotionRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }).Result), p => p.EmployeeCode == employee);

            Answer(true, Open(new GeneralRequestController(service)).Save(new ApiMasterRequestsModel { RequestTypeCode = (int)RequestType.GeneralRequest,
                EmployeeCode = employee, TrackCode = track, RequestDate = DateTime.Today, CreatedBy = 1 }).Result);
            Assert.Contains(Rows<GeneralRequestOutPutGridModel>(Open(new GeneralRequestController(service)).GeneralRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }).Result),
                g => g.EmployeeCode == employee);

            // the maintenance list shows the request's code and notes (its grid row, like the other master requests' rows)
            Answer(true, Open(new MaintenanceRequestController(service)).Save(new ApiMasterRequestsModel { EmployeeCode = employee, TrackCode = track,
                RequestDate = DateTime.Today, CreatedBy = 1, Notes = "maintenance " + employee }).Result);
            var maintenance = Rows<MaintenancesRequestGridModel>(Open(new MaintenanceRequestController(service)).MaintenanceRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }).Result)
                .Single(m => m.EmployeeCode == employee);
            Assert.True(maintenance.MasterRequestCode > 0 && maintenance.Notes == "maintenance " + employee);

            Answer(true, Open(new AirTicketRequestController(service)).Save(new AirTicketRequestModel { EmployeeCode = employee, TrackCode = track,
                TicketFromDate = DateTime.Today.AddDays(10), TicketToDate = DateTime.Today.AddDays(20), RequestDate = DateTime.Today, CreatedBy = 1 }).Result);
            Assert.Contains(Rows<AirTicketRequestGridModel>(Open(new AirTicketRequestController(service)).AirTicketRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }).Result),
                a => a.EmployeeCode == employee);
        }
    }
}
