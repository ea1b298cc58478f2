using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dapper;
using ERPWeb.Areas.WFAcademic;
using ERPWeb.Areas.WFAcademic.Controllers;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// The approval chain of 002's API request screens as the web API stand-in (127.0.0.1:8090) answers it: an academic
    /// award request saved through its controller gets one signature row per step of its track (the branch database's
    /// WF_Track / WF_TrackDetail on the SQL Server replacement), and the signatures given through the signature
    /// controller move its status. Each test makes its own track, signed by admin; a combined vacation request (Workflow API),
    /// a compensation request for a day of rest (Workflow API, then its final approval) and a housing and a vehicle request
    /// (ERP and Workflow API, signed on the Personal API) go on their types' default tracks of the first data.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002ApprovalChainTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = 1, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                SelectedBranch = new BranchModel { BranchId = 1, ClientCode = 1, ServerName = "127.0.0.1,1433", DatabaseName = "SSTBranch", BranchAppConnection = Branch },
                Client = new ClientModel { ClientCode = 1 } };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.PsyPortal, ApiUrl = "http://127.0.0.1:8090/PsyPortal", IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:8090/Workflow", IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = "http://127.0.0.1:8090/ERP", IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERPReportsApi, ApiUrl = "http://127.0.0.1:8090/ERPReportsApi", IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Personal, ApiUrl = "http://127.0.0.1:8090/Personal", IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.MainAPI, ApiUrl = "http://127.0.0.1:8090/MainAPI", IsActive = true });
            SignedIn.Begin("webchain", user, Branch);
            return SignedIn.Open(controller);
        }

        /// <summary>A new ordered track of the award requests whose steps are all signed by admin (user 1).</summary>
        private static int Track(int steps)
        {
            using (var connection = new SqlConnection(Branch))
            {
                int track = connection.ExecuteScalar<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault) VALUES (@name, @name, 1, 1, 0); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS INT)", new { name = "chain " + Guid.NewGuid().ToString("N").Substring(0, 8) });
                for (int step = 1; step <= steps; step++)
                    connection.Execute("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId, Skippable) VALUES (@track, @step, 1, 0)", new { track, step });
                return track;
            }
        }

        /// <summary>Saves an award request of admin on the track through its controller; its code.</summary>
        private static int SaveAward(int track)
        {
            var title = "award " + Guid.NewGuid().ToString("N");
            var model = new ApiMasterRequestsModel { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, TrackCode = track, AcademicAward = new AcademicAwardModel { AwardTitle = title } };
            var saved = Open(new AwardRequestController(Service())).Save(model).Result;
            Assert.True(true.Equals(Field(saved, "isSuccess")), (string)Field(saved, "message"));
            var list = Open(new AwardRequestController(Service())).AwardRequest_Read(All, new RequestSearch()).Result;
            var rows = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(list).Data).Data.Cast<ApiMasterRequestsModel>();
            return rows.Single(p => p.AcademicAward?.AwardTitle == title).MasterRequestCode.Value;
        }

        private static ApiWFAcademicService Service() => new ApiWFAcademicService(new IntegrationManager());

        /// <summary>Admin's signature rows waiting for a reply on the request, as the award signature screen lists them.</summary>
        private static List<ApiMasterRequestsSignatureModel> Waiting(int request)
        {
            var list = Open(new AwardSignatureController(Service())).AwardSignature_Read(All, new RequestSearch()).Result;
            return Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(list).Data).Data.Cast<ApiMasterRequestsSignatureModel>().Where(p => p.MasterRequestCode == request).ToList();
        }

        /// <summary>A reply through the signature controller, whose continuations run on the request as the site runs them.</summary>
        private static ActionResult Sign(ApiMasterRequestsSignatureModel row, RequestSignatureReply reply)
        {
            var controller = Open(new AwardSignatureController(Service()));
            return OnSite(() => controller.Save(new ApiMasterRequestsSignatureModel
                { MasterRequestSignatureCode = row.MasterRequestSignatureCode, MasterRequestCode = row.MasterRequestCode, StepNumber = row.StepNumber, Approved = (byte)reply }));
        }

        private static ApiMasterRequestsModel Stored(int request)
        {
            Open(new AwardRequestController(Service()));
            return Service().GetAwardRequest(request).Result.Response;
        }

        /// <summary>The row of the master request of these notes on a signature screen's list.</summary>
        private static ApiMasterRequestsSignatureModel Listed(ActionResult list, string notes) =>
            Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(list).Data).Data.Cast<ApiMasterRequestsSignatureModel>().Single(p => p.MasterRequestCodeNavigation?.Notes == notes);

        /// <summary>An approval of the row, as a master request's sign form posts it.</summary>
        private static List<ApiMasterRequestsSignatureModel> Approval(ApiMasterRequestsSignatureModel row) => new List<ApiMasterRequestsSignatureModel> { new ApiMasterRequestsSignatureModel
            { MasterRequestSignatureCode = row.MasterRequestSignatureCode, MasterRequestCode = row.MasterRequestCode, StepNumber = row.StepNumber, Approved = 1 } };

        [Fact]
        public void AnAwardRequestGetsItsTracksSignatureRowsAndIsApprovedAtItsLastStep()
        {
            int request = SaveAward(Track(2));
            var stored = Stored(request);
            Assert.Equal(new[] { 1, 2 }, stored.WfMasterRequestsSignatures.Select(p => p.StepNumber).ToArray());
            Assert.True(stored.TrackCodeNavigation.IsOrdered);

            var first = Assert.Single(Waiting(request));
            Assert.Equal(1, first.StepNumber);
            Assert.Equal(true, Field(Sign(first, RequestSignatureReply.Approved), "status"));
            Assert.Equal((byte?)0, Stored(request).DepartmentApproval);
            Assert.True(Stored(request).HaveAnyApproval);

            var second = Assert.Single(Waiting(request));
            Assert.Equal(2, second.StepNumber);
            Assert.Equal(true, Field(Sign(second, RequestSignatureReply.Approved), "status"));
            Assert.Equal((byte?)1, Stored(request).DepartmentApproval);
            Assert.Empty(Waiting(request));
        }

        [Fact]
        public void ARefusalEndsTheChainAndALaterStepCannotSignBeforeItsTurn()
        {
            int request = SaveAward(Track(2));
            var rows = Stored(request).WfMasterRequestsSignatures;
            // the second step is not yet its turn: refused, and nothing moves
            Assert.Equal(false, Field(Sign(rows[1], RequestSignatureReply.Approved), "status"));
            Assert.Equal((byte?)0, Stored(request).DepartmentApproval);

            Assert.Equal(true, Field(Sign(Assert.Single(Waiting(request)), RequestSignatureReply.Rejected), "status"));
            Assert.Equal((byte?)RequestSignatureReply.Rejected, Stored(request).DepartmentApproval);
            Assert.Empty(Waiting(request));
            Assert.Equal(false, Field(Sign(rows[1], RequestSignatureReply.Approved), "status"));
        }

        [Fact]
        public void ARequestOnATrackWithoutStepsIsApprovedAndItsCancelNamesTheTracksFirstSigner()
        {
            Assert.Equal((byte?)1, Stored(SaveAward(Track(0))).DepartmentApproval);

            int request = SaveAward(Track(1));
            var cancel = new ApiMasterRequestsModel();
            cancel.CreateFactoryForCancelRequest(request, 1, DateTime.Today, "");
            Open(new AwardRequestController(Service()));
            var notify = Service().CancelRequest(cancel).Result;
            Assert.True(notify.IsSucceded, notify.Message);
            Assert.Equal(1, Assert.Single(notify.Response).UserId);
            // the cancel is a request of its own, waiting for the same signer; a second cancel is refused
            var list = Open(new AwardRequestController(Service())).AwardRequest_Read(All, new RequestSearch()).Result;
            var made = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(list).Data).Data.Cast<ApiMasterRequestsModel>().Single(p => p.ParentRequest == request);
            Assert.Equal(1, made.MainType);
            Assert.Single(Waiting(made.MasterRequestCode.Value));
            Open(new AwardRequestController(Service()));
            Assert.False(Service().CancelRequest(cancel).Result.IsSucceded);
        }
    
        [Fact]
        public void ACombinedVacationRequestWaitsForAdminOnItsDefaultTrackAndIsApprovedByHisSignature()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var from = DateTime.Today.AddDays(1).AddSeconds(new Random().Next(1, 86000));
            var saved = Open(new CombinedVacationsRequestApiController(service)).SaveRequest(new ApiCombinedVacationsRequestModel
                { EmployeeId = 1, AddDate = DateTime.Today, FromDate = from, ToDate = from.AddDays(2) }).Result;
            Assert.True(true.Equals(Field(saved, "Status")), (string)Field(saved, "Message"));

            var signatures = new CombinedVacationsRequestSignatureApiController(service);
            var list = Open(signatures).CombinedVacationsRequest_Read(All, new RequestSearch(), null).Result;
            var row = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(list).Data).Data.Cast<ApiCombinedVacationsRequestModel>().Single(p => p.FromDate == from);
            var reply = new List<ApiCombinedVacationsRequestSignatureModel> { new ApiCombinedVacationsRequestSignatureModel
                { VacationRequestSignatureId = row.VacationRequestSignatureId.Value, UnitNumber = row.UnitNumber, VacationRequestId = row.VacationRequestId.Value, Approved = 1 } };
            Assert.Equal(true, Field(OnSite(() => Open(signatures).Save(reply, false, false)), "result"));
            // signed: the request is approved, and the row is no longer its turn
            var details = Open(new CombinedVacationsRequestApiController(service)).Details((long)row.UnitNumber, null).Result;
            Assert.Equal((byte?)1, Assert.IsType<ApiCombinedVacationsRequestModel>(Assert.IsType<ViewResult>(details).Model).DepartmentApproval);
            Assert.Equal(false, Field(OnSite(() => Open(signatures).Save(reply, false, false)), "result"));
        }

        [Fact]
        public void ANewHireRequestWaitsForAdminOnItsDefaultTrackAndIsApprovedByHisSignature()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var born = new DateTime(1990, 1, 1).AddDays(new Random().Next(1, 5000));
            var saved = Open(new NewHireRequestApiController(service)).SaveRequest(new ApiNewHireRequestModel { BirthDate = born }).Result;
            Assert.True(true.Equals(Field(saved, "status")), (string)Field(saved, "message"));

            var signatures = new NewHireRequestSignatureApiController(service);
            var list = Open(signatures).NewHireRequest_Read(All, new RequestSearch(), null).Result;
            var row = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(list).Data).Data.Cast<ApiNewHireRequestModel>().Single(p => p.BirthDate == born);
            var reply = new List<ApiNewHireRequestSignatureModel> { new ApiNewHireRequestSignatureModel
                { NewHireRequestSignatureCode = row.NewHireRequestSignatureCode.Value, NewHireRequestCode = row.NewHireRequestCode.Value, Approved = 1 } };
            Assert.Equal(true, Field(OnSite(() => Open(signatures).Save(reply)), "Item1"));
            // signed: its one row is approved and no longer waits for admin
            Open(signatures);
            Assert.Equal(1, Assert.Single(service.GetNewHireRequestSignatures(row.NewHireRequestCode.Value).Result.Response).Approved);
            Assert.Equal(false, Field(OnSite(() => Open(signatures).Save(reply)), "Item1"));
        }

        [Fact]
        public void AHousingRequestWaitsForAdminOnItsDefaultTrackAndIsApprovedByHisSignature()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var notes = "housing " + Guid.NewGuid().ToString("N");
            var saved = OnSite(() => Open(new HousingEmployeeRequestController(service)).Save(new ApiMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, Notes = notes, HousingEmployeeRequestNavigations = new HousingEmployeeRequestModel { HousingDate = DateTime.Today } }));
            Assert.True(true.Equals(Field(saved, "Item1")), (string)Field(saved, "Item2"));

            var signatures = new HousingEmployeeRequestSignatureController(service);
            var row = Listed(Open(signatures).HousingEmployeeRequestSignature_Read(All, new RequestSearch()).Result, notes);
            var reply = Approval(row);
            Assert.Equal(true, Field(OnSite(() => Open(signatures).Save(reply, "B1", "1", "101")), "status"));
            // signed: the request is approved, and no longer waits for admin
            Open(signatures);
            Assert.Equal((byte?)1, service.GetHousingEmployeeRequest(row.MasterRequestCode).Result.Response.DepartmentApproval);
            Assert.Equal(false, Field(OnSite(() => Open(signatures).Save(reply, "B1", "1", "101")), "status"));
        }

        [Fact]
        public void AVehicleRequestSignedWithACostIsReadBackWithThatCost()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var notes = "vehicle " + Guid.NewGuid().ToString("N");
            var saved = OnSite(() => Open(new VehicleRequestController(service)).Save(new ApiMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, Notes = notes, VehiclesRequestNavigations = new VehiclesRequestModel { FromDate = DateTime.Today, ToDate = DateTime.Today } }));
            Assert.True(true.Equals(Field(saved, "IsSuccess")), (string)Field(saved, "Message"));

            var signatures = new VehicleRequestSignatureController(service);
            var row = Listed(Open(signatures).VehicleRequest_Read(All, new RequestSearch()).Result, notes);
            var reply = Approval(row);
            Assert.Equal(true, Field(OnSite(() => Open(signatures).Save(reply, 1250.5)), "status"));
            // the cost the signer set is kept on the request's vehicle part
            Open(signatures);
            Assert.Equal(1250.5, service.GetVehicleRequest(row.MasterRequestCode).Result.Response.VehiclesRequestNavigations.VehicleCost);
        }

        [Fact]
        public void AVehicleBatchWhoseEverySignatureFailsToSaveIsAnsweredAsAFailure()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var notes = "vehicle batch " + Guid.NewGuid().ToString("N");
            var saved = OnSite(() => Open(new VehicleRequestController(service)).Save(new ApiMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, Notes = notes, VehiclesRequestNavigations = new VehiclesRequestModel { FromDate = DateTime.Today, ToDate = DateTime.Today } }));
            Assert.True(true.Equals(Field(saved, "IsSuccess")), (string)Field(saved, "Message"));

            var signatures = new VehicleRequestSignatureController(service);
            var row = Listed(Open(signatures).VehicleRequest_Read(All, new RequestSearch()).Result, notes);
            var batch = Approval(row).Concat(Approval(row)).ToList();
            // the first row of the batch is saved and the second, its repeat, is refused: a partial success
            Assert.Equal(true, Field(OnSite(() => Open(signatures).Save(batch, null)), "status"));
            // the row is signed now, so the same batch saves nothing and is answered as a failure
            Assert.Equal(false, Field(OnSite(() => Open(signatures).Save(batch, null)), "status"));
        }

        [Fact]
        public void ATimeSheetRequestIsListedOnItsSignatureScreenWithItsEmployeeInside()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var notes = "time sheet " + Guid.NewGuid().ToString("N");
            var saved = Open(new TimeSheetRequestController(service)).Save(new ApiMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, TimeSheetAmount = 120, Notes = notes }).Result;
            Assert.True(true.Equals(Field(saved, "success")), (string)Field(saved, "message"));

            // the signature screen prices the hours with the salary of the request's employee, read inside the request
            var signatures = new TimeSheetRequestSignatureController(service);
            var row = Listed(OnSite(() => Open(signatures).TimeSheetRequestSignature_Read(All, new RequestSearch())), notes);
            Assert.Equal(1, row.MasterRequestCodeNavigation.EmployeeCodeNavigation.EmployeeCode);
        }

        [Fact]
        public void TheMaintenanceSignatureScreenListsNoScholarshipRequestThoughBothAreSavedUnderItsType()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var tag = Guid.NewGuid().ToString("N");
            var maintenance = OnSite(() => Open(new MaintenanceRequestController(service)).Save(new ApiMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, Notes = "maintenance " + tag }));
            Assert.True(true.Equals(Field(maintenance, "status")), (string)Field(maintenance, "message"));
            var scholarship = OnSite(() => Open(new ScholarshipRequestController(service, Service())).Save(new ApiMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, Notes = "scholarship " + tag, ScholarshipRequest = new ScholarshipRequestModel { Year = 2026 } }));
            Assert.True(true.Equals(Field(scholarship, "success")), (string)Field(scholarship, "message"));

            // the scholarship request (saved under 46 too) is its own screen's (75) to sign
            var list = Open(new MaintenanceRequestSignatureController(service)).MaintenanceRequest_Read(All, new RequestSearch()).Result;
            Assert.Equal(new[] { "maintenance " + tag }, Rows<ApiMasterRequestsSignatureModel>(list).Select(p => p.MasterRequestCodeNavigation?.Notes).Where(n => n?.EndsWith(tag) == true));
        }

        [Fact]
        public void TheBusinessCardSignatureScreenListsItsRequestAndNoMedicalInquiry()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var tag = Guid.NewGuid().ToString("N");
            var card = OnSite(() => Open(new PrintBusinessCardRequestController(service)).Save(new ApiMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, Notes = "card " + tag }));
            Assert.True(true.Equals(Field(card, "status")), (string)Field(card, "message"));
            var inquiry = OnSite(() => Open(new MedicalInquiryRequestController(service)).Save(new ApiMasterRequestsModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today, Notes = "inquiry " + tag }));
            Assert.True(true.Equals(Field(inquiry, "IsSuccessful")), (string)Field(inquiry, "message"));

            // the medical inquiry request (48) is its own screen's to sign
            var list = Open(new PrintBusinessCardRequestSignatureController(service)).PrintBusinessCardRequestSignature_Read(All, new RequestSearch()).Result;
            Assert.Equal(new[] { "card " + tag }, Rows<ApiMasterRequestsSignatureModel>(list).Select(p => p.MasterRequestCodeNavigation?.Notes).Where(n => n?.EndsWith(tag) == true));
        }

        [Fact]
        public void ACasualRequestsDetailsShowTheRequestAsked()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var from = DateTime.Today.AddSeconds(new Random().Next(1, 86000));
            foreach (var section in new[] { "1", "2" })
            {
                var saved = OnSite(() => Open(new CasualRequestController(service)).Save(new ApiCasualRequestModel
                    { CreatedBy = 1, MainType = 0, EventDateFrom = from, EventDateTo = from, SectionCode = section }));
                Assert.True(true.Equals(Field(saved, "status")), (string)Field(saved, "message"));
            }
            var rows = Rows<CasualRequestGridDto>(Open(new CasualRequestController(service)).CasualRequest_Read(All, new RequestSearch()).Result).Where(p => p.EventDateFrom == from).ToList();
            Assert.Equal(2, rows.Count);
            foreach (var row in rows)
            {
                var details = Open(new CasualRequestController(service)).Details(row.CasualRequestCode.Value).Result;
                var shown = Assert.IsType<ApiCasualRequestModel>(Assert.IsType<ViewResult>(details).Model);
                Assert.Equal((row.CasualRequestCode, row.SectionCode), (shown.CasualRequestCode, shown.SectionCode));
            }
        }

        [Fact]
        public void ACompensationRequestForADayOfRestFiledIsListedSignedAndThenFinallySigned()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var day = DateTime.Today.AddDays(10000 + new Random().Next(50000));
            var filed = Open(new CompensationRequestForADayOfRestApiController(service)).Save(new CompensationRequestForADayOfRestApiModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = day, TrackCode = 0, CompensationAllowanceTypeCode = 1, Reason = "worked the day off" }).Result;
            Assert.Equal(true, Field(filed, "success"));
            var request = Rows<CompensationRequestForADayOfRestGridModel>(Open(new CompensationRequestForADayOfRestApiController(service))
                .CompensationRequestForADayOfRest_Read(All, new RequestSearch()).Result).Single(p => p.RequestDate == day).CompensationRequestForADayOfRestId.Value;

            var waiting = Rows<CompensationRequestForADayOfRestSignatureGridModel>(Open(new CompensationDayOfRestRequestSignatureApiController(service))
                .CompensationRequestForADayOfRest_Read(All, new RequestSearch(), null).Result).Single(p => p.CompensationRequestForADayOfRestId == request);
            var signer = Open(new CompensationDayOfRestRequestSignatureApiController(service));
            Assert.Equal(true, Field(OnSite(() => signer.Save(new List<CompensationRequestForADayOfRestSignatureApiModel> { new CompensationRequestForADayOfRestSignatureApiModel
                { CompensationRequestForADayOfRestSignatureId = (int)waiting.CompensationRequestForADayOfRestSignatureId, CompensationRequestForADayOfRestId = request, Approved = 1 } })), "success"));

            var final = Rows<CompensationRequestFinalDayRestSignatureGridModel>(Open(new CompensationReqFinalDayRestSignatureApiController(service))
                .CompensationRequestFinal_Read(All, new RequestSearch(), null).Result).Single(p => p.CompensationRequestForADayOfRestId == request);
            var finalSigner = Open(new CompensationReqFinalDayRestSignatureApiController(service));
            Assert.Equal(true, Field(OnSite(() => finalSigner.Save(new List<CompensationRequestFinalDayRestSignatureApiModel> { new CompensationRequestFinalDayRestSignatureApiModel
                { CompensationRequestFinalDayRestSignatureId = (int)final.CompensationRequestFinalDayRestSignatureId, CompensationRequestForADayOfRestId = request, Approved = 1 } }, false)), "Result"));

            var rows = (List<CompensationRequestFinalDayRestSignatureApiModel>)Assert.IsType<PartialViewResult>(Open(new CompensationRequestForADayOfRestApiController(service))
                .CompensationRequestFinalForADayOfRestSignatures(request).Result).Model;
            Assert.Equal((byte)1, Assert.Single(rows).Approved);
            var details = (CompensationRequestForADayOfRestApiModel)Assert.IsType<ViewResult>(Open(new CompensationRequestForADayOfRestApiController(service)).Details(request).Result).Model;
            Assert.Equal(new byte[] { 1, 1 }, new[] { details.DepartmentApproval, details.FinalApproval });
        }
    }
}
