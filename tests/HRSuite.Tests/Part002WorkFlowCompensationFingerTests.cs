using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using BLL.Common;
using BLL.Personal;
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
    /// 002's older fingerprint and compensation (day of rest) request screens on the SQL Server replacement, signed in as admin:
    /// a request of an employee of the run is filed on its type's default track (one step signed by admin), found in admin's
    /// signature list and signed to its status; a compensation then goes through its final approval, whose amounts come from
    /// the day's attendance. A request's details and signatures show to admin, who filed or signs it, and not to another user.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowCompensationFingerTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly DataSourceRequest All = new DataSourceRequest { Page = 1, PageSize = 100000 };

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        /// <summary>A new employee of the run (section and manager of admin's employee do not matter: the tracks' steps name admin).</summary>
        private static int NewEmployee()
        {
            int code = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode) VALUES (@code, @Run, @Run, 1, 1)", new { code, Run });
            return code;
        }

        private static int DefaultTrack(RequestType type) => Sql<int>("SELECT TrackId FROM WF_Track WHERE RequestTypeId = @type AND IsDefault = 1", new { type = (int)type });

        /// <summary>The controller with admin (by default) or another user of all privileges signed in.</summary>
        private static T Open<T>(T controller, int userCode = 1) where T : Controller
        {
            var user = new LoggedUser { UserCode = userCode, UserName = "admin", IsAdmin = 1, EmployeeCode = userCode, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            SignedIn.Begin("wftime2", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static FingerPrintRequestModel Fingerprint(int employee, TimeSpan time) => new FingerPrintRequestModel
        {
            EmployeeId = employee, FingerPrintTypeCode = 1, RequestDate = DateTime.Today, RequestTime = time, Reason = Run,
            TrackCode = DefaultTrack(RequestType.FingerPrintRequest), RecordAddBy = 1, RecordAddDate = DateTime.Now
        };

        private static FingerPrintRequestModel WaitingFingerprint(int employee) =>
            Rows<FingerPrintRequestModel>(Open(new FingerPrintRequestSignatureController()).FingerPrintRequest_Read(All, new RequestSearch(), true)).Single(r => r.EmployeeId == employee);

        private static ActionResult SignFingerprint(FingerPrintRequestModel waiting, SignatureActions reply) =>
            Open(new FingerPrintRequestSignatureController()).Save(new List<FingerPrintRequestSignatureModel> { new FingerPrintRequestSignatureModel
            {
                FingerPrintRequestSignatureId = waiting.FingerPrintRequestSignatureId, FingerPrintRequestId = waiting.FingerPrintRequestId.Value, Approved = (byte)reply, SignatureComment = Run
            } });

        [Fact]
        public void AFingerprintRequestIsFiledAndSignedToApproved()
        {
            int employee = NewEmployee();
            var request = Fingerprint(employee, new TimeSpan(8, 5, 0));
            Answer(true, Open(new FingerPrintRequestController()).ValidateFingerPrintRequest(request));
            Answer(true, Open(new FingerPrintRequestController()).Save(request));

            var waiting = WaitingFingerprint(employee);
            Answer(true, SignFingerprint(waiting, SignatureActions.Approve));
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_FingerPrintRequest WHERE FingerPrintRequestId = @id", new { id = waiting.FingerPrintRequestId }));
            // The row was signed: a second reply on it is refused.
            Answer(false, SignFingerprint(waiting, SignatureActions.Approve));
        }

        [Fact]
        public void ASecondFingerprintOfTheDayIsRefusedAndARefusedOneEndsRefused()
        {
            int employee = NewEmployee();
            Answer(true, Open(new FingerPrintRequestController()).Save(Fingerprint(employee, new TimeSpan(8, 5, 0))));
            // The type allows one request a day.
            Answer(false, Open(new FingerPrintRequestController()).ValidateFingerPrintRequest(Fingerprint(employee, new TimeSpan(17, 0, 0))));

            var waiting = WaitingFingerprint(employee);
            Answer(true, SignFingerprint(waiting, SignatureActions.Refuse));
            Assert.Equal(2, Sql<int>("SELECT DepartmentApproval FROM WF_FingerPrintRequest WHERE FingerPrintRequestId = @id", new { id = waiting.FingerPrintRequestId }));
        }

        [Fact]
        public void AFingerprintRequestShowsItsDetailsAndSignaturesToItsOwnerOnly()
        {
            int employee = NewEmployee();
            Answer(true, Open(new FingerPrintRequestController()).Save(Fingerprint(employee, new TimeSpan(8, 5, 0))));
            long id = Sql<long>("SELECT FingerPrintRequestId FROM WF_FingerPrintRequest WHERE EmployeeId = @employee", new { employee });

            var details = Assert.IsType<ViewResult>(Open(new FingerPrintRequestController()).Details(id));
            Assert.Equal(employee, Assert.IsType<FingerPrintRequestModel>(details.Model).EmployeeId);
            Assert.NotEmpty(Assert.IsType<List<FingerPrintRequestSignatureModel>>(Assert.IsType<ViewResult>(Open(new FingerPrintRequestController()).FingerPrintRequestSignatures(id)).Model));
            // User 2 neither added the request nor is its employee or has him among his employees.
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new FingerPrintRequestController(), 2).Details(id)).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new FingerPrintRequestController(), 2).FingerPrintRequestSignatures(id)).ViewName);
        }

        /// <summary>A day of rest compensated as leave by the day at 1.5 (the first data's compensation type), the day at least a week ahead.</summary>
        private static CompensationRequestForADayOfRestModel Compensation(int employee, DateTime day) => new CompensationRequestForADayOfRestModel
        {
            EmployeeCode = employee, CompensationAllowanceTypeCode = 1, AllowanceType = (int)CompensationAllowanceTypesEnum.Leave,
            FactorTypeCode = (int)CompensationRequestDayFactorTypes.Day, Factor = 1.5, DependOn = (int)CompensationDependOn.Attendance, RequestDate = day,
            Reason = Run, TrackCode = DefaultTrack(RequestType.CompensationRequestForADayOfRest), RecordAddBy = 1, RecordAddDate = DateTime.Now
        };

        private static CompensationRequestForADayOfRestModel FiledCompensation(int employee, DateTime day)
        {
            Answer(true, Open(new CompensationRequestForADayOfRestController()).ValidateCompensationRequestForADayOfRest(Compensation(employee, day)));
            Answer(true, Open(new CompensationRequestForADayOfRestController()).Save(Compensation(employee, day)));
            return Rows<CompensationRequestForADayOfRestModel>(Open(new CompensationDayOfRestRequestSignatureController())
                .CompensationRequestForADayOfRest_Read(All, new RequestSearch(), true)).Single(r => r.EmployeeCode == employee);
        }

        /// <summary>
        /// The compensation signature screens link each signature to its form, and the links are encrypted with the site's
        /// settings: they are signed in an application domain of the site's folder, where its Web.config is read.
        /// </summary>
        public class Site : MarshalByRefObject
        {
            private static string Flag(ActionResult result)
            {
                var data = ((JsonResult)result).Data;
                var values = data.GetType().GetProperties().Select(p => p.GetValue(data)).ToList();
                return values.OfType<bool>().First() + " " + values.OfType<string>().FirstOrDefault();
            }

            public string Sign(int signatureId, long requestId, byte reply) =>
                Flag(Open(new CompensationDayOfRestRequestSignatureController()).Save(new List<CompensationRequestForADayOfRestSignatureModel> { new CompensationRequestForADayOfRestSignatureModel
                {
                    CompensationRequestForADayOfRestSignatureId = signatureId, CompensationRequestForADayOfRestId = requestId, Approved = reply, SignatureComment = Run
                } }));

            /// <summary>The final signature as its list's form saves it (fromSaveIndex: the amounts worked out from the request's day).</summary>
            public string SignFinal(int signatureId, long requestId) =>
                Flag(Open(new CompensationRequestFinalDayRestSignatureController()).Save(new List<CompensationRequestFinalDayRestSignatureModel>
                {
                    new CompensationRequestFinalDayRestSignatureModel { CompensationRequestFinalDayRestSignatureId = signatureId, CompensationRequestForADayOfRestId = requestId,
                        Approved = (byte)SignatureActions.Approve, SignatureComment = Run }
                }, true));

            /// <summary>The final signature as its own form saves it, with the days after the factor the signer gives.</summary>
            public string SignFinalWithDays(int signatureId, long requestId, double days) =>
                Flag(Open(new CompensationRequestFinalDayRestSignatureController()).Save(new List<CompensationRequestFinalDayRestSignatureModel>
                {
                    new CompensationRequestFinalDayRestSignatureModel { CompensationRequestFinalDayRestSignatureId = signatureId, CompensationRequestForADayOfRestId = requestId,
                        Approved = (byte)SignatureActions.Approve, SignatureComment = Run, CompensationDayAfterFactor = days }
                }, false));

            /// <summary>The final signature approved in a batch whose second row has no reply chosen.</summary>
            public string SignFinalBesideARowWithNoReply(int signatureId, long requestId) =>
                Flag(Open(new CompensationRequestFinalDayRestSignatureController()).Save(new List<CompensationRequestFinalDayRestSignatureModel>
                {
                    new CompensationRequestFinalDayRestSignatureModel { CompensationRequestFinalDayRestSignatureId = signatureId, CompensationRequestForADayOfRestId = requestId,
                        Approved = (byte)SignatureActions.Approve, SignatureComment = Run },
                    new CompensationRequestFinalDayRestSignatureModel { CompensationRequestFinalDayRestSignatureId = int.MaxValue, CompensationRequestForADayOfRestId = requestId }
                }, true));

            public string Cancel(long requestId) => Flag(Open(new CompensationRequestForADayOfRestController()).Cancel(requestId));
        }

        private static void InSite(bool expected, Func<Site, string> job) => SiteDomain.Run<Site>("erpweb-wftime2", site =>
        {
            string answer = job(site);
            Assert.True(answer.StartsWith(expected.ToString()), answer);
        });

        [Fact]
        public void ACompensationIsSignedThenFinallyApprovedWithTheLeaveItsAttendanceEarns()
        {
            int employee = NewEmployee();
            var day = DateTime.Today.AddDays(7 + new Random().Next(300));
            // Six hours worked on the day of rest, of an eight-hour working day (WFDailyWorkingHours).
            Sql<int>("INSERT INTO TimeAttendance (EmployeeCode, AttendanceDate, TimeIn, TimeOut) VALUES (@employee, @day, N'08:00', N'14:00')", new { employee, day });
            var waiting = FiledCompensation(employee, day);
            InSite(true, site => site.Sign(waiting.CompensationRequestForADayOfRestSignatureId, waiting.CompensationRequestForADayOfRestId.Value, (byte)SignatureActions.Approve));

            long id = waiting.CompensationRequestForADayOfRestId.Value;
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_CompensationRequestForADayOfRest WHERE CompensationRequestForADayOfRestId = @id", new { id }));
            var final = Rows<CompensationRequestFinalDayRestSignatureModel>(Open(new CompensationRequestFinalDayRestSignatureController())
                .CompensationRequestFinal_Read(All, new RequestSearch(), true)).Single(r => r.CompensationRequestForADayOfRestId == id);
            InSite(true, site => site.SignFinal(final.CompensationRequestFinalDayRestSignatureId, id));

            Assert.Equal(1, Sql<int>("SELECT FinalApproval FROM WF_CompensationRequestForADayOfRest WHERE CompensationRequestForADayOfRestId = @id", new { id }));
            // 6 of 8 hours at 1.5 days a day.
            Assert.Equal(1.125, Sql<double>("SELECT CompensationDayAfterFactor FROM WF_CompensationRequestFinalDayRestSignature WHERE CompensationRequestFinalDayRestSignatureId = @sid",
                new { sid = final.CompensationRequestFinalDayRestSignatureId }), 3);
        }

        [Fact]
        public void AFinalSignatureSavedBesideARowWithNoReplyIsAnsweredAsSavedWithErrorsInSomeRows()
        {
            var waiting = FiledCompensation(NewEmployee(), DateTime.Today.AddDays(7 + new Random().Next(300)));
            long id = waiting.CompensationRequestForADayOfRestId.Value;
            InSite(true, site => site.Sign(waiting.CompensationRequestForADayOfRestSignatureId, id, (byte)SignatureActions.Approve));
            var final = Rows<CompensationRequestFinalDayRestSignatureModel>(Open(new CompensationRequestFinalDayRestSignatureController())
                .CompensationRequestFinal_Read(All, new RequestSearch(), true)).Single(r => r.CompensationRequestForADayOfRestId == id);

            InSite(true, site => site.SignFinalBesideARowWithNoReply(final.CompensationRequestFinalDayRestSignatureId, id));
            Assert.Equal(1, Sql<int>("SELECT FinalApproval FROM WF_CompensationRequestForADayOfRest WHERE CompensationRequestForADayOfRestId = @id", new { id }));
        }

        [Fact]
        public void AReturnedCompensationIsMailedWithTheWaitingTemplateAsTheOtherScreensDo()
        {
            var request = Compensation(1, DateTime.Today);
            var mailBody = typeof(CompensationDayOfRestRequestSignatureController).GetMethod("MailBody", BindingFlags.Instance | BindingFlags.NonPublic);
            Func<byte, EmailTemplateModel> mail = reply => (EmailTemplateModel)mailBody.Invoke(Open(new CompensationDayOfRestRequestSignatureController()), new object[]
                { "link", request, reply, null, null, new EmployeeRepository(Branch, Languages.English), new EmailTemplateRepository(Branch, Languages.English), null });

            var returned = mail((byte)SignatureActions.Inverse);
            Assert.Equal(mail((byte)SignatureActions.PENDING).Subject, returned.Subject);
            Assert.Contains("link", returned.Body);
        }

        [Fact]
        public void AFinalSignatureThatCannotBeSavedIsNeitherSavedNorAnsweredAsSaved()
        {
            long id = FiledCompensation(NewEmployee(), DateTime.Today.AddDays(7 + new Random().Next(300))).CompensationRequestForADayOfRestId.Value;
            // No such final signature.
            InSite(false, site => site.SignFinal(int.MaxValue, id));

            // The first final signer gave 1.5 days; the second, admin, gives none.
            Sql<int>("INSERT INTO WF_CompensationRequestFinalDayRestSignature (CompensationRequestForADayOfRestId, StepNumber, UserId, UserCode, Turn, Approved, Closed, CompensationDayAfterFactor) " +
                     "VALUES (@id, 1, 2, 2, 1, 1, 1, 1.5)", new { id });
            int second = Sql<int>("INSERT INTO WF_CompensationRequestFinalDayRestSignature (CompensationRequestForADayOfRestId, StepNumber, UserId, UserCode, Turn, Approved, Closed) " +
                                  "VALUES (@id, 2, 1, 1, 0, 0, 0); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { id });
            InSite(false, site => site.SignFinalWithDays(second, id, 0));
            Assert.Equal(0, Sql<int>("SELECT Approved FROM WF_CompensationRequestFinalDayRestSignature WHERE CompensationRequestFinalDayRestSignatureId = @second", new { second }));
        }

        [Fact]
        public void ACompensationCancelledOnATypeNotSentToMobilesIsAnsweredWithItsMessage()
        {
            long id = FiledCompensation(NewEmployee(), DateTime.Today.AddDays(7 + new Random().Next(300))).CompensationRequestForADayOfRestId.Value;
            // The type's IsMobile is off in the first data.
            InSite(true, site =>
            {
                string answer = site.Cancel(id);
                Assert.NotEqual("True ", answer);
                return answer;
            });
            Assert.Equal(1, Sql<int>("SELECT COUNT(1) FROM WF_CompensationRequestForADayOfRest WHERE CancelRequestNumber = @id", new { id }));
        }

        [Fact]
        public void ACompensationShowsItsDetailsOnTheFinalSignatureScreenToItsFinalSignerOnly()
        {
            int employee = NewEmployee();
            var waiting = FiledCompensation(employee, DateTime.Today.AddDays(7 + new Random().Next(300)));
            InSite(true, site => site.Sign(waiting.CompensationRequestForADayOfRestSignatureId, waiting.CompensationRequestForADayOfRestId.Value, (byte)SignatureActions.Approve));

            long id = waiting.CompensationRequestForADayOfRestId.Value;
            var details = Assert.IsType<ViewResult>(Open(new CompensationRequestFinalDayRestSignatureController()).Details(id));
            Assert.Equal(employee, Assert.IsType<CompensationRequestForADayOfRestModel>(details.Model).EmployeeCode);
            // User 2 has no final signature on the request.
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new CompensationRequestFinalDayRestSignatureController(), 2).Details(id)).ViewName);
        }

        [Fact]
        public void ACompensationShowsItsDetailsAndSignaturesToItsOwnerOnly()
        {
            long id = FiledCompensation(NewEmployee(), DateTime.Today.AddDays(7 + new Random().Next(300))).CompensationRequestForADayOfRestId.Value;
            Assert.IsType<CompensationRequestForADayOfRestModel>(Assert.IsType<ViewResult>(Open(new CompensationRequestForADayOfRestController()).Details(id)).Model);
            Assert.NotEmpty(Assert.IsType<List<CompensationRequestForADayOfRestSignatureModel>>(
                Assert.IsType<ViewResult>(Open(new CompensationRequestForADayOfRestController()).CompensationRequestForADayOfRestSignatures(id)).Model));
            Assert.IsType<PartialViewResult>(Open(new CompensationRequestForADayOfRestController()).CompensationRequestFinalForADayOfRestSignatures(id));
            // User 2 neither added the request nor is its employee or has him among his employees.
            foreach (var action in new Func<CompensationRequestForADayOfRestController, ActionResult>[] { c => c.Details(id), c => c.CompensationRequestForADayOfRestSignatures(id), c => c.CompensationRequestFinalForADayOfRestSignatures(id) })
                Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(action(Open(new CompensationRequestForADayOfRestController(), 2))).ViewName);
        }

        [Fact]
        public void ASecondCompensationOfTheDayIsRefusedAndARefusedOneGetsNoFinalApproval()
        {
            int employee = NewEmployee();
            var day = DateTime.Today.AddDays(7 + new Random().Next(300));
            var waiting = FiledCompensation(employee, day);
            Answer(false, Open(new CompensationRequestForADayOfRestController()).ValidateCompensationRequestForADayOfRest(Compensation(employee, day)));

            InSite(true, site => site.Sign(waiting.CompensationRequestForADayOfRestSignatureId, waiting.CompensationRequestForADayOfRestId.Value, (byte)SignatureActions.Refuse));
            long id = waiting.CompensationRequestForADayOfRestId.Value;
            Assert.Equal(2, Sql<int>("SELECT DepartmentApproval FROM WF_CompensationRequestForADayOfRest WHERE CompensationRequestForADayOfRestId = @id", new { id }));
            Assert.Equal(0, Sql<int>("SELECT COUNT(1) FROM WF_CompensationRequestFinalDayRestSignature WHERE CompensationRequestForADayOfRestId = @id", new { id }));
        }
    }
}
