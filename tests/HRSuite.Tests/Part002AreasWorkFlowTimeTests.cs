using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using BLL.WorkFlow;
using Dapper;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's WorkFlow set-up and time requests (request types, tracks, vacations, permissions, overtime) through their controllers,
    /// on the SQL Server replacement (SSTBranch) and the web API stand-in (127.0.0.1:8090), the user admin in the session.
    /// Values are unique per run.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AreasWorkFlowTimeTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly int Employee = 700000 + new Random().Next(99999);

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            foreach (ClientApi api in new[] { ClientApi.ERP, ClientApi.Workflow, ClientApi.MainAPI, ClientApi.Attendance })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            SignedIn.Begin("wftime", user, Branch);
            return SignedIn.Open(controller);
        }

        private static ApiWorkFlowService Service() => new ApiWorkFlowService(new IntegrationManager(), null);

        private static void Execute(string sql, object values)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
                connection.Execute(sql, values);
        }

        [Fact]
        public void ARequestTypeIsSetUpAndATrackSavedForIt_AndTheBranchListsTheTimeRequestTypes()
        {
            var name = "Vacation " + Employee;
            var saved = Open(new RequestTypeApiController(Service())).Save(new ApiRequestTypeModel { RequestTypeId = 11, RequestTypeName = name }).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(saved).Data, "Success"));

            var track = Open(new TrackApiController(Service())).Save(new ApiCompleteTrackModel { RequestTypeId = 11, IsDefault = true }).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(track).Data, "success"));

            var types = (DataSourceResult)Assert.IsType<JsonResult>(Open(new RequestTypeController()).RequestType_Read(All, null, false)).Data;
            var ids = types.Data.Cast<RequestTypeModel>().Select(t => t.RequestTypeId).ToList();
            Assert.Contains(2, ids);
            Assert.Contains(11, ids);
        }

        [Fact]
        public void AVacationRequestIsSavedAndSigned_ItsStatusNamedFromTheRowsAndItsBalanceSummedFromTheMonths()
        {
            var vacations = Open(new CombinedVacationsRequestApiController(Service()));
            var saved = vacations.SaveRequest(new ApiCombinedVacationsRequestModel { EmployeeId = Employee, FromDate = DateTime.Today, ToDate = DateTime.Today.AddDays(2) }).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(saved).Data, "Status"));

            var signatures = Open(new CombinedVacationsRequestSignatureApiController(Service()));
            var refused = signatures.Save(new List<ApiCombinedVacationsRequestSignatureModel> { new ApiCombinedVacationsRequestSignatureModel { Approved = 0 } }, false, false).Result;
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(refused).Data, "result"));
            var row = new ApiCombinedVacationsRequestSignatureModel { Approved = 1 };
            var signed = signatures.Save(new List<ApiCombinedVacationsRequestSignatureModel> { row }, false, false).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(signed).Data, "result"));
            Assert.Equal(1, row.Turn);
            Assert.Equal(1, row.UserId);

            // The signer's view of the employee's history: the status is named from WF_RequestStatus.
            Execute("INSERT INTO WF_VacationRequest (EmployeeId, AddDate, FromDate, ToDate, DepartmentApproval) VALUES (@Employee, GETDATE(), GETDATE(), GETDATE(), 1), " +
                    "(@Employee, GETDATE(), GETDATE(), GETDATE(), 2)", new { Employee });
            var history = (DataSourceResult)Assert.IsType<JsonResult>(Open(new EmployeeHistoryCommonController(Service()))
                .EmployeeHistory_Read(All, new HistorySearch { RequestType = 11, HistoryEmployeeId = Employee }, true).Result).Data;
            Assert.Equal(new[] { "Approved", "Refused" }, history.Data.Cast<EmployeeRequestHistoryModel>().Select(h => h.DepartmentApprovalName).OrderBy(n => n));

            // The monthly balances of a year that closes in December: the opening balance plus each month's due less consumed and discounted.
            Execute("INSERT INTO EmployeeVacationBalance (EmployeeCode, PYear, Period, PAnnual, DueAnnual, CAnnual, DisAnnual) VALUES " +
                    "(@Employee, 2026, 1, 10, 2.5, 1, 0), (@Employee, 2026, 2, NULL, 2.5, 3, 0.5), (@Employee, 2025, 12, 99, 2.5, 0, 0)", new { Employee });
            var repository = new VacationDueRepository(Branch, Languages.English);
            var balances = repository.GetEmployeeVacationBalances(Employee);
            Assert.Equal(3, balances.Count);
            var profile = repository.GetEmployeeVacationBalanceProfile(balances, new DateTime(2026, 2, 15), null, 12, 1, 12);
            Assert.Equal(10 + 2.5 - 1 + 2.5 - 3 - 0.5, profile.TAnnual);
        }

        [Fact]
        public void TheVacationReportFilterRunsOnTheBranch_AndKeepsOnlyTheRequestsWithASalaryAdvance()
        {
            Execute("INSERT INTO SecurityUserEmployee (SecurityUserCode, EmployeeCode) VALUES (1, @Employee); " +
                    "INSERT INTO WF_VacationRequest (EmployeeId, AddDate, FromDate, ToDate, SalaryAdvanceRequired) VALUES " +
                    "(@Employee, GETDATE(), '2031-02-13', '2031-02-14', 1), (@Employee, GETDATE(), '2031-02-13', '2031-02-14', 0)", new { Employee });
            var where = Open(new CombinedVacationsRequestApiController(Service())).GetVacationRequestFilter(new RequestSearch { SrchEmployeeId = Employee,
                SrchRequestFromDate = new DateTime(2031, 2, 13), SrchRequestToDate = new DateTime(2031, 2, 14), SrchSalaryAdvanceRequired = true });
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
                Assert.Equal(1, connection.ExecuteScalar<int>("SELECT COUNT(*) FROM WF_VacationRequest " + where));
        }

        [Fact]
        public void TheVacationReportFilterToToday_KeepsARequestAddedEarlierToday()
        {
            // The request is added now, with the time of day; the report asks for requests added up to today.
            Execute("IF NOT EXISTS (SELECT 1 FROM SecurityUserEmployee WHERE SecurityUserCode = 1 AND EmployeeCode = @Employee) " +
                    "INSERT INTO SecurityUserEmployee (SecurityUserCode, EmployeeCode) VALUES (1, @Employee); " +
                    "INSERT INTO WF_VacationRequest (EmployeeId, AddDate, FromDate, ToDate) VALUES (@Employee, GETDATE(), '2031-03-13', '2031-03-13')", new { Employee });
            var where = Open(new CombinedVacationsRequestApiController(Service())).GetVacationRequestFilter(new RequestSearch { SrchEmployeeId = Employee,
                SrchFromDate = DateTime.Today, SrchToDate = DateTime.Today, SrchRequestFromDate = new DateTime(2031, 3, 13), SrchRequestToDate = new DateTime(2031, 3, 13) });
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
                Assert.Equal(1, connection.ExecuteScalar<int>("SELECT COUNT(*) FROM WF_VacationRequest " + where));
        }

        [Fact]
        public void PermissionAndOvertimeRequestsAreSavedAndSigned_AndTheWaitingSignaturesAreCountedPerSigner()
        {
            var permission = Open(new PermissionRequestApiController(Service())).Save(new ApiPermissionRequestModel
                { EmployeeId = Employee, TimePermissionCode = 1, PermissionsDate = DateTime.Today, TotalMinutes = 60 }).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(permission).Data, "status"));
            var listed = (DataSourceResult)Assert.IsType<JsonResult>(Open(new PermissionRequestApiController(Service())).PermissionRequest_Read(All, new RequestSearch()).Result).Data;
            Assert.Contains(listed.Data.Cast<PermissionRequestGridModel>(), p => p.EmployeeId == Employee && p.PermissionRequestId > 0);
            var overtime = Open(new OverTimeRequestApiController(Service())).Save(new ApiOverTimeRequestModel { EmployeeId = Employee }).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(overtime).Data, "status"));

            var permissionSigned = Open(new PermissionRequestSignatureApiController(Service()))
                .Save(new List<ApiPermissionRequestSignatureModel> { new ApiPermissionRequestSignatureModel { Approved = 1 } }).Result;
            Assert.True(Assert.IsType<Tuple<bool, string>>(Assert.IsType<JsonResult>(permissionSigned).Data).Item1);

            // Signatures waiting on the branch: only the signer's own open turn counts (Turn 0, not closed).
            int signer = Employee;
            Execute("INSERT INTO WF_OverTimeRequestSignature (OverTimeRequestId, StepNumber, UserCode, Turn, Closed) VALUES " +
                    "(1, 1, @signer, 0, 0), (1, 2, @signer, 2, 0), (2, 1, @signer, 0, 1), (3, 1, @signer, 1, 0)", new { signer });
            Assert.Equal(1, new OverTimeRequestSignatureRepository(Branch, Languages.English).GetCountByUser(signer, (int)RequestType.OverTimeRequest));
            Assert.Equal(0, new PermissionRequestSignatureRepository(Branch, Languages.English).GetCountByUser(signer, (int)RequestType.TimePermissionsRequest));
        }

        [Fact]
        public void AWaitingPermissionSignatureIsHandedOverToAnotherSigner()
        {
            long request, signature;
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
            {
                request = connection.ExecuteScalar<long>("INSERT INTO WF_PermissionRequest (EmployeeId, TimePermissionCode, PermissionsDate, TotalMinutes, MainType, " +
                    "DepartmentApproval, TrackCode, AddBy, AddDate) VALUES (@Employee, 1, GETDATE(), 60, 0, 0, 1, 1, GETDATE()); SELECT CAST(SCOPE_IDENTITY() AS BIGINT)", new { Employee });
                signature = connection.ExecuteScalar<long>("INSERT INTO WF_PermissionRequestSignature (PermissionRequestId, StepNumber, UserCode, UserId, Turn, Closed, Approved) " +
                    "VALUES (@request, 1, 1, 1, 0, 0, 0); SELECT CAST(SCOPE_IDENTITY() AS BIGINT)", new { request });
            }
            DataSourceResult Waiting(int user) => (DataSourceResult)Assert.IsType<JsonResult>(Open(new ChangeRequestsSignaturesController())
                .ChangeRequestsSignatures_Read(All, (int)RequestType.PermissionRequest, 0, user, Employee, null, null)).Data;
            Assert.Equal(signature, Assert.Single(Waiting(1).Data.Cast<ChangeRequestsSignaturesModel>()).RequestSignatureCode);

            Open(new ChangeRequestsSignaturesController()).SaveRequetsSignatures(2, new List<ChangeRequestsSignaturesModel>
                { new ChangeRequestsSignaturesModel { RequestTypeCode = (int)RequestType.PermissionRequest, RequestSignatureCode = signature } });
            Assert.Empty(Waiting(1).Data);
            Assert.Equal(request, Assert.Single(Waiting(2).Data.Cast<ChangeRequestsSignaturesModel>()).RequestCode);
            // the signer's own list of permissions to sign follows the hand-over
            Assert.Equal(1, new PermissionRequestSignatureRepository(Branch, Languages.English).GetPermissionRequestByUser(new RequestSearch { SrchUserId = 2, SrchEmployeeId = Employee }).Count);
        }

        [Fact]
        public void ASaveWithAnEmptyRequiredFieldIsRefusedAndNothingIsWritten()
        {
            var controller = Open(new RequestTypeController());
            controller.ModelState.AddModelError("RequestTypeName", "required");
            var before = (DataSourceResult)Assert.IsType<JsonResult>(Open(new RequestTypeController()).RequestType_Read(All, null, false)).Data;

            var refused = Assert.IsType<JsonResult>(controller.Save(new RequestTypeModel { RequestTypeNameEn = "x" + Employee })).Data;
            Assert.Equal(false, Member(refused, "Success"));
            var after = (DataSourceResult)Assert.IsType<JsonResult>(Open(new RequestTypeController()).RequestType_Read(All, null, false)).Data;
            Assert.Equal(before.Total, after.Total);

            var track = Open(new TrackApiController(Service()));
            track.ModelState.AddModelError("RequestTypeId", "required");
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(track.Save(new ApiCompleteTrackModel()).Result).Data, "success"));
        }

        /// <summary>The permission waiting for admin's signature, as the signer's list shows it.</summary>
        private static PermissionRequestModel WaitingPermission(string reason)
        {
            Execute("INSERT INTO WF_PermissionRequest (EmployeeId, TimePermissionCode, PermissionsDate, TotalMinutes, Reason, MainType, DepartmentApproval, TrackCode, AddBy, AddDate) " +
                    "VALUES (1, 1, GETDATE(), 45, @reason, 0, 0, 1, 1, GETDATE()); INSERT INTO WF_PermissionRequestSignature (PermissionRequestId, StepNumber, UserCode, UserId, Turn, Closed, Approved) " +
                    "SELECT PermissionRequestId, 1, 1, 1, 0, 0, 0 FROM WF_PermissionRequest WHERE Reason = @reason", new { reason });
            var listed = (DataSourceResult)Assert.IsType<JsonResult>(Open(new PermissionRequestSignatureController()).PermissionRequest_Read(All, new RequestSearch(), true)).Data;
            return Assert.Single(listed.Data.Cast<PermissionRequestModel>(), p => p.Reason == reason);
        }

        /// <summary>
        /// The site's folder as its host maps "~/" (the report definitions are read from there, the links made from "/"): an
        /// application domain of its own, where the signed-in admin's requests reach the controllers.
        /// </summary>
        public class Site : MarshalByRefObject
        {
            private static T InRequest<T>(T controller) where T : Controller
            {
                Open(controller);
                var session = HttpContext.Current.Session;
                HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("WorkFlow", "", new StringWriter()));
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("wftime", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                foreach (string key in session.Keys)
                    HttpContext.Current.Session[key] = session[key];
                controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(HttpContext.Current), new RouteData()), controller);
                return controller;
            }

            public string ReportPdf(string report)
            {
                InRequest(new PermissionRequestSignatureController());
                var answer = new ReportPermissionRequestDetailsController().Get(report);
                return answer.Content.Headers.ContentType.MediaType + " " + System.Text.Encoding.ASCII.GetString(answer.Content.ReadAsByteArrayAsync().Result);
            }

            /// <summary>The list's Sign link: the ids encrypted by Common/EncryptUrl, then the form it opens.</summary>
            public long[] SignForm(int signature, long request)
            {
                var common = InRequest(new ERPWeb.Controllers.CommonController());
                common.Url = new UrlHelper(common.ControllerContext.RequestContext, new RouteCollection());
                var url = (string)Member(((JsonResult)common.EncryptUrl(new Dictionary<string, string> { { "id", signature.ToString() },
                    { "strRequestId", request.ToString() } }, "PermissionRequestSignature", "WorkFlow")).Data, "url");
                var query = HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?')));
                var form = InRequest(new PermissionRequestSignatureController());
                form.Url = new UrlHelper(form.ControllerContext.RequestContext, new RouteCollection());
                var model = (PermissionRequestSignatureModel)((ViewResult)form.Save(query["strId"], query["strRequestId"]).Result).Model;
                return new long[] { model.PermissionRequestSignatureId, model.PermissionRequestId };
            }

            /// <summary>
            /// Refuses the permission on the signer's screen, then waits up to 20 seconds for its mobile notice thread to log the
            /// error it meets (no notice template is set up here): true once logged.
            /// </summary>
            public bool RefuseAndLogTheNoticeThreadsError(int signature, long request)
            {
                var started = DateTime.Now.AddSeconds(-1);
                var form = InRequest(new PermissionRequestSignatureController());
                form.Url = new UrlHelper(form.ControllerContext.RequestContext, new RouteCollection());
                form.Save(new List<PermissionRequestSignatureModel> { new PermissionRequestSignatureModel
                    { PermissionRequestSignatureId = signature, PermissionRequestId = request, Approved = (byte)RequestSignatureReply.Rejected, SignatureComment = "No" } });
                for (int wait = 0; wait < 100; wait++)
                {
                    if (BLL.Base.LogInterface.GetExceptionLog().Any(e => e.Date >= started && e.Title == "Error Send Firebase Notification Thread "
                                                                         && e.Message.Contains("PermissionRequestSignatureController")))
                        return true;
                    System.Threading.Thread.Sleep(200);
                }
                return false;
            }

            /// <summary>
            /// Refuses the permission on the signer's screen as a user whose mails are sent, then waits up to 20 seconds for
            /// the local mail server to catch a mail to the address: its text, or null.
            /// </summary>
            public string RefuseAndReadTheMailTo(int signature, long request, string address)
            {
                var form = InRequest(new PermissionRequestSignatureController());
                var user = (LoggedUser)HttpContext.Current.Session["LoggedUser"];
                user.IsSendMail = true;
                user.SelectedBranch.EmailFilesFolder = "~/App_Data/Branch1/EmailFiles/";
                form.Url = new UrlHelper(form.ControllerContext.RequestContext, new RouteCollection());
                form.Save(new List<PermissionRequestSignatureModel> { new PermissionRequestSignatureModel
                    { PermissionRequestSignatureId = signature, PermissionRequestId = request, Approved = (byte)RequestSignatureReply.Rejected, SignatureComment = "No" } });
                string mailDir = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "hrsuite-mail");
                for (int wait = 0; wait < 100; wait++)
                {
                    string mail = Directory.Exists(mailDir) ? Directory.GetFiles(mailDir).Select(File.ReadAllText).FirstOrDefault(m => m.Contains(address)) : null;
                    if (mail != null)
                        return mail;
                    System.Threading.Thread.Sleep(200);
                }
                return null;
            }
        }

        private static T InSite<T>(Func<Site, T> job)
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "002_ERPWeb")) + Path.DirectorySeparatorChar;
            var domain = AppDomain.CreateDomain("erpweb-wftime-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = root, PrivateBinPath = "bin", ConfigurationFile = Path.Combine(root, "Web.config") });
            domain.SetData(".appDomain", "*");
            domain.SetData(".appPath", root);
            domain.SetData(".appVPath", "/");
            domain.SetData(".hostingVirtualPath", "/");
            domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            try
            {
                return job((Site)domain.CreateInstanceFromAndUnwrap(typeof(Site).Assembly.Location, typeof(Site).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void APermissionRequestsReportIsThePdfOfItsRow_ThroughTheAreasReportRoute()
        {
            var routes = new RouteCollection();
            new WorkFlowAreaRegistration().RegisterArea(new AreaRegistrationContext("WorkFlow", routes));
            Assert.Contains(routes.OfType<Route>(), r => r.Url == "WorkFlow/api/{controller}/{id}");

            var request = WaitingPermission("report " + Employee);
            var pdf = InSite(site => site.ReportPdf("Areas/WorkFlow/Reports/PermissionRequest.trdx?name=" + request.PermissionRequestId));
            Assert.StartsWith("application/pdf %PDF", pdf);
            Assert.Contains("Report: Permission request", pdf);
            Assert.Contains("| " + request.PermissionRequestId + " | 1 |", pdf);
            Assert.Contains("| 45 | report " + Employee + " |", pdf);
        }

        [Fact]
        public void TheSignersListLinkOpensThePermissionSignFormWithItsEncryptedIds()
        {
            var request = WaitingPermission("sign " + Employee);
            var signature = request.PermissionRequestSignatures[0].PermissionRequestSignatureId;
            Assert.Equal(new long[] { signature, request.PermissionRequestId.Value }, InSite(site => site.SignForm(signature, request.PermissionRequestId.Value)));
        }

        /// <summary>
        /// A refusal signed while permissions send mobile notices: the notice thread's failure (here no notice template) is caught
        /// and logged, and the web process goes on; the refusal is kept.
        /// </summary>
        [Fact]
        public void APermissionRefusedWithMobileNoticesOnLogsTheNoticeThreadsFailureAndIsKept()
        {
            var request = WaitingPermission("refuse " + Employee);
            var signature = request.PermissionRequestSignatures[0].PermissionRequestSignatureId;
            bool mobile;
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
                mobile = connection.ExecuteScalar<bool>("SELECT IsMobile FROM WF_RequestType WHERE RequestTypeId = 2");
            Execute("UPDATE WF_RequestType SET IsMobile = 1 WHERE RequestTypeId = 2", null);
            try
            {
                Assert.True(InSite(site => site.RefuseAndLogTheNoticeThreadsError(signature, request.PermissionRequestId.Value)));
            }
            finally
            {
                Execute("UPDATE WF_RequestType SET IsMobile = @mobile WHERE RequestTypeId = 2", new { mobile });
            }
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
                Assert.Equal(2, connection.ExecuteScalar<int>("SELECT DepartmentApproval FROM WF_PermissionRequest WHERE PermissionRequestId = @id", new { id = request.PermissionRequestId }));
        }

        /// <summary>
        /// A permission refused while permissions send e-mail notices: the mail job finds the request's permission type by the
        /// code the request holds, and the employee the request is for gets the mail naming it.
        /// </summary>
        [Fact]
        public void APermissionRefusedWithEmailNoticesOnMailsItsEmployeeNamingThePermissionType()
        {
            string address = "permission" + Employee + "@hrsuite.local";
            long request;
            int signature;
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
            {
                int employee = connection.ExecuteScalar<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
                connection.Execute("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, EMail) VALUES (@employee, N'Mailed', N'Mailed', 1, @address); " +
                    "INSERT INTO SecurityUser (UserName, Name, EmployeeCode, RecieveEmailNotifications) VALUES (@address, N'Mailed', @employee, 1); " +
                    "INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Subject, Body, IsDefault) SELECT c, N'Permission signed', N'Permission signed', " +
                    "N'<p>@Model.EmployeeName: @Model.PermissionTypeName</p>', 1 FROM (VALUES (237), (238), (239)) AS t(c) " +
                    "WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate WHERE EmailTemplateTypeCode = t.c)", new { employee, address });
                request = connection.ExecuteScalar<long>("INSERT INTO WF_PermissionRequest (EmployeeId, TimePermissionCode, PermissionsDate, TotalMinutes, MainType, " +
                    "DepartmentApproval, TrackCode, AddBy, AddDate) VALUES (@employee, 1, GETDATE(), 60, 0, 0, 1, 1, GETDATE()); SELECT CAST(SCOPE_IDENTITY() AS BIGINT)", new { employee });
                signature = connection.ExecuteScalar<int>("INSERT INTO WF_PermissionRequestSignature (PermissionRequestId, StepNumber, UserCode, UserId, Turn, Closed, Approved) " +
                    "VALUES (@request, 1, 1, 1, 0, 0, 0); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { request });
            }
            Execute("UPDATE WF_RequestType SET SendEmailNotification = 1, SenderHostName = N'127.0.0.1', SenderPort = 2525, SenderFrom = N'hr@hrsuite.local' WHERE RequestTypeId = 2", null);
            try
            {
                Assert.Contains("Mailed: Personal permission", InSite(site => site.RefuseAndReadTheMailTo(signature, request, address)));
            }
            finally
            {
                Execute("UPDATE WF_RequestType SET SendEmailNotification = 0, SenderHostName = NULL, SenderPort = NULL, SenderFrom = NULL WHERE RequestTypeId = 2", null);
            }
        }
    }
}
