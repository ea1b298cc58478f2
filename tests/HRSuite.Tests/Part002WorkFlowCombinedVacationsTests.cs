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
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's older combined vacation screens on the SQL Server replacement (database SSTBranch), through their controllers with
    /// the user admin (employee 1) in the session. Each test makes its own employee on its own one-step track that admin signs.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowCombinedVacationsTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private const byte Unpaid = 8, Annual = 1;

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            SignedIn.Begin("combined", user, Branch);
            HttpContext.Current.Session["Token"] = "test";
            HttpContext.Current.Application["AppConnection"] = Branch.Replace("SSTBranch", "SSTApp");
            return SignedIn.Open(controller, RouteTable.Routes);
        }

        private static (bool result, string message) Answer(ActionResult result)
        {
            var data = Assert.IsType<JsonResult>(result).Data;
            var values = data.GetType().GetProperties().Select(p => p.GetValue(data)).ToList();
            return (values.OfType<bool>().First(), values.OfType<string>().FirstOrDefault());
        }

        private static List<CombinedVacationsRequestModel> Rows(ActionResult result) =>
            ((DataSourceResult)Assert.IsType<JsonResult>(result).Data).Data.Cast<CombinedVacationsRequestModel>().ToList();

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        /// <summary>A new employee on a new one-step combined vacation track that admin signs.</summary>
        private static (int employee, int track) Hire()
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, HiringDate) VALUES (@employee, @name, N'موظف', 1, 1, @hired)",
                new { employee, name = "Vacation " + employee, hired = DateTime.Today.AddYears(-1) });
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, 11, 1)",
                new { name = "Vacation track " + employee });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1)", new { track });
            Sql<int>("INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId) VALUES (@employee, 11, @track)", new { employee, track });
            return (employee, track);
        }

        private static CombinedVacationsRequestModel Request(int employee, int track, byte type, DateTime from, int days) => new CombinedVacationsRequestModel
        {
            EmployeeId = employee, TrackCode = track, AddBy = 1, AddDate = DateTime.Now, Reason = "Family",
            CombinedVacationsRequestDetails = new List<CombinedVacationsRequestDetailModel>
                { new CombinedVacationsRequestDetailModel { VacationTypeId = type, FromDate = from, ToDate = from.AddDays(days - 1), DaysCount = (byte)days } }
        };

        private static List<CombinedVacationsRequestModel> Mine(int employee) =>
            Rows(Open(new CombinedVacationsRequestController()).CombinedVacationsRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }));

        [Fact]
        public void VacationIsFiledOnTheEmployeesTrackListedAndDeletedWhileUnsigned()
        {
            var (employee, track) = Hire();
            var saved = Answer(Open(new CombinedVacationsRequestController()).Save(Request(employee, track, Unpaid, DateTime.Today.AddDays(30), 3)));
            Assert.True(saved.result, saved.message);

            var row = Mine(employee).Single();
            Assert.Equal(3, row.DaysCount);
            Assert.Equal("Unpaid", row.VacationTypeName);
            // The track's one step waits for admin.
            var signature = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(Branch, Languages.English).GetAll(row.UnitNumber).Single();
            Assert.Equal(1, signature.UserId);
            Assert.Equal(0, signature.Turn);

            Assert.True(Answer(Open(new CombinedVacationsRequestController()).Delete((long)row.UnitNumber)).result);
            Assert.Empty(Mine(employee));
            Assert.Equal(0, Sql<int>("SELECT COUNT(1) FROM WF_CombinedVacationsRequestSignature WHERE CombinedVacationsRequestId = @id", new { id = signature.VacationRequestId }));
        }

        [Fact]
        public void SaveIsRefusedOverTheBalanceAndOverAnotherRequestsDays()
        {
            var (employee, track) = Hire();
            // No annual balance in the vacation dues.
            Assert.False(Answer(Open(new CombinedVacationsRequestController()).Save(Request(employee, track, Annual, DateTime.Today.AddDays(30), 2))).result);
            // With the month's annual balance in the vacation dues, it is taken.
            var later = DateTime.Today.AddDays(60);
            Sql<int>("INSERT INTO VacationDue (EmployeeCode, PYear, " + string.Join(", ", Enumerable.Range(1, 12).Select(m => "AnnualBalance" + m)) + ") VALUES (@employee, @year, " +
                string.Join(", ", Enumerable.Repeat("10", 12)) + ")", new { employee, year = later.Year });
            var annual = Answer(Open(new CombinedVacationsRequestController()).Save(Request(employee, track, Annual, later, 2)));
            Assert.True(annual.result, annual.message);

            Assert.True(Answer(Open(new CombinedVacationsRequestController()).Save(Request(employee, track, Unpaid, DateTime.Today.AddDays(30), 2))).result);
            var overlap = Answer(Open(new CombinedVacationsRequestController()).Save(Request(employee, track, Unpaid, DateTime.Today.AddDays(31), 2)));
            Assert.False(overlap.result);
            Assert.Equal(2, Mine(employee).Count);
        }
            /// <summary>
        /// The signature screen's save, by the repository it calls with the fields it sets: the save builds its notices' links
        /// through EncryptionManager inside its transaction, whose key Mono's web configuration cannot read in a test host (the
        /// site reads it; the screen's save was run there).
        /// </summary>
        private static void Sign(CombinedVacationsRequestModel row, Models.WorkFlow.RecordSignatures reply)
        {
            var repository = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(Branch, Languages.English);
            var signature = repository.GetAll(row.UnitNumber).Single();
            repository.SaveSignature(new CombinedVacationsRequestSignatureModel { VacationRequestSignatureId = signature.VacationRequestSignatureId,
                VacationRequestId = signature.VacationRequestId, UnitNumber = row.UnitNumber, Approved = (byte)reply, SignatureComment = "Signed",
                SignatureDate = DateTime.Now, Turn = (int)Lookups.Yes, UserId = 1 }, out long next);
            Assert.Equal(1, repository.OperationResult);
            Assert.Equal(0, next);
        }

        private static byte Approval(double unitNumber) =>
            Sql<byte>("SELECT MAX(DepartmentApproval) FROM WF_CombinedVacationsRequest WHERE UnitNumber = @unitNumber", new { unitNumber });

        [Fact]
        public void VacationIsSignedToItsApprovalAndARefusalRefusesTheRequest()
        {
            var (employee, track) = Hire();
            Assert.True(Answer(Open(new CombinedVacationsRequestController()).Save(Request(employee, track, Unpaid, DateTime.Today.AddDays(40), 2))).result);
            Assert.True(Answer(Open(new CombinedVacationsRequestController()).Save(Request(employee, track, Unpaid, DateTime.Today.AddDays(50), 1))).result);
            var rows = Mine(employee).OrderBy(r => r.FromDate).ToList();

            // Admin, the track's one signer, sees both waiting and signs them.
            var waiting = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(Branch, Languages.English).GetVacationRequestByUser(new RequestSearch { SrchUserId = 1, SrchEmployeeId = employee });
            Assert.Equal(2, waiting.Count);
            Sign(rows[0], Models.WorkFlow.RecordSignatures.Approve);
            Assert.Equal((byte)RequestSignatureReply.Approved, Approval(rows[0].UnitNumber));
            Sign(rows[1], Models.WorkFlow.RecordSignatures.NotApprove);
            Assert.Equal((byte)RequestSignatureReply.Rejected, Approval(rows[1].UnitNumber));

            // A signed request can no longer be deleted.
            Assert.False(Answer(Open(new CombinedVacationsRequestController()).Delete((long)rows[0].UnitNumber)).result);
        }
    }
}
