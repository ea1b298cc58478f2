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
using Models.WorkFlow.Resources;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's older resignation, disclaimer and penalty request screens on the SQL Server replacement (database SSTBranch), through
    /// their controllers with the user admin in the session: each test hires its own employee and gives him one-step tracks
    /// that admin signs.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowResignationPenaltyTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            SignedIn.Begin("resignation", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static void Answer(bool expected, ActionResult result, string message = null)
        {
            var data = Assert.IsType<JsonResult>(result).Data;
            var values = data.GetType().GetProperties().Select(p => p.GetValue(data)).ToList();
            Assert.True(expected == values.OfType<bool>().First(), values.OfType<string>().FirstOrDefault());
            if (message != null)
                Assert.Equal(message, values.OfType<string>().First());
        }

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        private static int Hire()
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, HiringDate) " +
                "VALUES (@employee, @name, N'موظف', 1, 1, N'1', N'1', @hired)", new { employee, name = "Leaver " + employee, hired = DateTime.Today.AddYears(-3) });
            return employee;
        }

        /// <summary>A one-step track of the request type that admin (user 1) signs.</summary>
        private static int Track(int employee, RequestType requestType)
        {
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, @type, 1)",
                new { name = "Track " + employee + " " + requestType, type = (int)requestType });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1)", new { track });
            return track;
        }

        // The signature screens build their notices' link through EncryptionManager, whose key Mono's web configuration cannot read in
        // a test host (the site reads it): their saves are made by the repositories the screens call, as the screens call them.

        [Fact]
        public void ResignationIsSignedToItsFinalStatusAndThenItsDisclaimer()
        {
            int employee = Hire();
            int reason = Sql<int>("INSERT INTO ResignationReason (Name, Arabic_Name) OUTPUT INSERTED.ResignationReasonCode VALUES (@name, N'سبب')", new { name = "Reason " + employee });
            ResignationRequestModel Request() => new ResignationRequestModel { EmployeeCode = employee, ResignationDate = DateTime.Today.AddDays(30), PostingDate = DateTime.Today,
                ResignationReasonCode = reason, TrackCode = Track(employee, RequestType.ResignationRequest), DisclaimerTrackCode = Track(employee, RequestType.DisclaimerRequest),
                DisclaimerDepartmentApproval = 0, CreatedBy = 1, CreationDate = DateTime.Now, Notes = "Leaving" };

            Answer(true, Open(new ResignationRequestController()).Save(Request()));
            // A second open resignation of the same employee is refused.
            Answer(false, Open(new ResignationRequestController()).Save(Request()), ResignationRequestRes.MsgEmployeeHaveResignationRequests);

            var waiting = ((List<ResignationRequestModel>)((DataSourceResult)Assert.IsType<JsonResult>(
                Open(new ResignationRequestSignatureController()).ResignationRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }, true)).Data).Data).Single();
            Assert.Equal(reason, waiting.ResignationReasonCode);
            var signature = waiting.ResignationRequestSignatures.Single();
            signature.Approved = (byte)Approvel.Approved;
            signature.Turn = (byte)Turn.Done;
            var repository = new BLL.WorkFlow.ResignationRequestSignatureRepository(Branch, Languages.English);
            Assert.Equal(0, repository.SaveSignature(signature, out int next));
            var approved = repository.GetResignationRequestWithSig(signature.ResignationRequestCode);
            Assert.Equal((byte)Approvel.Approved, approved.DepartmentApproval);

            // The approval opens the disclaimer on its own track (admin signs its step); its signature closes it.
            string error = null;
            var mailing = new List<Models.Personal.EmployeeModel>();
            var users = new List<int>();
            Assert.True(repository.SaveDisclaimerRequestSignatures(approved, true, ref error, ref mailing, ref users));
            Assert.Equal(new[] { 1 }, users);
            var disclaimer = ((List<DisclaimerRequestModel>)((DataSourceResult)Assert.IsType<JsonResult>(
                Open(new DisclaimerRequestSignatureController()).DisclaimerRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }, true)).Data).Data).Single();
            new BLL.WorkFlow.DisclaimerRequestSignatureRepository(Branch, Languages.English).SaveSignature(new DisclaimerRequestSignatureModel { DisclaimerRequestSignatureCode =
                disclaimer.DisclaimerRequestSignatureCode, Approved = (byte)SignatureStatus.Approved, Turn = 1, UserCode = 1, SignatureDate = DateTime.Now }, out long nextDisclaimer);
            Assert.Equal(1, Sql<int>("SELECT DisclaimerDepartmentApproval FROM WF_ResignationRequest WHERE ResignationRequestCode = @ResignationRequestCode", signature));
        }

        /// <summary>Admin signs a resignation step on the signature screen, in the site's application domain.</summary>
        public class ResignationSite : MarshalByRefObject
        {
            public string Sign(int signature, int request)
            {
                var data = ((JsonResult)Open(new ResignationRequestSignatureController()).Save(new ResignationRequestSignatureModel
                    { ResignationRequestSignatureCode = signature, ResignationRequestCode = request, StepNumber = 1, Approved = (byte)Approvel.Approved, SignatureComment = "Agreed" })).Data;
                return data.GetType().GetProperty("success").GetValue(data) + " " + data.GetType().GetProperty("responseText").GetValue(data);
            }
        }

        [Fact]
        public void AResignationStepOfAnotherUserSignedThroughTheScreenIsRefusedAndNotKept()
        {
            int employee = Hire();
            int reason = Sql<int>("INSERT INTO ResignationReason (Name, Arabic_Name) OUTPUT INSERTED.ResignationReasonCode VALUES (@name, N'سبب')", new { name = "Reason " + employee });
            Answer(true, Open(new ResignationRequestController()).Save(new ResignationRequestModel { EmployeeCode = employee, ResignationDate = DateTime.Today.AddDays(30),
                PostingDate = DateTime.Today, ResignationReasonCode = reason, TrackCode = Track(employee, RequestType.ResignationRequest), DisclaimerDepartmentApproval = 0,
                CreatedBy = 1, CreationDate = DateTime.Now, Notes = "Leaving" }));
            int request = Sql<int>("SELECT ResignationRequestCode FROM WF_ResignationRequest WHERE EmployeeCode = @employee", new { employee });
            int signature = Sql<int>("SELECT ResignationRequestSignatureCode FROM WF_ResignationRequestSignature WHERE ResignationRequestCode = @request", new { request });
            // The step in its turn is user 2's, not admin's.
            Sql<int>("UPDATE WF_ResignationRequestSignature SET UserCode = 2 WHERE ResignationRequestSignatureCode = @signature", new { signature });

            string answer = null;
            SiteDomain.Run<ResignationSite>("erpweb-resignation", site => answer = site.Sign(signature, request));
            Assert.StartsWith("False", answer);
            Assert.Equal(0, Sql<int>("SELECT COUNT(1) FROM WF_ResignationRequestSignature WHERE ResignationRequestSignatureCode = @signature AND (Approved <> 0 OR Turn <> 0)", new { signature }));
        }

        [Fact]
        public void PenaltyIsSignedWithItsDiscountARefusalClosesTheNextAndTheRepeatCountsTheRest()
        {
            int employee = Hire(), track = Track(employee, RequestType.PenaltyRequest);
            byte penalty = (byte)Sql<int>("INSERT INTO PenaltiesList (Name, Arabic_Name) OUTPUT INSERTED.PenaltyCode VALUES (@name, N'جزاء')", new { name = "Penalty " + employee });
            PenaltyRequestModel Request(DateTime day) => new PenaltyRequestModel { EmployeeCode = employee, PenaltyCode = penalty, PenaltyDate = day, DiscountByDay = 1,
                TrackCode = track, CreatedBy = 1, CreationDate = DateTime.Now };
            var requests = new BLL.WorkFlow.PenaltyRequestRepository(Branch, Languages.English);
            var signatures = new BLL.WorkFlow.PenaltyRequestSignatureRepository(Branch, Languages.English);
            foreach (var day in new[] { DateTime.Today, DateTime.Today.AddDays(1) })
            {
                int code = requests.Add(Request(day));
                signatures.AddRange(new List<PenaltyRequestSignatureModel> { new PenaltyRequestSignatureModel { PenaltyRequestCode = code, StepNumber = 1, UserCode = 1 } });
            }
            // The same penalty on the same day again overlaps: the screen refuses it before saving.
            Answer(false, Open(new PenaltyRequestController()).Save(Request(DateTime.Today)), PenaltyRequestRes.MsgEmployeeHaveOverlappedRequests);

            var waiting = ((List<PenaltyRequestModel>)((DataSourceResult)Assert.IsType<JsonResult>(
                Open(new PenaltyRequestSignatureController()).PenaltyRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }, true)).Data).Data).OrderBy(r => r.PenaltyDate).ToList();
            Assert.Equal(2, waiting.Count);
            PenaltyRequestSignatureModel Reply(PenaltyRequestModel request, ApprovedType approved) => new PenaltyRequestSignatureModel { PenaltyRequestSignatureCode =
                request.PenaltyRequestSignatures.Single().PenaltyRequestSignatureCode, PenaltyRequestCode = request.PenaltyRequestCode.Value, Approved = (byte)approved,
                Turn = (int)SignatureTurn.AllreadyApproved, UserCode = 1, DiscountByDay = 3, SignatureDate = DateTime.Now };

            // The signer's discount is kept and the request is sent on; the next one's refusal closes it.
            var first = Reply(waiting[0], ApprovedType.Approved);
            requests.UpdatePenaltyRequestDiscountInfo(first);
            Assert.Equal(0, signatures.SaveSignature(first, out int next));
            signatures.SaveSignature(Reply(waiting[1], ApprovedType.HardReject), out next);
            var states = waiting.Select(r => Sql<string>("SELECT CAST(DepartmentApproval AS nvarchar(5)) + N'/' + CAST(ISNULL(DiscountByDay, 0) AS nvarchar(20)) " +
                "FROM WF_PenaltyRequest WHERE PenaltyRequestCode = @PenaltyRequestCode", r)).ToList();
            Assert.Equal(new[] { "1/3.00", "2/1.00" }, states);

            // A third penalty of the same kind repeats it for the second time (the refused one does not count).
            Assert.Equal(2, (int)Field(Open(new PenaltyRequestSignatureController()).GetPenaltyRepeat(0, DateTime.Today.AddDays(5), penalty, employee, null, null), "penaltyRepeat"));
        }

        /// <summary>Signs through the screen's save, in a domain that reads the site's Web.config (the notices' link needs its key).</summary>
        public class PenaltySite : MarshalByRefObject
        {
            public string Sign(int signature, int request)
            {
                var data = ((JsonResult)Open(new PenaltyRequestSignatureController()).Save(new List<PenaltyRequestSignatureModel> { new PenaltyRequestSignatureModel
                    { PenaltyRequestSignatureCode = signature, PenaltyRequestCode = request, Approved = (byte)ApprovedType.Approved } }, true)).Data;
                return data.GetType().GetProperty("Status").GetValue(data) + " " + data.GetType().GetProperty("Message").GetValue(data);
            }
        }

        [Fact]
        public void PenaltySignedInItsTurnThroughTheScreenIsKept()
        {
            int employee = Hire(), track = Track(employee, RequestType.PenaltyRequest);
            byte penalty = (byte)Sql<int>("INSERT INTO PenaltiesList (Name, Arabic_Name) OUTPUT INSERTED.PenaltyCode VALUES (@name, N'جزاء')", new { name = "Penalty " + employee });
            int code = new BLL.WorkFlow.PenaltyRequestRepository(Branch, Languages.English).Add(new PenaltyRequestModel { EmployeeCode = employee, PenaltyCode = penalty,
                PenaltyDate = DateTime.Today, DiscountByDay = 1, TrackCode = track, CreatedBy = 1, CreationDate = DateTime.Now });
            new BLL.WorkFlow.PenaltyRequestSignatureRepository(Branch, Languages.English).AddRange(new List<PenaltyRequestSignatureModel>
                { new PenaltyRequestSignatureModel { PenaltyRequestCode = code, StepNumber = 1, UserCode = 1, Turn = (int)SignatureTurn.Current } });
            int signature = Sql<int>("SELECT PenaltyRequestSignatureCode FROM WF_PenaltyRequestSignature WHERE PenaltyRequestCode = @code", new { code });

            // Turn 0 is the signer's turn: the save is taken and kept.
            string answer = null;
            SiteDomain.Run<PenaltySite>("erpweb-penalty", site => answer = site.Sign(signature, code));
            Assert.StartsWith("True", answer);
            Assert.Equal(1, Sql<int>("SELECT Turn FROM WF_PenaltyRequestSignature WHERE PenaltyRequestSignatureCode = @signature", new { signature }));
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_PenaltyRequest WHERE PenaltyRequestCode = @code", new { code }));
        }
    }
}
