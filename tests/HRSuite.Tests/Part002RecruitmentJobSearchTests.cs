using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using BLL.Recruitment.Services;
using Dapper;
using ERPWeb.Areas.Recruitment.Controllers;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Recruitment;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// The recruitment screens a job seeker (foreigner user) reaches, brought into the build: the online job search and a job's
    /// details and application, on the branch database of the SQL Server replacement, behind the recruitment licence.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002RecruitmentJobSearchTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static int Scalar(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static T Open<T>(T controller, int? foreignerUserCode, bool licensed) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("jobsearch", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["CurrentForeignerSelectedBranch"] = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch };
            context.Session["BranchAppConnection"] = Branch;
            if (foreignerUserCode.HasValue)
                context.Session["ForeignerLoggedUser"] = new ForeignerLoggedUser { ForeignerUserCode = foreignerUserCode.Value };
            var settings = new AppSettings();
            settings.ModulesLicenses[SystemModules.Recruitment] = licensed;
            settings.TimeZoneInfo = TimeZoneInfo.Utc;
            context.Application["AppSettings"] = settings;
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void AnOpenOnlineJobIsFoundByItsCategoryShownAndAppliedForOnceUnderTheRecruitmentLicence()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int category = Scalar("INSERT INTO JobCategory (Name, Arabic_Name) OUTPUT INSERTED.JobCategoryCode VALUES (@name, @name)", new { name = "Cat " + tag });
            int job = Scalar("INSERT INTO RecruitJob (Name, Arabic_Name, IsOnline, JobCategoryCode, LastApplayDate) OUTPUT INSERTED.RecruitJobCode " +
                "VALUES (@name, @name, 1, @category, @last)", new { name = "Job " + tag, category, last = DateTime.Today.AddDays(10) });
            Scalar("INSERT INTO RecruitJob (Name, IsOnline, JobCategoryCode, LastApplayDate) OUTPUT INSERTED.RecruitJobCode VALUES (@name, 1, @category, @last)",
                new { name = "Closed " + tag, category, last = DateTime.Today.AddDays(-1) });
            int candidate = Scalar("INSERT INTO ForeignerUser (UserName, Name) OUTPUT INSERTED.ForeignerUserCode VALUES (@name, @name)", new { name = "cand" + tag });
            Scalar("INSERT INTO RecruitEmployee (ForeignerUserCode, CountryCode) VALUES (@candidate, 1)", new { candidate });

            var unlicensed = Open(new JobSearchController(), null, false);
            Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(unlicensed.Index(null, null)).ViewName);
            Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(unlicensed.JobDetails(job)).ViewName);

            var search = Open(new JobSearchController(), null, true);
            Assert.Equal("", Assert.IsType<ViewResult>(search.Index(null, null)).ViewName);
            var page = (DataSourceResult)Assert.IsType<JsonResult>(search.JobSearch_Read(new DataSourceRequest { Page = 1, PageSize = 50 },
                new RecruitOnlineJobSearch { SrchJobCategoryCode = category })).Data;
            Assert.Equal(new[] { job }, page.Data.Cast<RecruitJobModel>().Select(p => p.RecruitJobCode.Value).ToArray());
            Assert.Equal("Job " + tag, ((RecruitJobModel)Assert.IsType<ViewResult>(search.JobDetails(job)).Model).DisplayName);

            var apply = Open(new JobSearchController(), candidate, true);
            Assert.Equal(true, Field(apply.ApplyForJob(new RecruitJobModel { RecruitJobCode = job }), "result"));
            Assert.Equal(1, Scalar("SELECT COUNT(1) FROM ApplyForJob WHERE ForeignerUserCode = @candidate AND RecruitJobCode = @job AND IsSubmitted = 1", new { candidate, job }));
            Assert.Equal(false, Field(apply.ApplyForJob(new RecruitJobModel { RecruitJobCode = job }), "result"));
        }

        [Fact]
        public void AnApplicationIsRefusedWithoutAProfileOrFromACountryTheJobDoesNotAllow()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int job = Scalar("INSERT INTO RecruitJob (Name, IsOnline) OUTPUT INSERTED.RecruitJobCode VALUES (@name, 1)", new { name = "Job " + tag });
            Scalar("INSERT INTO RecruitJobCountry (RecruitJobCode, CountryCode) VALUES (@job, 2)", new { job });
            int noProfile = Scalar("INSERT INTO ForeignerUser (UserName) OUTPUT INSERTED.ForeignerUserCode VALUES (@name)", new { name = "np" + tag });
            int other = Scalar("INSERT INTO ForeignerUser (UserName) OUTPUT INSERTED.ForeignerUserCode VALUES (@name)", new { name = "oc" + tag });
            Scalar("INSERT INTO RecruitEmployee (ForeignerUserCode, CountryCode) VALUES (@other, 1)", new { other });

            var result = Open(new JobSearchController(), noProfile, true).ApplyForJob(new RecruitJobModel { RecruitJobCode = job });
            Assert.Equal(Models.Recruitment.Resources.RecruitJobRes.MsgFillYourProfile, Field(result, "msg"));
            Assert.Equal(1, Field(result, "urlRedirectType"));
            result = Open(new JobSearchController(), other, true).ApplyForJob(new RecruitJobModel { RecruitJobCode = job });
            Assert.Equal(Models.Recruitment.Resources.RecruitJobRes.MsgEmployeeCountryNotInCountriesAllowedToApply, Field(result, "msg"));
            Assert.Equal(0, Scalar("SELECT COUNT(1) FROM ApplyForJob WHERE RecruitJobCode = @job", new { job }));
        }

        private static JobQuestionAnswerController Answers(int foreignerUserCode, bool licensed) =>
            Open(new JobQuestionAnswerController(new RecruitJobQuestionService(), new JobQuestionAnswerService(), new ApplyForJobService(), new EndorsementService(),
                new RecruitJobService()), foreignerUserCode, licensed);

        [Fact]
        public void ACandidatesAnswersAreCheckedGradedAndSubmittedWithTheApplicationAndAWrongKillerAnswerMarksIt()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int job = Scalar("INSERT INTO RecruitJob (Name, IsOnline) OUTPUT INSERTED.RecruitJobCode VALUES (@name, 1)", new { name = "Job " + tag });
            int closed = Scalar("INSERT INTO QuestionTemplate (Name, QuestionTypeCode) OUTPUT INSERTED.QuestionTemplateCode VALUES (@name, 2)", new { name = "Licence? " + tag });
            int right = Scalar("INSERT INTO QuestionTemplateChoice (QuestionTemplateCode, Name, IsCorrect) OUTPUT INSERTED.QuestionTemplateChoiceCode VALUES (@closed, N'Yes', 1)", new { closed });
            int wrong = Scalar("INSERT INTO QuestionTemplateChoice (QuestionTemplateCode, Name, IsCorrect) OUTPUT INSERTED.QuestionTemplateChoiceCode VALUES (@closed, N'No', 0)", new { closed });
            int years = Scalar("INSERT INTO QuestionTemplate (Name, QuestionTypeCode, FromNumber, ToNumber) OUTPUT INSERTED.QuestionTemplateCode VALUES (@name, 3, 3, 10)", new { name = "Years " + tag });
            Scalar("INSERT INTO RecruitJobQuestion (RecruitJobCode, QuestionTemplateCode, QuestionGrade, IsMandatoryQuestion, IsKillerQuestion) VALUES (@job, @closed, 4, 1, 1), (@job, @years, 6, 0, 0)",
                new { job, closed, years });
            int[] candidates = new int[2];
            for (int i = 0; i < 2; i++)
            {
                candidates[i] = Scalar("INSERT INTO ForeignerUser (UserName) OUTPUT INSERTED.ForeignerUserCode VALUES (@name)", new { name = "qa" + i + tag });
                Scalar("INSERT INTO RecruitEmployee (ForeignerUserCode) VALUES (@code)", new { code = candidates[i] });
                Assert.Equal(true, Field(Open(new JobSearchController(), candidates[i], true).ApplyForJob(new RecruitJobModel { RecruitJobCode = job }), "qustionsExist"));
            }

            Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(Answers(candidates[0], false).Index(job)).ViewName);
            var questions = (List<RecruitJobQuestionModel>)Assert.IsType<ViewResult>(Answers(candidates[0], true).Index(job)).ViewData["QuestionForRecruitJobAnswer"];
            Assert.Equal(new[] { closed, years }, questions.Select(q => q.QuestionTemplateCode).ToArray());

            var first = Answers(candidates[0], true);
            Assert.Equal(false, Field(first.SubmitAnswers(job), "success"));
            Assert.Equal(true, Field(first.Save(new List<JobQuestionAnswerModel> {
                new JobQuestionAnswerModel { RecruitJobCode = job, QuestionTemplateCode = closed, QuestionTypeCode = 2, QuestionAnswer = right.ToString(), AnswerGrade = 4 },
                new JobQuestionAnswerModel { RecruitJobCode = job, QuestionTemplateCode = years, QuestionTypeCode = 3, QuestionAnswer = "12", AnswerGrade = 6 } }), "success"));
            Assert.Equal(true, Field(first.SubmitAnswers(job), "success"));
            var second = Answers(candidates[1], true);
            second.Save(new List<JobQuestionAnswerModel> { new JobQuestionAnswerModel { RecruitJobCode = job, QuestionTemplateCode = closed, QuestionTypeCode = 2, QuestionAnswer = wrong.ToString(), AnswerGrade = 4 } });
            Assert.Equal(true, Field(second.SubmitAnswers(job), "success"));

            using (var connection = new SqlConnection(Branch))
            {
                var rows = connection.Query("SELECT ForeignerUserCode, IsSubmitted, TotalGrade, killerQuestion FROM ApplyForJob WHERE RecruitJobCode = @job ORDER BY ForeignerUserCode", new { job }).ToList();
                Assert.Equal(new[] { "True 4.00 1", "True 0.00 2" }, rows.Select(r => r.IsSubmitted + " " + ((decimal)r.TotalGrade).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + r.killerQuestion).ToArray());
            }
        }

        /// <summary>A job seeker with his profile: his foreigner user code and his profile's RecruitEmployeeCode.</summary>
        private static (int user, int profile) Applicant(string name)
        {
            int user = Scalar("INSERT INTO ForeignerUser (UserName, Name) OUTPUT INSERTED.ForeignerUserCode VALUES (@name, @name)", new { name });
            return (user, Scalar("INSERT INTO RecruitEmployee (ForeignerUserCode, CountryCode) OUTPUT INSERTED.RecruitEmployeeCode VALUES (@user, 1)", new { user }));
        }

        private static void Refused(ActionResult result) => Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(result).ViewName);

        [Fact]
        public void AnApplicantListsEditsAndDeletesOnlyHisOwnEducationAndTraining()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var me = Applicant("me" + tag);
            var other = Applicant("ot" + tag);
            int myEducation = Scalar("INSERT INTO RecruitEmployeeEducation (RecruitEmployeeCode, TillNow) OUTPUT INSERTED.RecruitEmployeeEducationCode VALUES (@profile, 1)", new { me.profile });
            int otherEducation = Scalar("INSERT INTO RecruitEmployeeEducation (RecruitEmployeeCode, TillNow) OUTPUT INSERTED.RecruitEmployeeEducationCode VALUES (@profile, 1)", new { other.profile });
            int myTraining = Scalar("INSERT INTO RecruitEmployeeTraining (RecruitEmployeeCode) OUTPUT INSERTED.RecruitEmployeeTrainingCode VALUES (@profile)", new { me.profile });
            int otherTraining = Scalar("INSERT INTO RecruitEmployeeTraining (RecruitEmployeeCode) OUTPUT INSERTED.RecruitEmployeeTrainingCode VALUES (@profile)", new { other.profile });
            Func<RecruitEmployeeEducationController> education = () => Open(new RecruitEmployeeEducationController(new RecruitEmployeeEducationService(), new RecruitEmployeeService()), me.user, true);
            Func<RecruitEmployeeTrainingController> training = () => Open(new RecruitEmployeeTrainingController(new RecruitEmployeeTrainingService(), new RecruitEmployeeService()), me.user, true);

            Refused(education().Delete(otherEducation));
            Refused(training().Delete(otherTraining));
            Assert.Equal(1, Scalar("SELECT COUNT(1) FROM RecruitEmployeeEducation WHERE RecruitEmployeeEducationCode = @otherEducation AND RecruitEmployeeCode = @profile", new { otherEducation, other.profile }));
            Assert.Equal(1, Scalar("SELECT COUNT(1) FROM RecruitEmployeeTraining WHERE RecruitEmployeeTrainingCode = @otherTraining AND RecruitEmployeeCode = @profile", new { otherTraining, other.profile }));

            // The grids list the signed-in applicant's rows whatever profile code their address names.
            foreach (int code in new[] { me.profile, other.profile })
            {
                Assert.Equal(new[] { myEducation }, Rows<RecruitEmployeeEducationModel>(education().RecruitEmployeeEducation_Read(All, code)).Select(r => r.RecruitEmployeeEducationCode.Value).ToArray());
                Assert.Equal(new[] { myTraining }, Rows<RecruitEmployeeTrainingModel>(training().RecruitEmployeeTraining_Read(All, code)).Select(r => r.RecruitEmployeeTrainingCode.Value).ToArray());
            }
            Assert.Equal("", Assert.IsType<ViewResult>(training().Index(me.profile)).ViewName);
            Refused(training().Index(other.profile));
            Refused(education().Index(other.profile));
            Refused(training().Save(me.profile, otherTraining));
            Refused(education().Save(me.profile, otherEducation));
            Refused(training().Save(new RecruitEmployeeTrainingModel { RecruitEmployeeTrainingCode = otherTraining, RecruitEmployeeCode = me.profile }));
            Refused(education().Save(new RecruitEmployeeEducationModel { RecruitEmployeeEducationCode = otherEducation, RecruitEmployeeCode = me.profile, TillNow = true }));

            Assert.Equal(true, Field(education().Delete(myEducation), "success"));
            Assert.Equal(true, Field(training().Delete(myTraining), "success"));
            Assert.Equal(0, Scalar("SELECT COUNT(1) FROM RecruitEmployeeEducation WHERE RecruitEmployeeCode = @profile", new { me.profile }) +
                Scalar("SELECT COUNT(1) FROM RecruitEmployeeTraining WHERE RecruitEmployeeCode = @profile", new { me.profile }));
        }

        [Fact]
        public void AnApplicantDeletesAndListsOnlyHisOwnCertificatesExperiencesReferencesSkillsAndContacts()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var me = Applicant("me" + tag);
            var other = Applicant("ot" + tag);
            var sections = new (string table, Func<Controller> open, Func<Controller, int, ActionResult> read, Func<Controller, int, ActionResult> delete)[]
            {
                ("RecruitEmployeeCertificate", () => new RecruitEmployeeCertificateController(new RecruitEmployeeCertificateService(), new RecruitEmployeeService()),
                    (c, code) => ((RecruitEmployeeCertificateController)c).RecruitEmployeeCertificate_Read(All, code), (c, id) => ((RecruitEmployeeCertificateController)c).Delete(id)),
                ("RecruitEmployeeExperiance", () => new RecruitEmployeeExperianceController(new RecruitEmployeeExperianceService(), new JobService(), new CompanySizeService(), new CompanyDomainService(), new RecruitEmployeeService()),
                    (c, code) => ((RecruitEmployeeExperianceController)c).RecruitEmployeeExperiance_Read(All, code), (c, id) => ((RecruitEmployeeExperianceController)c).Delete(id)),
                ("RecruitEmployeeReference", () => new RecruitEmployeeReferenceController(new RecruitEmployeeReferenceService(), new RecruitEmployeeService()),
                    (c, code) => ((RecruitEmployeeReferenceController)c).RecruitEmployeeReference_Read(All, code), (c, id) => ((RecruitEmployeeReferenceController)c).Delete(id)),
                ("RecruitEmployeeSkill", () => new RecruitEmployeeSkillController(new RecruitEmployeeSkillService(), new RecruitmentLookupService(), new RecruitEmployeeService()),
                    (c, code) => ((RecruitEmployeeSkillController)c).RecruitEmployeeSkill_Read(All, code), (c, id) => ((RecruitEmployeeSkillController)c).Delete(id)),
                ("RecruitEmployeeContact", () => new RecruitEmployeeContactController(new RecruitEmployeeContactService(), new RecruitmentLookupService(), new RecruitEmployeeService()),
                    (c, code) => ((RecruitEmployeeContactController)c).RecruitEmployeeContact_Read(All, code), (c, id) => ((RecruitEmployeeContactController)c).Delete(id)),
            };
            foreach (var section in sections)
            {
                string insert = "INSERT INTO [" + section.table + "] (RecruitEmployeeCode) OUTPUT INSERTED.[" + section.table + "Code] VALUES (@profile)";
                int mine = Scalar(insert, new { me.profile });
                int others = Scalar(insert, new { other.profile });

                Refused(section.delete(Open(section.open(), me.user, true), others));
                Assert.Equal(1, Scalar("SELECT COUNT(1) FROM [" + section.table + "] WHERE RecruitEmployeeCode = @profile", new { other.profile }));
                var listed = ((DataSourceResult)Assert.IsType<JsonResult>(section.read(Open(section.open(), me.user, true), other.profile)).Data).Data.Cast<object>().ToList();
                Assert.Equal(new[] { me.profile }, listed.Select(r => (int)r.GetType().GetProperty("RecruitEmployeeCode").GetValue(r)).ToArray());
                Answer(true, section.delete(Open(section.open(), me.user, true), mine));
            }
        }

        [Fact]
        public void TheActivationLinkSignsInTheNewApplicantItActivatesButNoAccountAlreadyActive()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int fresh = Scalar("INSERT INTO ForeignerUser (UserName, Name, IsActive) OUTPUT INSERTED.ForeignerUserCode VALUES (@name, @name, 0)", new { name = "new" + tag });
            int active = Scalar("INSERT INTO ForeignerUser (UserName, Name, IsActive) OUTPUT INSERTED.ForeignerUserCode VALUES (@name, @name, 1)", new { name = "old" + tag });

            Open(new ActivateSubscriptionController(), null, true).Save(null, fresh);
            Assert.Equal(1, Scalar("SELECT COUNT(1) FROM ForeignerUser WHERE ForeignerUserCode = @fresh AND IsActive = 1", new { fresh }));
            Assert.Equal(fresh, ((ForeignerLoggedUser)HttpContext.Current.Session["ForeignerLoggedUser"]).ForeignerUserCode);

            Open(new ActivateSubscriptionController(), null, true).Save(null, active);
            Assert.Null(HttpContext.Current.Session["ForeignerLoggedUser"]);
        }

        private class PostedFile : HttpPostedFileBase
        {
            private readonly string name;
            public PostedFile(string name) { this.name = name; }
            public override string FileName => name;
            public override void SaveAs(string filename) => File.WriteAllText(filename, name);
        }

        [Fact]
        public void AnApplicantsUploadKeepsHisCvAndPhotoButRefusesAFileTheSiteWouldRun()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var controller = Open(new ForeignerUploadController(), 4242, true);
            ((BranchModel)HttpContext.Current.Session["CurrentForeignerSelectedBranch"]).TempArchiveFolder = "~/ApplicantUploads" + tag + "/";
            SignedIn.Open(controller, wrapper: new Hosted(HttpContext.Current));
            string folder = Path.Combine(Path.GetTempPath(), "ApplicantUploads" + tag, "00004242");

            Assert.Equal("", Assert.IsType<ContentResult>(controller.AsyncSave(new List<HttpPostedFileBase> { new PostedFile("cv.pdf"), new PostedFile("Photo.JPG") })).Content);
            Assert.Equal(Models.Base.Resources.ValidationMessageRes.MsgInvalidFileType,
                Assert.IsType<ContentResult>(controller.AsyncSave(new List<HttpPostedFileBase> { new PostedFile("cv.aspx") })).Content);

            Assert.Equal(new[] { "Photo.JPG", "cv.pdf" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray());
            Directory.Delete(Path.Combine(Path.GetTempPath(), "ApplicantUploads" + tag), true);
        }

        /// <summary>The action's answer as MVC gives it: its action filters first (a filter's answer, when one gives one), then the action.</summary>
        private static ActionResult AsMvcRuns(Controller controller, string action, Func<ActionResult> call)
        {
            var descriptor = new ReflectedActionDescriptor(controller.GetType().GetMethod(action), action, new ReflectedControllerDescriptor(controller.GetType()));
            var executing = new ActionExecutingContext(controller.ControllerContext, descriptor, new Dictionary<string, object>());
            foreach (var filter in descriptor.GetFilterAttributes(true).OfType<IActionFilter>())
            {
                filter.OnActionExecuting(executing);
                if (executing.Result != null)
                    return executing.Result;
            }
            return call();
        }

        [Fact]
        public void TheBackOfficeCandidateProfilesReferencesAndSavedCvAreForAStaffUserAndSendASignedInApplicantToSignIn()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var candidate = Applicant("cv" + tag);
            Scalar("INSERT INTO RecruitEmployeeReference (RecruitEmployeeCode, PhoneNumber) OUTPUT INSERTED.RecruitEmployeeReferenceCode VALUES (@profile, '0501234567')", new { candidate.profile });
            var applicant = Applicant("ap" + tag);
            Func<RecruitEmployeeProfileController> profile = () => Open(new RecruitEmployeeProfileController(new RecruitJobCandidatesService(), new RecruitEmployeeContactService(),
                new RecruitEmployeeReferenceService(), new ERPWeb.Areas.Recruitment.Services.ApiRecruitmentService(new SST.Integration.IntegrationManager())), applicant.user, true);

            var references = profile();
            Assert.Equal("~/login/", Assert.IsType<RedirectResult>(AsMvcRuns(references, "RecruitEmployeeReference_Read",
                () => references.RecruitEmployeeReference_Read(All, candidate.profile))).Url);
            var cv = profile();
            Assert.Equal("~/login/", Assert.IsType<RedirectResult>(AsMvcRuns(cv, "ShowCvFile", () => cv.ShowCvFile(candidate.profile, "cv.pdf"))).Url);

            var staff = profile();
            HttpContext.Current.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(),
                SelectedBranch = new BranchModel { BranchId = 1, RecruitmentFolder = "~/Archive/RecruitEmployee/" } };
            Assert.Equal("0501234567", Rows<RecruitEmployeeReferenceModel>(AsMvcRuns(staff, "RecruitEmployeeReference_Read",
                () => staff.RecruitEmployeeReference_Read(All, candidate.profile))).Single().PhoneNumber);
            SignedIn.Open(staff, wrapper: new Hosted(HttpContext.Current));
            string saved = Path.Combine(Path.GetTempPath(), "Archive/RecruitEmployee/PersonalData", candidate.profile.ToString("0000000"), "cv.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.WriteAllText(saved, "cv " + tag);
            Assert.Equal("cv " + tag, File.ReadAllText(Assert.IsType<FilePathResult>(AsMvcRuns(staff, "ShowCvFile", () => staff.ShowCvFile(candidate.profile, "cv.pdf"))).FileName));
        }
    }
}
