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
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's older overtime final signature screen on the SQL Server replacement, signed in as admin (employee 1): an overtime
    /// request is filed through OverTimeRequestController, approved on its track and given its final signatures (as the signature
    /// screen does when WFOverTimeFinalRequired is on); its final signature then takes the minutes of that day's attendance.
    /// Each run asks for days of its own, far ahead.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowOverTimeFinalTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly DateTime Day = DateTime.Today.AddDays(60000 + new Random().Next(50000));
        private static readonly DataSourceRequest All = new DataSourceRequest { Page = 1, PageSize = 100000 };

        static Part002WorkFlowOverTimeFinalTests()
        {
            // Signature rows that name no request would be taken for the signatures of a new request with that number.
            Sql<int>("DELETE FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId NOT IN (SELECT OverTimeRequestId FROM WF_OverTimeRequest)");
            Sql<int>("DELETE FROM WF_OverTimeRequestFinalSignature WHERE OverTimeRequestId NOT IN (SELECT OverTimeRequestId FROM WF_OverTimeRequest)");
        }

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser
            {
                UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1, UserEmployees = new List<int> { 1 },
                UserPrivileges = Enumerable.Range(1, 60000).ToList(), Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }
            };
            SignedIn.Begin("otfinal", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        /// <summary>
        /// A request of 06:00 to 16:00 (600 minutes) on the day, with attendance 08:00 to 16:30 that day, approved on its track, its
        /// final signatures laid out; the waiting final signature of admin comes back.
        /// </summary>
        private static OverTimeRequestFinalSignatureModel InFinalApproval(DateTime day)
        {
            Sql<int>("INSERT INTO TimeAttendance (EmployeeCode, AttendanceDate, TimeIn, TimeOut) VALUES (1, @day, N'08:00', N'16:30')", new { day });
            var form = (OverTimeRequestModel)Assert.IsType<PartialViewResult>(Open(new OverTimeRequestController()).Save(null, false)).Model;
            form.RequestDate = day;
            form.TimeFrom = new TimeSpan(6, 0, 0);
            form.TimeTo = new TimeSpan(16, 0, 0);
            form.OvertimeTypeCode = 1;
            form.Factor = 1.25;
            form.MinutesCount = 600;
            form.HoursCount = 10;
            form.HoursCountAfterFactor = 12.5;
            form.MinutesCountAfterFactor = 750;
            Assert.Equal(true, Field(Open(new OverTimeRequestController()).Save(form), "success"));

            var request = new BLL.WorkFlow.OverTimeRequestRepository(Branch, Languages.English).GetById(
                Sql<long>("SELECT MAX(OverTimeRequestId) FROM WF_OverTimeRequest WHERE EmployeeId = 1 AND RequestDate = @day", new { day }));
            var signatures = new BLL.WorkFlow.OverTimeRequestSignatureRepository(Branch, Languages.English);
            signatures.SaveSignature(new OverTimeRequestSignatureModel
            {
                OverTimeRequestSignatureId = Sql<int>("SELECT OverTimeRequestSignatureId FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId = @OverTimeRequestId AND Turn = 0", request),
                OverTimeRequestId = request.OverTimeRequestId.Value, Approved = 1, Turn = 1, UserId = 1, SignatureDate = DateTime.Now
            }, out long next, out int step);
            request = new BLL.WorkFlow.OverTimeRequestRepository(Branch, Languages.English).GetById(request.OverTimeRequestId.Value);
            Assert.Equal((byte)1, request.DepartmentApproval);
            string error = null;
            var mailing = new List<EmployeeModel>();
            var users = new List<int>();
            Assert.True(signatures.SaveOverTimeFinalSignatures(request, true, ref error, ref mailing, ref users));

            return ((List<OverTimeRequestFinalSignatureModel>)((DataSourceResult)Assert.IsType<JsonResult>(Open(new OverTimeRequestFinalSignatureController())
                .OverTimeRequestFinal_Read(All, new RequestSearch(), true)).Data).Data).Single(r => r.OverTimeRequestId == request.OverTimeRequestId);
        }

        /// <summary>
        /// The controller's save runs in a domain that reads the site's Web.config: it builds the notices' link with EncryptionManager,
        /// whose key is a setting there.
        /// </summary>
        public class Site : MarshalByRefObject
        {
            public string Save(int signatureId, long requestId, byte approved, double? actualMinutes, string comment, int? effect, bool fromSaveIndex)
            {
                var model = new OverTimeRequestFinalSignatureModel { OverTimeRequestFinalSignatureId = signatureId, OverTimeRequestId = requestId, Approved = approved,
                    ActualMinutes = actualMinutes, SignatureComment = comment, OvertimeEffectCode = effect, OvertimeTypeCode = 1 };
                var data = ((JsonResult)Open(new OverTimeRequestFinalSignatureController()).Save(new List<OverTimeRequestFinalSignatureModel> { model }, fromSaveIndex)).Data;
                var answer = (Tuple<bool, string>)data;
                return answer.Item1 + " " + answer.Item2;
            }
        }

        private static void InSite(bool expected, Func<Site, string> job) => SiteDomain.Run<Site>("erpweb-otfinal", site =>
        {
            string answer = job(site);
            Assert.True(answer.StartsWith(expected.ToString()), answer);
        });

        [Fact]
        public void TheFinalSignatureTakesTheMinutesOfTheDaysAttendance_AndFinallyApprovesTheRequest()
        {
            var waiting = InFinalApproval(Day);

            // 600 minutes asked, 510 in the attendance (08:00 to 16:30): the smaller counts.
            var figured = ((List<OverTimeRequestCalculateEmpOvertimeView>)((DataSourceResult)Assert.IsType<JsonResult>(Open(new OverTimeRequestFinalSignatureController())
                .CalculateEmployeesOvertimeFinal_Read(All, new RequestSearch(), true)).Data).Data).Single(r => r.OverTimeRequestId == waiting.OverTimeRequestId);
            Assert.Equal(510, figured.ActualMinutes);
            Assert.Equal("08:00", figured.OverTimeFromAttandance);

            // The list's save (fromSaveIndex) works the minutes out again from the attendance.
            InSite(true, site => site.Save(waiting.OverTimeRequestFinalSignatureId, waiting.OverTimeRequestId, 1, null, null, waiting.OvertimeEffectCode, true));

            Assert.Equal(510, Sql<double>("SELECT ActualMinutes FROM WF_OverTimeRequestFinalSignature WHERE OverTimeRequestFinalSignatureId = @OverTimeRequestFinalSignatureId AND Turn = 1 AND Approved = 1", waiting));
            Assert.Equal(1, Sql<int>("SELECT FinalApproval FROM WF_OverTimeRequest WHERE OverTimeRequestId = @OverTimeRequestId", waiting));
            Assert.Equal(0, Sql<int>("SELECT COUNT(1) FROM WF_OverTimeRequestFinalSignature WHERE OverTimeRequestId = @OverTimeRequestId AND Turn = 0", waiting));
        }

        [Fact]
        public void MinutesOverTheMaximumAreRefused_AndARefusedFinalSignatureRefusesTheRequest()
        {
            var waiting = InFinalApproval(Day.AddDays(1));

            // 800 minutes are over the 12 hours of WFMaxOverTimeHoursCount: nothing is saved.
            InSite(false, site => site.Save(waiting.OverTimeRequestFinalSignatureId, waiting.OverTimeRequestId, 1, 800, null, null, false));
            Assert.Equal(0, Sql<int>("SELECT Turn FROM WF_OverTimeRequestFinalSignature WHERE OverTimeRequestFinalSignatureId = @OverTimeRequestFinalSignatureId", waiting));

            InSite(true, site => site.Save(waiting.OverTimeRequestFinalSignatureId, waiting.OverTimeRequestId, 2, null, "not worked", null, false));
            Assert.Equal(2, Sql<int>("SELECT FinalApproval FROM WF_OverTimeRequest WHERE OverTimeRequestId = @OverTimeRequestId", waiting));
        }
    }
}
