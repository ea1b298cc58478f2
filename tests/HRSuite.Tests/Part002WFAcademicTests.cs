using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using BLL.Common;
using Dapper;
using ERPWeb.Areas.WFAcademic;
using ERPWeb.Areas.WFAcademic.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The academic requests area of 002 (WFAcademic): lookups, requests, signatures and report pages, called as MVC
    /// calls them with a signed-in user in the session; the academic portal API is a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WFAcademicTests
    {
        private static LoggedUser User(string portal, params int[] privileges)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.PsyPortal, ApiUrl = portal, IsActive = true });
            return user;
        }

        [Fact]
        public void LookupsAreReadFromThePortalAndCommitteeTypesFilteredByCategory()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var service = new ApiWFAcademicService(new IntegrationManager());

                var served = LocalApi.ServeOnce(listener, 200, "[{\"SemesterCode\":1,\"Name\":\"Fall\"},{\"SemesterCode\":2,\"Name\":\"Spring\"}]");
                var read = Open(new SemesterController(service), User(prefix)).AcademicSemester_Read(new DataSourceRequest { Page = 1, PageSize = 10 }).Result;
                Assert.Equal("GET /AcademicSemester", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(2, Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(read).Data).Total);

                served = LocalApi.ServeOnce(listener, 200, "[{\"CommitteeTypeCode\":1,\"CommitteeCategoryCode\":3},{\"CommitteeTypeCode\":2,\"CommitteeCategoryCode\":4},{\"CommitteeTypeCode\":3,\"CommitteeCategoryCode\":3}]");
                var types = Open(new CommitteeTypeController(service), User(prefix)).GetAcademicCommitteeType(3).Result;
                var kept = Assert.IsType<List<AcademicCommitteeTypeModel>>(Assert.IsType<JsonResult>(types).Data);
                Assert.Equal(new int?[] { 1, 3 }, kept.Select(p => p.CommitteeTypeCode).ToArray());

                // A refused call comes back as a failure message, not as a grid.
                served = LocalApi.ServeOnce(listener, 500, "\"Error\"");
                var failed = Open(new SemesterController(service), User(prefix)).AcademicSemester_Read(new DataSourceRequest { Page = 1, PageSize = 10 }).Result;
                Assert.IsNotType<DataSourceResult>(Assert.IsType<JsonResult>(failed).Data);
            }
        }

        [Fact]
        public void ReportPagesNeedTheirPrivilege()
        {
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new PublicationRequestReportController(), User(null)).Index()).ViewName);
            Assert.Equal("", Assert.IsType<ViewResult>(Open(new PublicationRequestReportController(), User(null, 15305)).Index()).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new ConsolidationReportController(), User(null, 15305)).Index()).ViewName);
            Assert.Equal("", Assert.IsType<ViewResult>(Open(new ConsolidationReportController(), User(null, 15331)).Index()).ViewName);
        }

        [Fact]
        public void ARequestWithAnApprovalOrOfAnotherUserCannotBeDeletedOrEdited()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var service = new ApiWFAcademicService(new IntegrationManager());

                var served = LocalApi.ServeOnce(listener, 200, "{\"MasterRequestCode\":5,\"HaveAnyApproval\":true,\"CreatedBy\":7}");
                var deleted = Open(new AwardRequestController(service), User(prefix)).Delete(5).Result;
                Assert.Equal("GET", served.Result.Method);
                Assert.Equal(false, Field(deleted, "status"));
                Assert.Equal(WFCommonRes.MsgCantDeleteRequestHaveAction, Field(deleted, "message"));

                served = LocalApi.ServeOnce(listener, 200, "{\"MasterRequestCode\":5,\"HaveAnyApproval\":false,\"CreatedBy\":8}");
                var edited = Open(new AwardRequestController(service), User(prefix)).Save(new ApiMasterRequestsModel { MasterRequestCode = 5 }).Result;
                Assert.Equal(WFCommonRes.MsgCantEditRequestHaveAction, Field(edited, "message"));

                // Cancelling a publication request needs the cancel privilege.
                Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new PublicationRequestController(service), User(prefix)).Cancel(5).Result).ViewName);
            }
        }

        [Fact]
        public void APostGraduateSupervisionRequestOpensOnTheRequestersTrackAndIsSaved()
        {
            // The form reads the employee's own track (no default) and the save reads request type 40: both first data.
            var user = User("http://127.0.0.1:8090/PsyPortal");
            user.UserCode = 1;
            user.EmployeeCode = 1;
            var controller = Open(new PGSupervisionRequestController(new ApiWFAcademicService(new IntegrationManager())), user);
            HttpContext.Current.Session["BranchAppConnection"] = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            HttpContext.Current.Application["AppSettings"] = new Models.Base.AppSettings { TimeZoneInfo = System.TimeZoneInfo.Utc };
            var model = Assert.IsType<ApiMasterRequestsModel>(Assert.IsType<PartialViewResult>(controller.Save((int?)null).Result).Model);
            Assert.True(model.TrackCode > 0);
            var saved = controller.Save(model).Result;
            Assert.True(true.Equals(Field(saved, "status")), (string)Field(saved, "message"));
        }

        [Fact]
        public void ACommitteeRequestWithNoOneLeftToMailIsReportedSaved() => ACommitteeRequestMailedOnSaveIsReportedSaved(1);

        [Fact]
        public void ACommitteeRequestByAUserWithNoEmployeeRecordIsReportedSaved() => ACommitteeRequestMailedOnSaveIsReportedSaved(null);

        /// <summary>
        /// The request type mails on save; the portal stores the request and names no one to mail. A user with
        /// no employee code has no employee record, so the mail has no signatory name.
        /// </summary>
        private void ACommitteeRequestMailedOnSaveIsReportedSaved(int? employeeCode)
        {
            const string branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            System.Action<int> mails = on => Mails(branch, on, 114);
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var user = User(prefix);
                user.EmployeeCode = employeeCode;
                user.SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = branch };
                var controller = Open(new CommitteeRequestController(new ApiWFAcademicService(new IntegrationManager())), user);
                HttpContext.Current.Session["BranchAppConnection"] = branch;
                var served = LocalApi.ServeOnce(listener, 200, "{\"MasterRequestCode\":5,\"lstMailAddresses\":[]}");
                mails(1);
                try
                {
                    var saved = OnRequest.OnSite(() => controller.Save(new ApiMasterRequestsModel { EmployeeCode = 1, AcademicCommittee = new AcademicCommitteeModel { Title = "Budget" } }));
                    Assert.Equal("POST", served.Result.Method);
                    Assert.Equal(true, Field(saved, "status"));
                }
                finally
                {
                    mails(0);
                }
            }
        }

        /// <summary>Turns the mails of the request types given on (1) or off (0).</summary>
        private static void Mails(string branch, int on, params int[] requestTypes)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(branch))
                connection.Execute("UPDATE WF_RequestType SET SendEmailNotification = @on WHERE RequestTypeId IN @requestTypes", new { on, requestTypes });
        }

        [Fact]
        public void TheSaveAndSignatureMailsOfACommunityServiceRequestNameItsPartnerFromThePartners()
        {
            const string branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            System.Action<int> mails = on => Mails(branch, on, 64, 105);
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var user = User(prefix);
                user.EmployeeCode = 1;
                user.SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = branch };
                var controller = Open(new ProfDevCommunityServiceRequestController(new ApiWFAcademicService(new IntegrationManager())), user);
                HttpContext.Current.Session["BranchAppConnection"] = branch;
                var partner = System.Threading.Tasks.Task.Run(async () => { await LocalApi.ServeOnce(listener, 200, "{\"MasterRequestCode\":5,\"lstMailAddresses\":[]}");
                    return await LocalApi.ServeOnce(listener, 200, "{\"PartnerCode\":3,\"Name\":\"Partner\",\"Arabic_Name\":\"Partner\"}"); });
                mails(1);
                try
                {
                    var saved = OnRequest.OnSite(() => controller.Save(new ApiMasterRequestsModel { EmployeeCode = 1,
                        AcademicProfessionalDevelopmentCommunityService = new AcademicProfessionalDevelopmentCommunityServiceModel { PartnerCode = 3 } }));
                    Assert.Equal(true, Field(saved, "success"));
                    Assert.Equal("GET /AcademicPartener/3", partner.Result.Method + " " + partner.Result.Path);

                    // a signature mails the requester about the same request
                    partner = System.Threading.Tasks.Task.Run(async () => { await LocalApi.ServeOnce(listener, 200, "0");
                        await LocalApi.ServeOnce(listener, 200, "{\"MasterRequestCode\":5,\"EmployeeCode\":1,\"AcademicProfessionalDevelopmentCommunityService\":{\"PartnerCode\":3}}");
                        return await LocalApi.ServeOnce(listener, 200, "{\"PartnerCode\":3,\"Name\":\"Partner\",\"Arabic_Name\":\"Partner\"}"); });
                    var signature = Open(new ProfDevCommunityServiceSignatureController(new ApiWFAcademicService(new IntegrationManager())), user, Utc);
                    HttpContext.Current.Session["BranchAppConnection"] = branch;
                    var signed = OnRequest.OnSite(() => signature.Save(new ApiMasterRequestsSignatureModel { MasterRequestCode = 5, Approved = (byte)RequestSignatureReply.Approved }));
                    Assert.True(partner.Wait(20000), (string)Field(signed, "message"));
                    Assert.Equal("GET /AcademicPartener/3", partner.Result.Method + " " + partner.Result.Path);
                }
                finally
                {
                    mails(0);
                }
            }
        }

        /// <summary>
        /// A signature refused in an academic signature list's bulk save mails the decision once to the requesting employee and
        /// once to the user who filed the request for him (the request type's mail goes to the local mail server; the send maps
        /// the branch's mail folder, so it runs in an application domain rooted at the site). The portal answers the save, the
        /// request with the screen's own part, then the lookup each mail of some screens makes. The community service list is
        /// not here: its signature mails read templates 192-194, which the branch database does not hold.
        /// </summary>
        [Theory]
        [MemberData(nameof(SignatureLists))]
        public void AnAcademicSignatureRefusedInTheListMailsTheRequesterAndTheCreatorOnceEach(System.Type screen, int requestType, string part, string lookup) =>
            SiteDomain.Run<ListSignature>("erpweb-" + screen.Name, list => list.Refuse(screen.AssemblyQualifiedName, requestType, part, lookup, true));

        /// <summary>With the request type's e-mail notices off, the list's bulk save mails the requester nothing, as the single save.</summary>
        [Theory]
        [MemberData(nameof(SignatureLists))]
        public void AnAcademicSignatureRefusedInTheListMailsNotTheRequesterWhenItsRequestTypeSendsNoMail(System.Type screen, int requestType, string part, string lookup) =>
            SiteDomain.Run<ListSignature>("erpweb-" + screen.Name, list => list.Refuse(screen.AssemblyQualifiedName, requestType, part, lookup, false));

        public static IEnumerable<object[]> SignatureLists => new[]
        {
            new object[] { typeof(CommitteeSignatureController), 114, "\"AcademicCommittee\":{\"Title\":\"Budget\"}", null },
            new object[] { typeof(AwardSignatureController), 12, "\"AcademicAward\":{}", null },
            new object[] { typeof(CoExtraCurricularActivitySignatureController), 101, "\"AcademicCoExtraCurricularActivity\":{\"LogisticCodeNavigation\":{},\"SemesterCodeNavigation\":{}}", null },
            new object[] { typeof(PGSupervisionSignatureController), 62, "\"AcademicPgsupervision\":{}", null },
            new object[] { typeof(PublicationSignatureController), 66, "\"AcademicPublication\":{}", null },
            new object[] { typeof(ResearchProfileSignatureController), 72, "\"AcademicResearchProfile\":{}", "{\"Name\":\"Profile\"}" },
            new object[] { typeof(ScientificActivitySignatureController), 8, "\"AcademicScientificActivity\":{}", null },
            new object[] { typeof(SponserSignatureController), 78, "\"AcademicSponser\":{}", null },
            new object[] { typeof(StructInstCapBuildExpansionRequestSignController), 107, "\"AcademicStructInstCapBuildExpansion\":{}",
                "{\"AcademicStructInstCapBuildExpansion\":{\"ActivityTypeCodeNavigation\":{},\"AuthorizationCodeNavigation\":{},\"ExpansionItemCodeNavigation\":{}}}" }
        };

        public class ListSignature : System.MarshalByRefObject
        {
            public void Refuse(string screen, int requestType, string part, string lookup, bool mails)
            {
                try { RefuseInSite(System.Type.GetType(screen), requestType, part, lookup, mails); }
                catch (System.Exception e) { throw new System.Exception(e.ToString()); }
            }
        }

        private static void RefuseInSite(System.Type screen, int requestType, string part, string lookup, bool mails)
        {
            const string branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            string run = System.Guid.NewGuid().ToString("N").Substring(0, 8), requesterMail = "r" + run + "@hrsuite.local", creatorMail = "c" + run + "@hrsuite.local";
            int requester, creator;
            using (var connection = new System.Data.SqlClient.SqlConnection(branch))
            {
                requester = connection.ExecuteScalar<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
                connection.Execute("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, EMail) VALUES (@requester, @run, @run, 1, @requesterMail)", new { requester, run, requesterMail });
                connection.Execute("INSERT INTO SecurityUser (UserName, Name, EmployeeCode) VALUES (@user, @run, @requester)", new { user = "r" + run, run, requester });
                creator = connection.ExecuteScalar<int>("INSERT INTO SecurityUser (UserName, Name, Email) OUTPUT INSERTED.SecurityUserCode VALUES (@run, @run, @creatorMail)", new { run, creatorMail });
                connection.Execute("UPDATE WF_RequestType SET SenderHostName = N'127.0.0.1', SenderPort = 2525, SenderFrom = N'hr@hrsuite.local', SendEmailNotification = @mails WHERE RequestTypeId = @requestType", new { requestType, mails });
            }
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var user = User(prefix);
                user.IsSendMail = true;
                user.SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = branch, EmailFilesFolder = "~/App_Data/Branch1/EmailFiles/" };
                SignedIn.Begin("list-signature", user, branch);
                var controller = SignedIn.Open((Controller)System.Activator.CreateInstance(screen, new ApiWFAcademicService(new IntegrationManager())));
                System.Threading.Tasks.Task.Run(async () => { await LocalApi.ServeOnce(listener, 200, "0");
                    await LocalApi.ServeOnce(listener, 200, "{\"MasterRequestCode\":5,\"EmployeeCode\":" + requester + ",\"CreatedBy\":" + creator + ",\"TrackCode\":1," + part + "}");
                    for (int i = 0; lookup != null && i < 2; i++)
                        await LocalApi.ServeOnce(listener, 200, lookup); });
                try
                {
                    var saved = OnRequest.OnSite(() => (System.Threading.Tasks.Task<ActionResult>)screen.GetMethod("SaveRequestSignatureLst").Invoke(controller, new object[] { new List<ApiMasterRequestsSignatureModel>
                        { new ApiMasterRequestsSignatureModel { MasterRequestCode = 5, Approved = (byte)RequestSignatureReply.Rejected } } }));
                    var answer = Assert.IsType<JsonResult>(saved).Data;
                    Assert.Equal(ValidationMessageRes.SaveSuccess, answer.GetType().GetProperties().Select(p => p.GetValue(answer)).OfType<string>().First());
                    string mailDir = Path.Combine(System.Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "hrsuite-mail");
                    System.Func<string, int> mailsTo = address => Directory.GetFiles(mailDir).Count(f => File.ReadAllText(f).Contains(address));
                    for (int i = 0; i < (mails ? 50 : 10) && (mailsTo(requesterMail) == 0 || mailsTo(creatorMail) == 0); i++)
                        System.Threading.Thread.Sleep(200);
                    if (mails)
                        Assert.Equal((1, 1), (mailsTo(requesterMail), mailsTo(creatorMail)));
                    else
                        Assert.Equal(0, mailsTo(requesterMail));
                }
                finally
                {
                    using (var connection = new System.Data.SqlClient.SqlConnection(branch))
                        connection.Execute("UPDATE WF_RequestType SET SenderHostName = NULL, SenderPort = NULL, SenderFrom = NULL, SendEmailNotification = 0 WHERE RequestTypeId = @requestType", new { requestType });
                }
            }
        }

        [Fact]
        public void ASignatureWithoutAReplyIsNotSaved()
        {
            var service = new ApiWFAcademicService(new IntegrationManager());
            var result = Open(new AwardSignatureController(service), User(null)).Save(new ApiMasterRequestsSignatureModel { MasterRequestCode = 5 }).Result;
            Assert.Equal(false, Field(result, "status"));
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, Field(result, "message"));
        }

        [Fact]
        public void EachSaveAndCancelMailOfTheAcademicRequestsHasATemplateThatRendersWithItsControllersFields()
        {
            // the template each controller reads by number (branch database) and renders with the fields class it fills
            var sent = new Dictionary<EmailTemplateCodes, object>
            {
                [EmailTemplateCodes.ApplyRequestAcceptedInAcademicAwardRequest] = new AwardRequestFields(), [EmailTemplateCodes.CancelAcademicAwardRequest] = new AwardRequestFields(),
                [EmailTemplateCodes.CoExtraCurricularActivityRequestAdd] = new CoExtraCurricularActivityRequestFields(),
                [EmailTemplateCodes.CoExtraCurricularActivityRequestCancel] = new CoExtraCurricularActivityRequestFields(),
                [EmailTemplateCodes.CreateCommitteRequest] = new CommitteeRequestFields(), [EmailTemplateCodes.CancelRequest] = new CommitteeRequestFields(),
                [EmailTemplateCodes.NewPGSupervisionRequest] = new PgSupervisionRequestFields(), [EmailTemplateCodes.PgSupervisionRequesEdit] = new PgSupervisionRequestFields(),
                [EmailTemplateCodes.general_request_sendemail] = new ProfDevCommunityServiceFields(), [EmailTemplateCodes.cancelPublicServiceRequest] = new ProfDevCommunityServiceFields(),
                [EmailTemplateCodes.NsrDecisionPublicationRequest] = new PublicationRequestFields(), [EmailTemplateCodes.NsrCancelDecisionPublicationRequest] = new PublicationRequestFields(),
                [EmailTemplateCodes.ResearchProfileRequestNewRequestSent] = new AcademicResearchProfileFields(), [EmailTemplateCodes.ResearchProfileRequestCancel] = new AcademicResearchProfileFields(),
                [EmailTemplateCodes.NewScientificActivityRequest] = new ScientificActivityRequestFields(), [EmailTemplateCodes.CancelScientificActivityRequestAlert] = new ScientificActivityRequestFields(),
                [EmailTemplateCodes.AddAcademicSponserRequest] = new SponserRequestFields(), [EmailTemplateCodes.RejectAcademicSponserRequest] = new SponserRequestFields(),
                [EmailTemplateCodes.StructInstCapBuildExpansionRequestSending] = new StructInstCapBuildExpansionRequestFields(),
                [EmailTemplateCodes.StructInstCapBuildExpansionRequestCanceling] = new StructInstCapBuildExpansionRequestFields()
            };
            var templates = new EmailTemplateRepository("Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true", Languages.English);
            foreach (var mail in sent)
            {
                mail.Value.GetType().GetProperty("EmployeeName").SetValue(mail.Value, "Employee of " + mail.Key);
                var template = templates.GetEmailTemplate((int)mail.Key, 0);
                Assert.True(template != null, "no template " + mail.Key);
                Assert.Contains("Employee of " + mail.Key, template.Body.RazorParse(mail.Value));
            }
        }
    }
}
