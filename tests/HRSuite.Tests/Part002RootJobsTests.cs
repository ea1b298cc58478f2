using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's root screens on the SQL Server replacement (build/sqlserver.sh, database SSTBranch): each job saved, listed,
    /// edited and deleted through its controller with a signed-in user in the session, then the rules the jobs rest on.
    /// Values are made unique per run, as the tables are not emptied between runs.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002RootJobsTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private const string App = "Data Source=127.0.0.1,1433;Initial Catalog=SSTApp;User ID=sa;Password=";

        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);

        static Part002RootJobsTests()
        {
            // TransactionScope (the events' saves) reads its settings once, through the web configuration while a request is
            // current; a test's request has none, so they are read here, outside any request.
            HttpContext.Current = null;
            Assert.True(System.Transactions.TransactionManager.DefaultTimeout > TimeSpan.Zero);
        }

        /// <summary>The controller in a request whose session holds the branch database and the user admin (code 1).</summary>
        private static T Open<T>(T controller, params int[] privileges) where T : Controller => Open(() => controller, privileges);

        /// <summary>The controller made in the request (for those that read the session when made).</summary>
        private static T Open<T>(Func<T> make, params int[] privileges) where T : Controller =>
            Open(make, new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter())), privileges);

        /// <summary>The controller made in the given request.</summary>
        private static T Open<T>(Func<T> make, HttpContext context, int[] privileges) where T : Controller
        {
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("root", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["BranchAppConnection"] = Branch;
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch }, UserPrivileges = new List<int>(privileges),
                UserLocations = new List<UserLocationModel> { new UserLocationModel { LocationCode = 1 } }, UserSections = new List<string> { "1" }, UserEmployees = new List<int> { 1 }, Client = new Models.SSTWebClients.ClientModel() };
            ((LoggedUser)context.Session["LoggedUser"]).Client.ClientApis.Add(new Models.SSTWebClients.ClientAPIModel { ApiId = (int)Models.SSTWebClients.ClientApi.ERP, ApiUrl = "http://127.0.0.1:8090/ERP", IsActive = true });
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            context.Application["AppConnection"] = App;
            HttpContext.Current = context;
            var controller = make();
            var request = new RequestContext(new HttpContextWrapper(context), new RouteData());
            controller.ControllerContext = new ControllerContext(request, controller);
            controller.Url = new UrlHelper(request, new RouteCollection());
            return controller;
        }

        private static int[] P(params CommonPrivileges[] privileges) => privileges.Select(p => (int)p).ToArray();

        /// <summary>The rows of a grid's _Read answer.</summary>
        private static object Field(ActionResult result, string name) => JsonAnswer.Field(result, name);

        private static Tuple<bool, string> Pair(ActionResult result) => (Tuple<bool, string>)Assert.IsType<JsonResult>(result).Data;

        [Fact]
        public void NewsIsSavedEditedAndDeleted()
        {
            var privileges = P(CommonPrivileges.Save, CommonPrivileges.Delete);
            var saved = Open(new NewsController(), privileges).Save(new NewsModel { Title = "Budget " + Run, Arabic_Title = "ميزانية", NewsDate = DateTime.Today, IsActive = true, CreatedBy = 1, CreationDate = DateTime.Now });
            Assert.Equal(true, Field(saved, "isExecuted"));
            var news = Rows<NewsModel>(Open(new NewsController()).News_Read(All)).Single(n => n.Title == "Budget " + Run);

            news.Title = "Budget approved " + Run;
            Assert.Equal(true, Field(Open(new NewsController(), privileges).Save(news), "isExecuted"));
            Assert.Equal("Budget approved " + Run, Rows<NewsModel>(Open(new NewsController()).News_Read(All)).Single(n => n.NewsCode == news.NewsCode).Title);

            Assert.Equal(true, Field(Open(new NewsController(), privileges).Delete(news.NewsCode.Value), "isExecuted"));
            Assert.DoesNotContain(Rows<NewsModel>(Open(new NewsController()).News_Read(All)), n => n.NewsCode == news.NewsCode);
        }

        [Fact]
        public void SkillTypeIsSavedAndItsEmployeesSkillKeepsItFromDeletion()
        {
            var types = P(CommonPrivileges.SkillTypeSave, CommonPrivileges.SkillTypeDelete);
            Assert.Equal(true, Field(Open(new SkillTypeController(), types).Save(new SkillTypeModel { Name = "Welding " + Run, Arabic_Name = "لحام", CreatedBy = 1, CreationDate = DateTime.Now }), "result"));
            var type = Rows<SkillTypeModel>(Open(new SkillTypeController()).SkillType_Read(All)).Single(t => t.Name == "Welding " + Run);

            Func<EmployeeSkillModel> skill = () => new EmployeeSkillModel { EmployeeCode = 1, SkillTypeCode = type.SkillTypeCode.Value, Notes = "certified", CreatedBy = 1, CreationDate = DateTime.Now };
            Assert.True(Pair(Open(new EmployeeSkillController(), P(CommonPrivileges.Modify)).Save(skill())).Item1);
            var again = Pair(Open(new EmployeeSkillController(), P(CommonPrivileges.Modify)).Save(skill()));
            Assert.False(again.Item1);
            Assert.Contains("Welding " + Run, again.Item2);

            var refused = Open(new SkillTypeController(), types).Delete(type.SkillTypeCode.Value);
            Assert.Equal(false, Field(refused, "result"));
            Assert.Equal(SkillTypeRes.MsgSkillTypeRelatedWithEmployeeSkill, Field(refused, "message"));

            var mine = Rows<EmployeeSkillModel>(Open(new EmployeeSkillController()).EmployeeSkill_Read(All)).Single(s => s.SkillTypeCode == type.SkillTypeCode);
            Assert.Equal("Administrator", mine.EmployeeName);
            Assert.True(Pair(Open(new EmployeeSkillController(), P(CommonPrivileges.Delete)).Delete(mine.EmployeeSkillCode.Value)).Item1);
            Assert.Equal(true, Field(Open(new SkillTypeController(), types).Delete(type.SkillTypeCode.Value), "result"));
        }

        [Fact]
        public void PasswordPolicyIsSavedForAGroupAndDeleted()
        {
            var privileges = P(CommonPrivileges.Save, CommonPrivileges.Delete);
            int count = 40 + new Random().Next(1000);
            var saved = (Reply<bool, string>)Assert.IsType<JsonResult>(Open(new PasswordPolicyController(), privileges)
                .Save(new PasswordPolicyModel { SecurityGroupCode = 1, SecurityPasswordCount = count, SecurityPasswordSymbols = true, CreatedBy = 1, CreationDate = DateTime.Now })).Data;
            Assert.True(saved.Result);

            var policy = Rows<PasswordPolicyModel>(Open(new PasswordPolicyController()).PasswordPolicy_Read(All, new QuickSearchModel())).Single(p => p.SecurityPasswordCount == count);
            Assert.Equal("Administrators", policy.SecurityGroupName);
            Assert.True(policy.SecurityPasswordSymbols);

            Assert.True(((Reply<bool, string>)((JsonResult)Open(new PasswordPolicyController(), privileges).Delete(policy.PasswordPolicyCode.Value)).Data).Result);
            Assert.DoesNotContain(Rows<PasswordPolicyModel>(Open(new PasswordPolicyController()).PasswordPolicy_Read(All, new QuickSearchModel())), p => p.SecurityPasswordCount == count);
        }
        [Fact]
        public void CandidatesArePutForwardVotedForAndCounted()
        {
            var round = NewCandidacyRound();
            Assert.Equal(true, Field(Open(new QualityStandardController(), P(CommonPrivileges.Save_Quality_standard))
                .Save(new QualityStandardModel { Name = "Teamwork " + Run, Arabic_Name = "العمل الجماعي" }), "Result"));
            var quality = Rows<QualityStandardModel>(Open(new QualityStandardController()).QualityStandard_Read(All)).Single(q => q.Name == "Teamwork " + Run);

            var candidacy = new EmployeeCandidacyModel { CandidacySetupCode = round.Item1, SectionCode = "1", EmpCode = "1", Notes = "best of the month",
                CandidacyQualities = new List<EmployeeCandidacyQualityModel> { new EmployeeCandidacyQualityModel { QualityStandardCode = quality.QualityStandardCode.Value, CompetencyType = 2 } } };
            Assert.Equal(true, Field(Open(new EmployeeCandidacyController(), P(CommonPrivileges.AddEmployeeCandidacy)).Save(candidacy), "Status"));
            var candidate = Rows<EmployeeCandidacyModel>(Open(new EmployeeCandidacyController(), P(CommonPrivileges.ViewEmployeeCandidacy)).EmployeeCandidacy_Read(All, round.Item1, null)).Single();
            Assert.Equal("Administrator", candidate.EmployeeName);
            Assert.Equal("Administration", candidate.SectionName);
            Assert.Equal(2, Rows<EmployeeCandidacyQualityModel>(Open(new EmployeeCandidacyController()).gridCandidacyQuality_Read(All, candidate.EmployeeCandidacyID))
                .Single(q => q.QualityStandardCode == quality.QualityStandardCode).CompetencyType);

            var search = new IdealEmployeeSearch { SrchYear = round.Item2, SrchMonth = 1 };
            var ballot = Rows<VotingCandidateModel>(Open(new VotingCandidateController()).VotingCandidate_Read(All, search)).Single();
            Assert.False(ballot.IsVoted);
            ballot.IsVoted = true;
            Assert.Equal(true, Field(Open(new VotingCandidateController(), (int)SystemMenus.OpenVotingCandidate).Save(new List<VotingCandidateModel> { ballot }), "Msgtype"));
            Assert.True(Rows<VotingCandidateModel>(Open(new VotingCandidateController()).VotingCandidate_Read(All, search)).Single().IsVoted);

            var result = Rows<VotingCandidateModel>(Open(new VotingResultController()).VotingResult_Read(All, new IdealEmployeeSearch { SrchYear = round.Item2 })).Single();
            Assert.Equal(1, result.VotesCount);
            Assert.Equal("Administrator", result.CandidateEmployeeName);

            var refused = Open(new EmployeeCandidacyController(), P(CommonPrivileges.DeleteEmployeeCandidacy)).Delete(candidate.EmployeeCandidacyID.Value);
            Assert.Equal(ValidationMessageRes.ThisRecordIsrelatedtoAnotherData, Field(refused, "Message"));
        }

        [Fact]
        public void CandidacyRoundsRefuseOverlapsSecondCandidaciesAndSecondVotes()
        {
            var round = NewCandidacyRound();
            var setup = Rows<CandidacySetupModel>(Open(new CandidacySetupController()).CandidacySetup_Read(All)).Single(s => s.CandidacySetupCode == round.Item1);
            var overlapping = Open(new CandidacySetupController(), P(CommonPrivileges.SaveCandidacySetup)).Save(new CandidacySetupModel
                { CandidacyTypeCode = setup.CandidacyTypeCode, AnnualMonthly = 2, Year = setup.Year, FromDate = setup.ToDate.AddDays(-1), ToDate = setup.ToDate.AddDays(30) });
            Assert.Equal(CandidacySetupRes.MsgYearAndCandidacyTypeAreExistInOtherCandidacySetup, Field(overlapping, "Msg"));

            Func<EmployeeCandidacyModel> candidacy = () => new EmployeeCandidacyModel { CandidacySetupCode = round.Item1, SectionCode = "1", EmpCode = "1" };
            Assert.Equal(true, Field(Open(new EmployeeCandidacyController(), P(CommonPrivileges.AddEmployeeCandidacy)).Save(candidacy()), "Status"));
            Assert.Equal(VotingCandidateRes.ThisEmployeeHaveCandidacyThisMonth, Field(Open(new EmployeeCandidacyController(), P(CommonPrivileges.AddEmployeeCandidacy)).Save(candidacy()), "Message"));

            var secondVote = Open(new VoteSettingController(), P(CommonPrivileges.AddVoteSetting)).Save(new VoteSettingModel
                { CandidacySetupCode = round.Item1, Year = round.Item2 + 1, Month = 1, VoteStartDate = DateTime.Today, VoteEndDate = DateTime.Today });
            Assert.Equal(VotingCandidateRes.MsgDuplicateVoteSetting, Field(secondVote, "msg"));

            var candidate = Rows<EmployeeCandidacyModel>(Open(new EmployeeCandidacyController(), P(CommonPrivileges.ViewEmployeeCandidacy)).EmployeeCandidacy_Read(All, round.Item1, "1")).Single();
            Assert.Equal(true, Field(Open(new EmployeeCandidacyController(), P(CommonPrivileges.DeleteEmployeeCandidacy)).Delete(candidate.EmployeeCandidacyID.Value), "Status"));
        }

        /// <summary>
        /// A new candidacy type (one candidate a section) with a round open this month and a vote open today, in a year
        /// of its own; gives the round's code and the vote's year.
        /// </summary>
        private static Tuple<int, int> NewCandidacyRound()
        {
            string name = "Employee of the month " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(true, Field(Open(new CandidacyTypeController(), P(CommonPrivileges.SaveCandidacyType))
                .Save(new CandidacyTypeModel { Name = name, Arabic_Name = "موظف الشهر", MaxCandidatesCount = 1 }), "Success"));
            int type = Rows<CandidacyTypeModel>(Open(new CandidacyTypeController()).CandidacyType_Read(All)).Single(t => t.Name == name).CandidacyTypeCode.Value;

            int year = 3000 + new Random().Next(6000);
            Assert.Equal(true, Field(Open(new CandidacySetupController(), P(CommonPrivileges.SaveCandidacySetup)).Save(new CandidacySetupModel
                { CandidacyTypeCode = type, AnnualMonthly = 2, Year = year, FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(30) }), "Success"));
            int setup = Rows<CandidacySetupModel>(Open(new CandidacySetupController()).CandidacySetup_Read(All)).Single(s => s.CandidacyTypeCode == type).CandidacySetupCode.Value;

            Assert.Equal(true, Field(Open(new VoteSettingController(), P(CommonPrivileges.AddVoteSetting)).Save(new VoteSettingModel
                { CandidacySetupCode = setup, Year = year, Month = 1, VoteStartDate = DateTime.Today.AddDays(-1), VoteEndDate = DateTime.Today.AddDays(1) }), "success"));
            Assert.Equal(year, Rows<VoteSettingModel>(Open(new VoteSettingController()).VoteSetting_Read(All, setup)).Single().Year);
            return Tuple.Create(setup, year);
        }

        [Fact]
        public void EventIsSavedForItsEmployeesWhoAreNotifiedAndDeleted()
        {
            var privileges = P(CommonPrivileges.SaveEvent, CommonPrivileges.DeleteEvent);
            Open(new NotificationController(), P(CommonPrivileges.Mark_Notification_AsRead)).MarkAllAsRead((int)EmailTemplateCodes.EventMeetingCreated);
            var start = DateTime.Today.AddDays(3).AddHours(10);
            var saved = Open(new EventController(), privileges).Save(new EventModel { Title = "Planning " + Run, Description = "yearly plan", StartWithTime = start, EndWithTime = start.AddHours(2),
                CreatedBy = 1, CreationDate = DateTime.Now, EventEmployees = new List<EventEmployeeModel> { new EventEmployeeModel { EmployeeCode = 1 } } });
            Assert.Equal(true, Field(saved, "Success"));
            var meeting = Rows<EventModel>(Open(new EventController()).Event_Read(All)).Single(e => e.Title == "Planning " + Run);
            Assert.Equal(start, meeting.Start);
            Assert.Equal("admin", meeting.CreatorName);
            Assert.Equal("Administrator", Rows<EventEmployeeModel>(Open(new EventController()).EventEmployees_Read(All, meeting.EventCode,
                new List<EventSectionModel> { new EventSectionModel { SectionCode = "1" } }, true)).Single().EmployeeName);

            var notice = Unread(EmailTemplateCodes.EventMeetingCreated);
            Assert.Equal(1, notice.NotificationsCount);
            Assert.Equal("New event", notice.Subject);
            Assert.Equal(true, Field(Open(new NotificationController(), P(CommonPrivileges.Mark_Notification_AsRead)).MarkAsRead((int)notice.NotificationCode), "success"));
            Assert.Null(Unread(EmailTemplateCodes.EventMeetingCreated));

            Assert.Equal(true, Field(Open(new EventController(), privileges).Delete(meeting.EventCode.Value, false), "Success"));
            Assert.DoesNotContain(Rows<EventModel>(Open(new EventController()).Event_Read(All)), e => e.EventCode == meeting.EventCode);
            Assert.Equal("Event canceled", Unread(EmailTemplateCodes.EventMeetingCanceled).Subject);
        }

        /// <summary>The user's unread notifications of a kind, as the shared frame counts them (null when none).</summary>
        private static NotificationModel Unread(EmailTemplateCodes kind)
        {
            var notices = (IEnumerable<NotificationModel>)Field(Open(new SharedLayoutController(null)).GetGeneralNotifications(), "notifications");
            return notices.SingleOrDefault(n => n.NotificationTypeCode == (int)kind);
        }

        [Fact]
        public void ReportGroupsFiltersAndReportsAreKept()
        {
            Assert.Equal(true, Field(Open(new ReportsGroupController()).Save(new ReportsGroupModel { Name = "Payroll reports " + Run, Arabic_Name = "تقارير الرواتب" }), "result"));
            var group = Rows<ReportsGroupModel>(Open(new ReportsGroupController()).ReportGroup_Read(All)).Single(g => g.Name == "Payroll reports " + Run);
            Assert.Equal(true, Field(Open(new ReportsGroupController()).Delete(group.ReportGroupCode.Value), "result"));

            Assert.True(Pair(Open(new ReportSettingFilterController()).Save(new ParameterModel { Name = "Section " + Run, Arabic_Name = "القسم", ParameterName = "@Section", LookupTableName = "Section", CategoryType = 1 })).Item1);
            var filter = Rows<ParameterModel>(Open(new ReportSettingFilterController()).ReportSettingFilter_Read(All)).Single(f => f.Name == "Section " + Run);
            Assert.Equal("Section", filter.LookupTableName);
            Assert.True(Pair(Open(new ReportSettingFilterController()).Delete(filter.ParameterCode.Value)).Item1);
            Assert.DoesNotContain(Rows<ParameterModel>(Open(new ReportSettingFilterController()).ReportSettingFilter_Read(All)), f => f.Name == "Section " + Run);

            var lookups = (List<LookupModel>)Assert.IsType<JsonResult>(Open(new ReportsSettingController()).GetLookupTables()).Data;
            Assert.Contains(lookups, l => l.LookUpCodeStr.Equals("Section", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void LabelIsRenamed()
        {
            var label = Rows<LabelsNameModel>(Open(new LabelsNameController(), (int)Privileges.LabelsName).LabelsName_Read(All)).Single(l => l.LabelKey == "GeneralType");
            string name = label.Name;
            label.Name = "Staff kind " + Run;
            Assert.Equal(true, Field(Open(new LabelsNameController(), (int)Privileges.LabelsName).Save(label), "result"));
            Assert.Equal("Staff kind " + Run, Rows<LabelsNameModel>(Open(new LabelsNameController(), (int)Privileges.LabelsName).LabelsName_Read(All)).Single(l => l.LabelKey == "GeneralType").Name);
            label.Name = name;
            Assert.Equal(true, Field(Open(new LabelsNameController(), (int)Privileges.LabelsName).Save(label), "result"));
        }
        [Fact]
        public void PushNotificationTemplateIsSavedAndEdited()
        {
            var saved = Open(new MobileNotificationTemplateController(), 1374).Save(new MobileNotificationTemplateModel { MobileNotificationTypeCode = 38001, Body = "Loan of " + Run + " approved", Arabic_Body = "تمت الموافقة" });
            Assert.Equal(true, Field(saved, "error"));
            var template = Rows<MobileNotificationTemplateModel>(Open(new MobileNotificationTemplateController()).MobileNotificationTemplate_Read(All, null)).Single(m => m.Body == "Loan of " + Run + " approved");
            Assert.Equal("Loan request approved", template.MobileNotificationTypeName);

            template.Body = "Loan of " + Run + " finally approved";
            template.MobileNotificationTypeCode = 38003;
            Assert.Equal(true, Field(Open(new MobileNotificationTemplateController(), 1374).Save(template), "error"));
            var edited = Rows<MobileNotificationTemplateModel>(Open(new MobileNotificationTemplateController()).MobileNotificationTemplate_Read(All, null))
                .Single(m => m.MobileNotificationTemplateCode == template.MobileNotificationTemplateCode);
            Assert.Equal("Loan request finally approved", edited.MobileNotificationTypeName);
        }

        [Fact]
        public void MailTemplateIsSavedGivenToALevelAndDeletedOnlyWhenFree()
        {
            var privileges = P(CommonPrivileges.Save, CommonPrivileges.Delete);
            int eventCreated = (int)EmailTemplateCodes.EventMeetingCreated;
            Assert.Equal(true, Field(Open(new EmailTemplateController(), privileges).Save(new EmailTemplateModel { EmailTemplateTypeCode = eventCreated,
                Name = "Board meeting " + Run, Arabic_Name = "اجتماع", Subject = "Board", Body = "<p>@Model.Title</p>" }), "success"));
            var templates = Rows<EmailTemplateModel>(Open(new EmailTemplateController()).EmailTemplate_Read(All, null, eventCreated, null));
            var template = templates.Single(m => m.Name == "Board meeting " + Run);
            Assert.Equal("Event created", template.EmailTemplateTypeName);

            var standard = templates.Single(m => m.IsDefault);
            Assert.Equal(EmailTemplateRes.MsgCannotDeleteDefaultTemplate, Field(Open(new EmailTemplateController(), privileges).Delete(standard.EmailTemplateCode.Value), "Message"));

            string level = (100 + new Random().Next(150)).ToString();
            var levelTemplates = new Dictionary<string, string> { { "LevelCode", level }, { eventCreated.ToString(), template.EmailTemplateCode.ToString() } };
            Assert.True(Pair(Open(new EmailTemplateLevelController(), 1032).Save(levelTemplates)).Item1);
            Assert.Equal(EmailTemplateRes.MsgEmailTemplateRelatedToLevel, Field(Open(new EmailTemplateController(), privileges).Delete(template.EmailTemplateCode.Value), "Message"));

            Assert.True(Pair(Open(new EmailTemplateLevelController(), 1032).Save(new Dictionary<string, string> { { "LevelCode", level } })).Item1);
            Assert.Equal(true, Field(Open(new EmailTemplateController(), privileges).Delete(template.EmailTemplateCode.Value), "success"));
        }

        [Fact]
        public void MailTemplateWithInsertedFieldsIsSavedFromTheForm()
        {
            var fields = ((IEnumerable<object>)((JsonResult)Open(new EmailTemplateController()).GetDynamicFieldsByType(34)).Data).Select(f => (string)JsonAnswer.Member(f, "value")).ToList();
            string body = "<p>" + fields[0] + " / " + fields[1] + "</p>";
            HttpContext.Current = null; // MVC's metadata cache reads its settings from the configuration, outside a request
            var metadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(EmailTemplateModel));
            var form = "EmailTemplateTypeCode=34&Name=Privileges+" + Run + "&Arabic_Name=x&Subject=Privileges&Body=" + HttpUtility.UrlEncode(body);
            var controller = Open(() => new EmailTemplateController(), new HttpContext(new Posted(form)), P(CommonPrivileges.Save));
            Microsoft.Web.Infrastructure.DynamicValidationHelper.ValidationUtility.EnableDynamicValidation(HttpContext.Current); // as MvcHandler does
            var factories = new ValueProviderFactoryCollection(ValueProviderFactories.Factories.ToList()); // the site's, as its start sets them
            ERPWeb.UnvalidatedFormValueProviderFactory.Apply(factories);
            var model = (EmailTemplateModel)new DefaultModelBinder().BindModel(controller.ControllerContext, new ModelBindingContext
                { ModelMetadata = metadata, ValueProvider = factories.GetValueProvider(controller.ControllerContext) });
            Assert.Equal(true, Field(controller.Save(model), "success"));
            Assert.Equal(body, Rows<EmailTemplateModel>(Open(new EmailTemplateController()).EmailTemplate_Read(All, null, 34, null)).Single(m => m.Name == "Privileges " + Run).Body);
        }

        /// <summary>A form posted to the site.</summary>
        private class Posted : System.Web.Hosting.SimpleWorkerRequest
        {
            private readonly byte[] body;
            public Posted(string form) : base("EmailTemplate/Save", "", new StringWriter()) { body = System.Text.Encoding.UTF8.GetBytes(form); }
            public override string GetHttpVerbName() => "POST";
            public override string GetRawUrl() => "/EmailTemplate/Save";
            public override string GetKnownRequestHeader(int index) => index == HeaderContentType ? "application/x-www-form-urlencoded"
                : index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index);
            public override byte[] GetPreloadedEntityBody() => body;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
        }

        [Fact]
        public void OrientationIsSavedEditedAndDeleted()
        {
            var saved = Open(new OrientationController(), 1283).Save(new OrientationModel { Name = "Welcome " + Run, Arabic_Name = "مرحبا", DisplayFromHiringDate = DateTime.Today,
                CreatedBy = 1, CreationDate = DateTime.Now, OrientationFiles = new List<OrientationFileModel>() });
            Assert.Equal(true, Field(saved, "success"));
            var orientation = Rows<OrientationModel>(Open(new OrientationController()).Orientation_Read(All)).Single(o => o.Name == "Welcome " + Run);
            Assert.False(orientation.IsClosed);

            orientation.Name = "Welcome aboard " + Run;
            orientation.OrientationFiles = new List<OrientationFileModel>();
            Assert.Equal(true, Field(Open(new OrientationController(), 1283).Save(orientation), "success"));
            Assert.Equal("Welcome aboard " + Run, Rows<OrientationModel>(Open(new OrientationController()).Orientation_Read(All)).Single(o => o.OrientationCode == orientation.OrientationCode).Name);

            Assert.Equal(true, Field(Open(new OrientationController(), P(CommonPrivileges.DeleteOrientation)).Delete(orientation.OrientationCode.Value), "success"));
            Assert.DoesNotContain(Rows<OrientationModel>(Open(new OrientationController()).Orientation_Read(All)), o => o.OrientationCode == orientation.OrientationCode);
        }

        [Fact]
        public void OrientationWithTwoFilesOfOneNameIsRefusedAndNotStored()
        {
            var files = new List<OrientationFileModel> { new OrientationFileModel { FileName = "guide.pdf" }, new OrientationFileModel { FileName = "guide.pdf" } };
            var refused = Open(new OrientationController(), 1283).Save(new OrientationModel { Name = "Guide " + Run, Arabic_Name = "دليل", DisplayFromHiringDate = DateTime.Today,
                CreatedBy = 1, CreationDate = DateTime.Now, OrientationFiles = files });
            Assert.Equal(ValidationMessageRes.MsgDuplicateFileName, Field(refused, "message"));
            Assert.DoesNotContain(Rows<OrientationModel>(Open(new OrientationController()).Orientation_Read(All)), o => o.Name == "Guide " + Run);
        }
        [Fact]
        public void SecurityGroupIsSavedEditedAndDeletedButNotTwiceOnALevelNorWithUsers()
        {
            var privileges = P(CommonPrivileges.Security_SecurityGroup_Add, CommonPrivileges.Security_SecurityGroup_Modify, CommonPrivileges.Security_SecurityGroup_Delete);
            int generalType = 100000 + new Random().Next(800000);
            Func<SecurityGroupModel> group = () => new SecurityGroupModel { Name = "Auditors " + Run, Arabic_Name = "المراجعون", SecurityLevel = 7, GeneralType = generalType };
            Assert.True(((AjaxResult<bool, string>)Assert.IsType<JsonResult>(Open(new SecurityGroupController(), privileges).Save(group())).Data).Result);
            var twice = (AjaxResult<bool, string>)Assert.IsType<JsonResult>(Open(new SecurityGroupController(), privileges).Save(group())).Data;
            Assert.False(twice.Result);
            Assert.Contains("Level", twice.Message);

            var search = new QuickSearchModel { IsQuickSearch = true, SrchQuickSearch = "Auditors " + Run };
            var saved = Rows<SecurityGroupModel>(Open(new SecurityGroupController()).SecurityGroup_Read(All, search)).Single();
            saved.Name = "Internal auditors " + Run;
            Assert.True(((AjaxResult<bool, string>)((JsonResult)Open(new SecurityGroupController(), privileges).Save(saved)).Data).Result);
            Assert.Equal("Internal auditors " + Run, Rows<SecurityGroupModel>(Open(new SecurityGroupController()).SecurityGroup_Read(All, search)).Single().Name);

            var withUsers = (AjaxResult<bool, string>)((JsonResult)Open(new SecurityGroupController(), privileges).Delete(1)).Data;
            Assert.Equal(SecurityGroupRes.MsgSecurityGroupRelatedToSecurityUsers, withUsers.Message);
            Assert.True(((AjaxResult<bool, string>)((JsonResult)Open(new SecurityGroupController(), privileges).Delete(saved.SecurityGroupCode.Value)).Data).Result);
            Assert.Empty(Rows<SecurityGroupModel>(Open(new SecurityGroupController()).SecurityGroup_Read(All, search)));
        }

        [Fact]
        public void GroupPrivilegesAreGivenAndTakenBack()
        {
            var privileges = P(CommonPrivileges.Security_SecurityGroup_Add);
            Assert.True(((AjaxResult<bool, string>)((JsonResult)Open(new SecurityGroupController(), privileges)
                .Save(new SecurityGroupModel { Name = "Clerks " + Run, SecurityLevel = 3, GeneralType = 100000 + new Random().Next(800000) })).Data).Result);
            int group = Rows<SecurityGroupModel>(Open(new SecurityGroupController()).SecurityGroup_Read(All, new QuickSearchModel { IsQuickSearch = true, SrchQuickSearch = "Clerks " + Run }))
                .Single().SecurityGroupCode.Value;
            Func<List<int>> granted = () => new BLL.Common.SecurityRepository(Branch, Languages.English).GetSecurityGroupPrivileges(group).Select(p => p.ID).ToList();

            Assert.Equal(true, Field(Open(new SecurityPrivilegeController(), 1019).Save(group.ToString(), "1074,1019", "", null), "success"));
            Assert.Equal(new[] { 1019, 1074 }, granted().OrderBy(p => p));
            Assert.Equal(true, Field(Open(new SecurityPrivilegeController(), 1019).Save(group.ToString(), "", "1074", null), "success"));
            Assert.Equal(new[] { 1019 }, granted());
        }

        [Fact]
        public void UserIsEditedGivenSectionsAndPaySlipsAndDeleted()
        {
            var privileges = P(CommonPrivileges.SecurityUserSave, CommonPrivileges.SecurityUserEdit, CommonPrivileges.SecurityUserDelete);
            int code = NewUser("clerk" + Run);
            var users = Rows<SecurityUserModel>(Open(new SecurityUserController()).SecurityUser_Read(All, new SecurityUserSearch { SrchUserName = "clerk" + Run }));
            var user = users.Single();
            user.Name = "Senior clerk " + Run;
            user.Password = "*****";
            Assert.Equal(true, Field(Open(new SecurityUserController(), privileges).Save(user), "Success"));
            Assert.Equal("Senior clerk " + Run, Rows<SecurityUserModel>(Open(new SecurityUserController()).SecurityUser_Read(All, new SecurityUserSearch { SrchUserName = "clerk" + Run })).Single().Name);

            var sections = new List<SecurityUserSectionModel> { new SecurityUserSectionModel { SectionCode = "1", IsSelected = true } };
            var employees = new List<SecurityUserEmployeeModel> { new SecurityUserEmployeeModel { EmployeeCode = 1, IsSelected = true, FullOption = true } };
            Assert.Equal(true, Field(Open(new SecuritySectionController(), 1028).SaveUserSections(sections, employees, code, null, 1), "result"));
            Assert.True(Rows<SecurityUserSectionModel>(Open(new SecuritySectionController(), 1229).SecuritySection_Read(All, code, null, null, 1)).Single(s => s.SectionCode == "1").IsSelected);
            Assert.True(Rows<SecurityUserEmployeeModel>(Open(new SecuritySectionController()).SecurityEmployee_Read(All, code, sections, 1)).Single(e => e.EmployeeCode == 1).FullOption);

            Assert.True(Pair(Open(new PaySlipPrivilegeController(), 15305).Save(code, 3, new List<PaySlipPrivilegeLevelsModel> { new PaySlipPrivilegeLevelsModel { LevelCode = 2 } })).Item1);
            var paySlips = (Tuple<int, List<byte>>)Assert.IsType<JsonResult>(Open(new PaySlipPrivilegeController()).GetPaySlipPrivilegeSelect(code)).Data;
            Assert.Equal(3, paySlips.Item1);
            Assert.Equal(new byte[] { 2 }, paySlips.Item2);

            Assert.Equal(true, Field(Open(new SecurityUserController(), privileges).Delete(code), "Success"));
            Assert.Empty(Rows<SecurityUserModel>(Open(new SecurityUserController()).SecurityUser_Read(All, new SecurityUserSearch { SrchUserName = "clerk" + Run })));
        }

        /// <summary>A user of the group Administrators in location 1, added as the licence server would let it be.</summary>
        private static int NewUser(string userName)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
            {
                var command = new System.Data.SqlClient.SqlCommand("INSERT INTO SecurityUser (UserName, Password, Name, SecurityGroupCode, SecurityLevel, LocationCode, IsActive) " +
                    "VALUES (@userName, N'secret123', N'Clerk', 1, 1, 1, 1); SELECT CAST(SCOPE_IDENTITY() AS int)", connection);
                command.Parameters.AddWithValue("@userName", userName);
                connection.Open();
                return (int)command.ExecuteScalar();
            }
        }
        [Fact]
        public void SettingIsSavedByKeyAndShownInItsCategory()
        {
            Func<string> nameLength = () => ((List<ConfigParameterModel>)Assert.IsType<ViewResult>(Open(new ConfigParameterController(), 1021).Settings(1)).Model)
                .Single(p => p.ConfigKey == "RecForeignerNameLength").ConfigValue;
            Assert.Contains(((List<ConfigCategoryModel>)Assert.IsType<ViewResult>(Open(new ConfigParameterController(), 1021).Index()).Model), c => c.ConfigParameters.Any(p => p.ConfigKey == "RecForeignerNameLength"));

            Assert.True(Pair(Open(new ConfigParameterController(), 1022).Index(new Dictionary<string, string> { { "RecForeignerNameLength", "4" } })).Item1);
            Assert.Equal("4", nameLength());
            Assert.Equal(true, Field(Open(new SystemSecurityConfigController(), 1904).Save(new Dictionary<string, string> { { "RecForeignerNameLength", "3" } }), "success"));
            Assert.Equal("3", nameLength());
            Assert.Equal(false, Field(Open(new DashboardConfigController(), P(CommonPrivileges.SaveDashboard)).Save(new Dictionary<string, string> { { "NoSuchSetting" + Run, "1" } }), "isSuccess"));
        }

        [Fact]
        public void ModuleAndMenuAreAddedAndEdited()
        {
            Assert.Equal(true, Field(Open(new AppModuleController(), P(CommonPrivileges.ModuelsPopupAdd)).Save(new AppModuleModel { Name = "Fleet " + Run, Arabic_Name = "الأسطول" }), "isSuccess"));
            var module = Rows<AppModuleModel>(Open(new AppModuleController()).AppModule_Read(All)).Single(m => m.Name == "Fleet " + Run);
            Assert.False(module.IsLicensed);
            module.Name = "Fleet and cars " + Run;
            Assert.Equal(true, Field(Open(new AppModuleController(), P(CommonPrivileges.ModuelsPopupAdd)).Save(module), "isSuccess"));
            Assert.Equal("Fleet and cars " + Run, Rows<AppModuleModel>(Open(new AppModuleController()).AppModule_Read(All)).Single(m => m.AppModuleCode == module.AppModuleCode).Name);

            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBScript"));
            var menu = new SystemMenuModel { Name = "Cars " + Run, Arabic_Name = "السيارات", ControllerName = "/Cars", ActionName = "Index", HTTPMethod = "GET", Sequence = 1, IsVisible = true,
                ShowInPrivilegePage = true, SystemMenuModules = new List<SystemMenuModuleModel> { new SystemMenuModuleModel { AppModuleCode = module.AppModuleCode } } };
            Assert.True(((AjaxResult<bool, string>)((JsonResult)Open(new SystemMenuController(), P(CommonPrivileges.SaveAddSystemMenu)).Save(menu)).Data).Result);
            var saved = Rows<SystemMenuModel>(Open(new SystemMenuController()).SystemMenu_Read(All, module.AppModuleCode)).Single();
            Assert.Equal("/Cars", saved.ControllerName);
            Assert.Contains("Cars " + Run, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBScript", "CreatAndUpdataScriptSystemMenu" + DateTime.Now.Year + ".txt")));

            Assert.Equal(true, Field(Open(new SystemMenuModuleController(), 1902).Save("31", saved.SystemMenuCode + "-Cars", ""), "success"));
            Assert.Contains(Rows<SystemMenuModel>(Open(new SystemMenuController()).SystemMenu_Read(All, 31)), m => m.SystemMenuCode == saved.SystemMenuCode);
            Assert.Equal(true, Field(Open(new SystemMenuModuleController(), 1902).Save("31", "", saved.SystemMenuCode + "-Cars"), "success"));
            Assert.DoesNotContain(Rows<SystemMenuModel>(Open(new SystemMenuController()).SystemMenu_Read(All, 31)), m => m.SystemMenuCode == saved.SystemMenuCode);
        }

        [Fact]
        public void SqlInterfaceRunsAQueryButNoChangeOfEveryRow()
        {
            var tables = (List<SqlInterfaceTabelNameModel>)Assert.IsType<JsonResult>(Open(new SqlInterfaceController()).GetTables(1)).Data;
            Assert.Contains(tables, n => n.Name == "News");
            var columns = (List<SqlInterfaceTabelNameModel>)Assert.IsType<JsonResult>(Open(new SqlInterfaceController()).GetColumName("News")).Data;
            Assert.Equal("NewsCode", columns.First().Name);

            var data = Assert.IsType<PartialViewResult>(Open(new SqlInterfaceController(), P(CommonPrivileges.PvSqlInterface)).RunQuary("SELECT UserName FROM SecurityUser WHERE SecurityUserCode = 1"));
            Assert.Equal("_Data", data.ViewName);
            Assert.Equal("admin", ((System.Data.DataTable)data.Model).Rows[0]["UserName"]);

            foreach (var everyRow in new[] { "UPDATE News SET Title = N'x'", "delete from News where NewsCode=NewsCode" })
            {
                var refused = Assert.IsType<PartialViewResult>(Open(new SqlInterfaceController(), P(CommonPrivileges.PvSqlInterface)).RunQuary(everyRow));
                Assert.Equal("_Error", refused.ViewName);
                Assert.Equal(SqlInterfaceRes.MsgCantRunUpdateQueryWithoutWhere, refused.Model);
            }
        }

        [Fact]
        public void DashboardListsItsChartsAndCountsTheLocations()
        {
            var categories = (List<Models.Dashboard.DashboardCategoryModel>)Assert.IsType<ViewResult>(Open(() => new GeneralDashboardController(), 1380).Index()).Model;
            var staff = categories.Single(c => c.Name == "Staff");
            Assert.Contains(staff.Charts, c => c.ActionName == "GetEmployeesCountByLocation");
            var charts = (Models.Dashboard.DashboardCategoryModel)Assert.IsType<PartialViewResult>(Open(() => new GeneralDashboardController(), 1380).DetailsCharts(staff.DashboardCategoryCode, 1, 2026, 1)).Model;
            Assert.Equal(staff.Charts.Count, charts.Charts.Count);
            int locations = new BLL.Common.LocationRepository(Branch, Languages.English).GetLocationsWithCodes().Count;
            Assert.Equal(locations.ToString("n0"), Assert.IsType<PartialViewResult>(Open(() => new GeneralDashboardController(), 1380).GetLocationsCount()).Model);
        }

        [Fact]
        public void SalaryBandIsMarkedAsEffectiveAndEmployeeMailIsChanged()
        {
            int band = 900000 + new Random().Next(90000);
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
            {
                connection.Open();
                new System.Data.SqlClient.SqlCommand("INSERT INTO Basis (BandCode, Name, Arabic_Name) VALUES (" + band + ", N'Housing', N'السكن')", connection).ExecuteNonQuery();
            }
            Assert.Equal(true, Field(Open(new BandSalaryConfigurationController(), 19002).Save(new List<BasisModel> { new BasisModel { BandCode = band, SystemEffect = true } }), "result"));
            Assert.Contains(Rows<BasisModel>(Open(new BandSalaryConfigurationController(), 19001).BandSalaryConfiguration_Read(All, 1)), b => b.BandCode == band && b.Name == "Housing");

            string mail = "admin" + Run + "@hrsuite.local";
            Assert.Equal(true, Field(Open(new EmailController(), P(CommonPrivileges.PvEditEmail)).Edit(new List<int> { 1 }, mail), "isSuccess"));
            Assert.Equal(mail, Rows<Models.Personal.EmployeeEmailModel>(Open(new EmailController(), P(CommonPrivileges.PvViewEmail)).Email_Read(All, "1")).Single(e => e.EmployeeCode == 1).Email);
            Open(new EmailController(), P(CommonPrivileges.PvEditEmail)).Edit(new List<int> { 1 }, null);
        }
        [Fact]
        public void CircularTypeIsKeptByTheErpApi()
        {
            Func<CircularsDecisionTypeController> screen = () => new CircularsDecisionTypeController(new ERPWeb.Areas.WorkFlow.ApiWorkFlowService(new SST.Integration.IntegrationManager(), null));
            Func<List<int>> codes = () => Rows<CircularsDecisionTypeModel>(Open(screen).CircularsDecisionType_Read(All, new QuickSearchModel()).Result).Select(c => c.CircularsDecisionTypeCode.Value).ToList();
            var before = codes();

            Assert.Equal(true, Field(Open(screen).Save(new CircularsDecisionTypeModel()).Result, "success"));
            int added = codes().Except(before).Single();
            Assert.Equal(added, ((CircularsDecisionTypeModel)Assert.IsType<ViewResult>(Open(screen).Save(added).Result).Model).CircularsDecisionTypeCode);

            Assert.Equal(true, Field(Open(screen).Delete(added).Result, "success"));
            Assert.DoesNotContain(added, codes());
        }

        [Fact]
        public void AuthorityIsChangedOnlyToOneTheUserHolds()
        {
            int user = NewUser("head" + Run), held, other;
            using (var connection = new System.Data.SqlClient.SqlConnection(Branch))
            {
                connection.Open();
                Func<string, int> authority = name =>
                {
                    var command = new System.Data.SqlClient.SqlCommand("INSERT INTO Authority (Name, Arabic_Name, LocationCode, AuthorityKind) " +
                        "VALUES (@name, N'جهة', 1, 3); SELECT CAST(SCOPE_IDENTITY() AS int)", connection);
                    command.Parameters.AddWithValue("@name", name);
                    return (int)command.ExecuteScalar();
                };
                held = authority("Payroll " + Run);
                other = authority("Audit " + Run);
                var grant = new System.Data.SqlClient.SqlCommand("INSERT INTO SecurityUserAuthority (SecurityUserCode, AuthorityCode) VALUES (@user, @authority)", connection);
                grant.Parameters.AddWithValue("@user", user);
                grant.Parameters.AddWithValue("@authority", held);
                grant.ExecuteNonQuery();
            }
            Func<LoggedUser> signedIn = () => (LoggedUser)HttpContext.Current.Session["LoggedUser"];
            Func<HomeController> home = () => { var controller = Open(new HomeController()); signedIn().UserCode = user; return controller; };

            home().ChangeAuthority(held);
            Assert.Equal(held, signedIn().UserAuthorityCode);

            home().ChangeAuthority(other);
            Assert.Equal(0, signedIn().UserAuthorityCode);
        }
    }
}
