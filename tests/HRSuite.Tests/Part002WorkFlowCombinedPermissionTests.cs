using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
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
    /// 002's older WorkFlow time permission and track screens on the SQL Server replacement (database SSTBranch), through their
    /// controllers with the user admin (employee 1) in the session. Each test makes its own employee, track and permission type.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowCombinedPermissionTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            SignedIn.Begin("wftime1", user, Branch);
            HttpContext.Current.Session["Token"] = "test";
            controller.Url = new AreaUrl(SignedIn.Open(controller).ControllerContext.RequestContext);
            return controller;
        }

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        /// <summary>A new employee, a one-step permission track admin signs, and a new permission type with the given limits.</summary>
        private static (int employee, int track, byte type) Hire(int? maxMinutes = null, int? maxPerDay = null)
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, HiringDate) VALUES (@employee, @name, N'موظف', 1, 1, @hired)",
                new { employee, name = "Permission " + employee, hired = DateTime.Today.AddYears(-1) });
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, 2, 1)",
                new { name = "Permission track " + employee });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1)", new { track });
            byte type = Sql<byte>("SELECT CAST(ISNULL(MAX(TimePermissionTypeCode), 0) + 1 AS tinyint) FROM TimePermissionsType WHERE TimePermissionTypeCode < 255");
            Sql<int>("DELETE FROM TimePermissionsType WHERE TimePermissionTypeCode = @type; INSERT INTO TimePermissionsType (TimePermissionTypeCode, Name, Arabic_Name, MaxMinutes, MaxRequestsPerDay) " +
                "VALUES (@type, @name, N'استئذان', @maxMinutes, @maxPerDay)", new { type, name = "Type " + employee, maxMinutes, maxPerDay });
            return (employee, track, type);
        }

        private static PermissionRequestModel Request(int employee, int track, byte type, int fromHour, int minutes) => new PermissionRequestModel
        {
            EmployeeId = employee, TimePermissionCode = type, PermissionsDate = DateTime.Today, TimeFrom = TimeSpan.FromHours(fromHour),
            TimeTo = TimeSpan.FromHours(fromHour).Add(TimeSpan.FromMinutes(minutes)), TotalMinutes = minutes, TrackCode = track, AddBy = 1, AddDate = DateTime.Now, Reason = "Doctor"
        };

        /// <summary>
        /// The screen's save ends by building its notices' signature link through EncryptionManager, whose key Mono's web
        /// configuration cannot read in a test host (the site reads it): the request is filed by the repositories the save calls,
        /// with the signature row the save makes for the track's one step (admin, its turn).
        /// </summary>
        private static long File(PermissionRequestModel request)
        {
            long id = new BLL.WorkFlow.PermissionRequestRepository(Branch, Languages.English).Add(request);
            new BLL.WorkFlow.PermissionRequestSignatureRepository(Branch, Languages.English).AddRange(new List<PermissionRequestSignatureModel>
                { new PermissionRequestSignatureModel { PermissionRequestId = id, StepNumber = 1, UserId = 1, Turn = (int)RequestTurn.ActionMode } });
            return id;
        }

        [Fact]
        public void PermissionIsFiledListedAndSignedToItsApproval()
        {
            var (employee, track, type) = Hire();
            var request = Request(employee, track, type, 9, 60);
            Answer(true, Open(new PermissionRequestController()).ValidatePermissionRequest(request));
            File(request);

            var mine = Rows<PermissionRequestModel>(Open(new PermissionRequestController()).PermissionRequest_Read(All, new RequestSearch { SrchEmployeeId = employee })).Single();
            Assert.Equal(TimeSpan.FromHours(10), mine.TimeTo);
            Assert.Equal(track, mine.TrackCode);

            // The track's one step waits for admin; admin's approval approves the request.
            var waiting = new BLL.WorkFlow.PermissionRequestSignatureRepository(Branch, Languages.English)
                .GetPermissionRequestByUser(new RequestSearch { SrchUserId = 1, SrchEmployeeId = employee }).Single().PermissionRequestSignatures.Single();
            Assert.Equal(mine.PermissionRequestId, waiting.PermissionRequestId);
            // The signature screen's save, by the repository it calls (its notices' link is built as the request screen's).
            var signature = new PermissionRequestSignatureModel { PermissionRequestSignatureId = waiting.PermissionRequestSignatureId, PermissionRequestId = waiting.PermissionRequestId,
                Approved = (byte)RequestSignatureReply.Approved, Turn = 1, UserId = 1, SignatureDate = DateTime.Now };
            Assert.Equal(0, new BLL.WorkFlow.PermissionRequestSignatureRepository(Branch, Languages.English).SaveSignature(signature, out long next));
            Assert.Equal((byte)RequestState.Approved, Sql<byte>("SELECT DepartmentApproval FROM WF_PermissionRequest WHERE PermissionRequestId = @id", new { id = mine.PermissionRequestId }));

            // A signed request can no longer be deleted by its creator.
            Answer(false, Open(new PermissionRequestController()).Delete(mine.PermissionRequestId.Value));
        }

        [Fact]
        public void PermissionTypeLimitsAndAnOverlapRefuseARequestAndAnUnsignedRequestIsDeleted()
        {
            var (employee, track, type) = Hire(maxMinutes: 60, maxPerDay: 2);
            // Longer than the type allows.
            Answer(false, Open(new PermissionRequestController()).ValidatePermissionRequest(Request(employee, track, type, 9, 90)));
            File(Request(employee, track, type, 9, 60));
            // Over the first one's hour, then a third in the day.
            Answer(false, Open(new PermissionRequestController()).ValidatePermissionRequest(Request(employee, track, type, 9, 30)));
            File(Request(employee, track, type, 11, 30));
            Answer(false, Open(new PermissionRequestController()).ValidatePermissionRequest(Request(employee, track, type, 13, 30)));

            var rows = Rows<PermissionRequestModel>(Open(new PermissionRequestController()).PermissionRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }));
            Assert.Equal(2, rows.Count);
            foreach (var row in rows)
                Answer(true, Open(new PermissionRequestController()).Delete(row.PermissionRequestId.Value));
            Assert.Empty(Rows<PermissionRequestModel>(Open(new PermissionRequestController()).PermissionRequest_Read(All, new RequestSearch { SrchEmployeeId = employee })));
            Assert.Equal(0, Sql<int>("SELECT COUNT(1) FROM WF_PermissionRequestSignature s WHERE NOT EXISTS (SELECT 1 FROM WF_PermissionRequest r WHERE r.PermissionRequestId = s.PermissionRequestId)"));
        }

        /// <summary>
        /// A request filed for two employees at once while the permission type sends mobile notices: each employee's request is
        /// saved on his own track, and the save answers success (the notices, sent to users with a mobile token, go to none here).
        /// The save builds its notices' signature link, so it runs in an application domain rooted at the site.
        /// </summary>
        [Fact]
        public void PermissionIsFiledForTwoEmployeesAtOnceWithMobileNoticesOn() =>
            SiteDomain.Run("erpweb-wftime", typeof(Part002WorkFlowCombinedPermissionTests), nameof(PermissionIsFiledForTwoEmployeesAtOnceWithMobileNoticesOnInSite));

        private static void PermissionIsFiledForTwoEmployeesAtOnceWithMobileNoticesOnInSite()
        {
            var (first, firstTrack, type) = Hire();
            var (second, secondTrack, _) = Hire();
            Sql<int>("INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId) VALUES (@first, 2, @firstTrack), (@second, 2, @secondTrack)",
                new { first, firstTrack, second, secondTrack });
            bool mobile = Sql<bool>("SELECT IsMobile FROM WF_RequestType WHERE RequestTypeId = 2");
            Sql<int>("UPDATE WF_RequestType SET IsMobile = 1 WHERE RequestTypeId = 2");
            try
            {
                var request = Request(first, firstTrack, type, 9, 60);
                request.EmployeeCodes = first + "," + second;
                Answer(true, Open(new PermissionRequestController()).Save(request));
            }
            finally
            {
                Sql<int>("UPDATE WF_RequestType SET IsMobile = @mobile WHERE RequestTypeId = 2", new { mobile });
            }
            foreach (var (employee, track) in new[] { (first, firstTrack), (second, secondTrack) })
                Assert.Equal(track, Sql<int>("SELECT TrackCode FROM WF_PermissionRequest WHERE EmployeeId = @employee", new { employee }));
        }

        [Fact]
        public void TrackIsWrittenWithItsStepsListedEditedAndDeletedOnceNoEmployeeIsOnIt()
        {
            string name = "Track " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var track = new TrackModel { TrackName = name, TrackNameEn = name, RequestTypeId = (int)RequestType.PermissionRequest, IsOrdered = true,
                WF_TrackDetail = new List<TrackDetailModel> { new TrackDetailModel { UniqueId = "2_0" }, new TrackDetailModel { UserId = 1 } } };
            Answer(true, Open(new TrackController()).CheckTrackOptions(track));
            Answer(true, Open(new TrackController()).Save(track));

            var listed = Rows<TrackModel>(Open(new TrackController()).Track_Read(All, new SerchEmpTrackModel())).Single(t => t.TrackNameEn == name);
            var form = (TrackModel)Assert.IsType<ViewResult>(Open(new TrackController()).Save(listed.TrackId)).Model;
            Assert.Equal(new[] { 1, 2 }, form.WF_TrackDetail.Select(d => d.StepNumber));
            Assert.Equal((int)UserTypes.DirectManager, form.WF_TrackDetail[0].UserTypeId);
            Assert.Equal(1, form.WF_TrackDetail[1].UserId);

            form.WF_TrackDetail = new List<TrackDetailModel> { new TrackDetailModel { UserId = 1 } };
            Answer(true, Open(new TrackController()).Save(form));
            Assert.Equal(1, Sql<int>("SELECT COUNT(1) FROM WF_TrackDetail WHERE TrackId = @id", new { id = listed.TrackId }));

            // A second default track of the request type is refused.
            Sql<int>("IF NOT EXISTS (SELECT 1 FROM WF_Track WHERE RequestTypeId = 2 AND IsDefault = 1) INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault) VALUES (N'x', N'x', 2, 1)");
            form.IsDefault = true;
            Answer(false, Open(new TrackController()).CheckTrackOptions(form));

            Sql<int>("INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId) VALUES (1, 2, @id)", new { id = listed.TrackId });
            Answer(false, Open(new TrackController()).Delete(listed.TrackId));
            Sql<int>("DELETE FROM WF_EmployeeTrack WHERE TrackId = @id", new { id = listed.TrackId });
            Answer(true, Open(new TrackController()).Delete(listed.TrackId));
            Assert.DoesNotContain(Rows<TrackModel>(Open(new TrackController()).Track_Read(All, new SerchEmpTrackModel())), t => t.TrackNameEn == name);
        }
    }
}
