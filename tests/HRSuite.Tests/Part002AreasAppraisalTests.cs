using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.Appraisal;
using BLL.Dashboard.Appraisal;
using BLL.Recruitment.Services;
using Dapper;
using ERPWeb.Areas.Appraisal.Controllers;
using ERPWeb.Areas.Meeting;
using ERPWeb.Areas.Meeting.Controllers;
using ERPWeb.Areas.PMS.Services;
using ERPWeb.Areas.Recruitment.Controllers;
using ERPWeb.Areas.Recruitment.Services;
using ERPWeb.Areas.Training.Controllers;
using ERPWeb.Areas.Training.Services;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR.Messaging;
using Models.Appraisal;
using Models.Base;
using Models.Common;
using Models.Meeting;
using Models.Recruitment;
using Models.SSTWebClients;
using Models.Training;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's Appraisal, PMS, Recruitment, Training and Meeting areas on the SQL Server replacement (database SSTBranch) and the
    /// web API stand-in (127.0.0.1:8090), through their controllers with the user admin in the session. Values are unique per run.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AreasAppraisalTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>The controller in a request whose session holds the branch database, the user admin and the client's APIs on the stand-in.</summary>
        private static T Open<T>(T controller, AppSettings settings = null) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new Models.Base.BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            foreach (ClientApi api in new[] { ClientApi.PMS, ClientApi.Recruitment, ClientApi.Training, ClientApi.ERP })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            SignedIn.Begin("areas", user, Branch, settings: settings);
            return SignedIn.Open(controller);
        }

        /// <summary>The form as MVC's binder leaves it: the model's validation errors in ModelState.</summary>
        private static T Bound<T>(T controller, object model) where T : Controller
        {
            var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            System.ComponentModel.DataAnnotations.Validator.TryValidateObject(model, new System.ComponentModel.DataAnnotations.ValidationContext(model), results, true);
            foreach (var error in results)
                controller.ModelState.AddModelError(error.MemberNames.FirstOrDefault() ?? "", error.ErrorMessage);
            return controller;
        }

        /// <summary>The site's content addresses as written (the test host has no application path to put them under).</summary>
        private class ContentUrl : UrlHelper
        {
            public ContentUrl(System.Web.Routing.RequestContext request) : base(request) { }
            public override string Content(string contentPath) => contentPath;
        }

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        [Fact]
        public void AppraisalCategoriesAreSavedAndOneAnEvaluationTypeUsesIsKeptFromDeletion()
        {
            Func<AppraisalCategoryController> screen = () => Open(new AppraisalCategoryController(new AppraisalCategoryAppService()));
            foreach (var name in new[] { "Skills " + Run, "Targets " + Run })
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(screen().Save(new AppraisalCategoryModel { Name = name, Arabic_Name = "فئة",
                    AppraisalCategoryTypes = new List<AppraisalCategoryTypeModel> { new AppraisalCategoryTypeModel { CategoryTypeCode = 1 } } })).Data, "Success"));
            var empty = new AppraisalCategoryModel { Arabic_Name = "فئة" };
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(Bound(screen(), empty).Save(empty)).Data, "Success"));

            var mine = Rows<AppraisalCategoryModel>(screen().AppraisalCategory_Read(All, new QuickSearchModel { SrchQuickSearch = Run })).OrderBy(c => c.Name).ToList();
            Assert.Equal(new[] { "Skills " + Run, "Targets " + Run }, mine.Select(c => c.Name));
            Assert.Equal(1, new AppraisalCategoryAppService().GetById(mine[0].AppraisalCategoryCode.Value).AppraisalCategoryTypes.Single().CategoryTypeCode);

            Sql("INSERT INTO EvaluationTypeCategory (EvaluationTypeCode, AppraisalCategoryCode) VALUES (0, @code)", new { code = mine[0].AppraisalCategoryCode });
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(screen().Delete(mine[0].AppraisalCategoryCode.Value)).Data, "Success"));
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(screen().Delete(mine[1].AppraisalCategoryCode.Value)).Data, "Success"));
        }

        [Fact]
        public void CurveLevelsMustCoverOneToAHundredAndAnEvaluationsIncreaseIsItsLevelsShareOfTheSalary()
        {
            var levels = new[] { (1m, 60m, 30m, 0m), (61m, 100m, 70m, 10m) }.Select((l, i) => new AppraisallevelModel { Name = "Level " + i + " " + Run, Arabic_Name = "مستوى",
                MinValuePercentage = l.Item1, MaxValuePercentage = l.Item2, MaxEmployeePercentage = l.Item3, IncreasePercentage = l.Item4, IncentivePercentage = l.Item4 }).ToList();
            foreach (var level in levels)
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new CurvelevelController(new CurvelevelAppService(), new CurveAppService())).Save(level)).Data, "Success"));
            Func<CurveTypeController> curves = () => Open(new CurveTypeController(new CurveAppService(), new CurvelevelAppService()));
            var curve = new CurveModel { Name = "Curve " + Run, Arabic_Name = "منحنى", Curvedlevels = levels.Take(1).Select(l => new CurveDetailModel { AppraisallevelCode = l.AppraisallevelCode.Value }).ToList() };
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(curves().Save(curve)).Data, "result"));
            curve.Curvedlevels = levels.Select(l => new CurveDetailModel { AppraisallevelCode = l.AppraisallevelCode.Value }).ToList();
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(curves().Save(curve)).Data, "result"));

            // A one-off evaluation type takes one period; two employees evaluated in it at 80% and 40% (the evaluation screens are kept out).
            var type = new EvaluationTypeModel { Name = "Yearly " + Run, Arabic_Name = "سنوي " + Run };
            Open(new EvaluationPeriodController(new EvaluationTypeAppService()));
            new EvaluationTypeAppService().Save(type);
            Func<EvaluationPeriodModel> period = () => new EvaluationPeriodModel { EvaluationTypeCode = type.EvaluationTypeCode, Name = "2026 " + Run, Arabic_Name = "٢٠٢٦",
                PeriodFromDate = new DateTime(2026, 1, 1), PeriodToDate = new DateTime(2026, 12, 31), EvaluationPeriodMonths = new List<EvaluationPeriodMonthModel> { new EvaluationPeriodMonthModel { Year = 2026, Month = 12 } } };
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new EvaluationPeriodController(new EvaluationTypeAppService())).Save(period())).Data, "success"));
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(Open(new EvaluationPeriodController(new EvaluationTypeAppService())).Save(period())).Data, "success"));
            var periodCode = new EvaluationTypeAppService().GetEvaluationPeriod(type.EvaluationTypeCode.Value, Languages.English, null).Single().EvaluationPeriodCode;
            Assert.IsType<ViewResult>(Open(new EvaluationPeriodController(new EvaluationTypeAppService())).Save(periodCode));
            Open(new AppraisalCategoryController(new AppraisalCategoryAppService())).Save(new AppraisalCategoryModel { Name = "Evaluated " + Guid.NewGuid().ToString("N"), Arabic_Name = "فئة",
                AppraisalCategoryTypes = new List<AppraisalCategoryTypeModel> { new AppraisalCategoryTypeModel { CategoryTypeCode = 1 } } });
            int first = new Random().Next(100000, 900000);
            foreach (var (employee, percentage) in new[] { (first, 80m), (first + 1, 40m) })
            {
                Sql("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, BasicSalary) VALUES (@employee, @name, @name, 5000)", new { employee, name = "Evaluated " + Run });
                var evaluation = Sql("INSERT INTO EmployeeEvaluation (EvaluationTypeCode, EvaluationPeriodCode, EmployeeCode, EvaluatorCode, EvaluationDate) VALUES (@type, @periodCode, @employee, 1, GETDATE()); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int)", new { type = type.EvaluationTypeCode, periodCode, employee });
                Sql("INSERT INTO EmployeeEvaluationCategory (EmployeeEvaluationCode, AppraisalCategoryCode, ActualPercentage) SELECT @evaluation, MIN(AppraisalCategoryCode), @percentage FROM AppraisalCategory",
                    new { evaluation, percentage });
            }

            var increases = Rows<CalculatingAnnualIncreaseModel>(Open(new CalculatingAnnualIncreaseController(new CalculatingAnnualIncreaseAppService()))
                .CalculatingAnnualIncrease_Read(All, type.EvaluationTypeCode, periodCode, curve.CurveCode));
            Assert.Equal(new decimal?[] { 500m, 0m }, increases.OrderBy(i => i.EmployeeCode).Select(i => i.Amount));
            var report = new EmployeeEvaluationCategoryRepository(Branch, Languages.English).GetEmployeeEvaluationCategoryReport(type.EvaluationTypeCode.Value, (int)Languages.English,
                Languages.English, "", null, new List<int> { first, first + 1 }, null);
            Assert.Equal(new[] { 80d, 40d }, report.OrderBy(r => r.EmployeeCode).Select(r => r.ActualPercentage));
        }

        [Fact]
        public void APeriodAcrossTheYearEndIsSavedWithItsMonthsOfBothYears()
        {
            var type = new EvaluationTypeModel { Name = "Winter " + Run, Arabic_Name = "شتوي " + Run };
            Open(new EvaluationPeriodController(new EvaluationTypeAppService()));
            new EvaluationTypeAppService().Save(type);
            var period = new EvaluationPeriodModel { EvaluationTypeCode = type.EvaluationTypeCode, Name = "Winter " + Run, Arabic_Name = "شتاء",
                PeriodFromDate = new DateTime(2026, 11, 1), PeriodToDate = new DateTime(2027, 2, 28),
                EvaluationPeriodMonths = new[] { (2026, 11), (2026, 12), (2027, 1), (2027, 2) }.Select(m => new EvaluationPeriodMonthModel { Year = m.Item1, Month = m.Item2 }).ToList() };
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new EvaluationPeriodController(new EvaluationTypeAppService())).Save(period)).Data, "success"));
            Assert.Equal(4, Sql("SELECT COUNT(1) FROM EvaluationPeriodMonth m JOIN EvaluationPeriod p ON p.EvaluationPeriodCode = m.EvaluationPeriodCode WHERE p.EvaluationTypeCode = @code",
                new { code = type.EvaluationTypeCode }));
        }

        [Fact]
        public void ACurveWithoutARoundingLevelIsShownForASectionNotPlacedYet()
        {
            var levels = new[] { (1m, 60m, 30m), (61m, 100m, 70m) }.Select((l, i) => new AppraisallevelModel { Name = "Plain " + i + " " + Run, Arabic_Name = "مستوى",
                MinValuePercentage = l.Item1, MaxValuePercentage = l.Item2, MaxEmployeePercentage = l.Item3, IncreasePercentage = 0m, IncentivePercentage = 0m }).ToList();
            foreach (var level in levels)
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new CurvelevelController(new CurvelevelAppService(), new CurveAppService())).Save(level)).Data, "Success"));
            var curve = new CurveModel { Name = "Plain curve " + Run, Arabic_Name = "منحنى", Curvedlevels = levels.Select(l => new CurveDetailModel { AppraisallevelCode = l.AppraisallevelCode.Value }).ToList() };
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new CurveTypeController(new CurveAppService(), new CurvelevelAppService())).Save(curve)).Data, "result"));

            var shown = Open(new EmployeeEvaluationCurveController(new CurveAppService(), new CurvelevelAppService(), new EmployeeEvaluationAppService(), new EmployeeEvaluationCurveAppService()))
                .GetCurveLevelEvaluation(0, 0, curve.CurveCode.Value, (int)EvaluationCureveSearchType.BySection, "1", true);
            Assert.Equal(2, ((IEnumerable<AppraisallevelEmployeeModel>)Assert.IsType<JsonResult>(shown).Data).Count());
        }

        [Fact]
        public void AnEmployeeEvaluatedAtALevelsMaximumIsPlacedInThatLevel()
        {
            var levels = new[] { (1m, 60m, 30m), (61m, 100m, 70m) }.Select((l, i) => new AppraisallevelModel { Name = "Edge " + i + " " + Run, Arabic_Name = "مستوى",
                MinValuePercentage = l.Item1, MaxValuePercentage = l.Item2, MaxEmployeePercentage = l.Item3, IncreasePercentage = 0m, IncentivePercentage = 0m }).ToList();
            foreach (var level in levels)
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new CurvelevelController(new CurvelevelAppService(), new CurveAppService())).Save(level)).Data, "Success"));
            var curve = new CurveModel { Name = "Edge curve " + Run, Arabic_Name = "منحنى", Curvedlevels = levels.Select(l => new CurveDetailModel { AppraisallevelCode = l.AppraisallevelCode.Value }).ToList() };
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new CurveTypeController(new CurveAppService(), new CurvelevelAppService())).Save(curve)).Data, "result"));

            // Two employees of a section of their own, evaluated at 60% and 100%: each level's maximum.
            int first = new Random().Next(100000, 900000);
            foreach (var (employee, percentage) in new[] { (first, 60m), (first + 1, 100m) })
            {
                Sql("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, LocationCode, SectionCode) VALUES (@employee, @name, @name, 1, @Run)", new { employee, name = "Edge " + Run, Run });
                var evaluation = Sql("INSERT INTO EmployeeEvaluation (EvaluationTypeCode, EvaluationPeriodCode, EmployeeCode) VALUES (@first, @first, @employee); SELECT CAST(SCOPE_IDENTITY() AS int)", new { first, employee });
                Sql("INSERT INTO EmployeeEvaluationCategory (EmployeeEvaluationCode, ActualPercentage) VALUES (@evaluation, @percentage)", new { evaluation, percentage });
            }

            var controller = SignedIn.Open(Open(new EmployeeEvaluationCurveController(new CurveAppService(), new CurvelevelAppService(), new EmployeeEvaluationAppService(), new EmployeeEvaluationCurveAppService())),
                wrapper: new Hosted(HttpContext.Current));
            controller.Url = new ContentUrl(controller.ControllerContext.RequestContext);
            var shown = (IEnumerable<AppraisallevelEmployeeModel>)Assert.IsType<JsonResult>(controller.GetCurveLevelEvaluation(first, first, curve.CurveCode.Value, (int)EvaluationCureveSearchType.BySection, Run, true)).Data;
            Assert.Equal(new[] { first.ToString(), (first + 1).ToString() }, shown.OrderBy(l => l.MinValuePercentage).Select(l => string.Join(" ", l.Employee.Select(e => e.Values.Split(',')[0]))));
        }

        [Fact]
        public void ASectionsAppraisalElementsAreSelectedAndClearedAgain()
        {
            var category = Sql("INSERT INTO AppraisalCategory (Name, Arabic_Name) VALUES (@name, @name); SELECT CAST(SCOPE_IDENTITY() AS int)", new { name = "Elements " + Guid.NewGuid().ToString("N") });
            var element = Sql("INSERT INTO AppraisalElement (Name, Arabic_Name, ElementTypeCode) VALUES (@name, @name, 1); SELECT CAST(SCOPE_IDENTITY() AS int)", new { name = "Quality " + Run });
            Sql("INSERT INTO AppraisalElementCategory (AppraisalElementCode, AppraisalCategoryCode, ElementWeight, SortNumber) VALUES (@element, @category, 50, 1)", new { element, category });
            Func<DepartmentAppraisalElementController> screen = () => Open(new DepartmentAppraisalElementController(new DepartmentAppraisalElementAppService()));
            var search = new DepartmentAppraisalElementModel { Year = 2026, AppraisalCategoryCode = category, SectionCode = "1" };
            foreach (var selected in new[] { true, false })
            {
                var details = Rows<DepartmentAppraisalElementDetailModel>(screen().DepartmentAppraisalElement_Read(All, search));
                details.ForEach(d => d.IsSelected = selected);
                var model = new DepartmentAppraisalElementModel { Year = 2026, AppraisalCategoryCode = category, SectionCode = "1", DepartmentAppraisalElementDetails = details };
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(screen().Save(model)).Data, "status"));
                Assert.Equal(selected, Rows<DepartmentAppraisalElementDetailModel>(screen().DepartmentAppraisalElement_Read(All, search)).Single().IsSelected);
            }
        }

        [Fact]
        public void PmsObjectivesAreAddedAndSearchedThroughThePerformanceApi()
        {
            Open(new AppraisalLookupController(null));
            var service = new ApiPerformanceSystemService(new IntegrationManager());
            Func<int> count = () => service.GetObjectives_Read(new Models.PMS.PerformanceSystem.PerformanceCommonSearchModel()).Result.Response.Count;
            int before = count();
            for (int i = 0; i < 2; i++)
                Assert.True(service.AddObjective(new Models.PMS.PerformanceSystem.ObjectiveModel()).Result.IsSucceded);
            Assert.Equal(before + 2, count());
        }

        [Fact]
        public void RecruitmentDashboardCountsTheApplicationsAndACandidatesProfileOpensOnlyUnderTheLicence()
        {
            var job = Sql("INSERT INTO RecruitJob (Name, Arabic_Name) VALUES (@name, @name); SELECT CAST(SCOPE_IDENTITY() AS int)", new { name = "Driver " + Run });
            var candidate = Sql("INSERT INTO ForeignerUser (UserName, Name, Arabic_Name, Email) VALUES (@name, @name, @name, 'c@example.com'); SELECT CAST(SCOPE_IDENTITY() AS int)", new { name = "cand" + Run });
            foreach (var (status, killer) in new (int?, int?)[] { (1, null), (1, null), (2, null), (null, 2) })
                Sql("INSERT INTO ApplyForJob (ForeignerUserCode, RecruitJobCode, SubmissionDate, IsSubmitted, EvaluationStatus, killerQuestion) VALUES (@candidate, @job, GETDATE(), 1, @status, @killer)",
                    new { candidate, job, status, killer });
            var chart = (List<Models.Dashboard.ChartModel>)Assert.IsType<JsonResult>(Open(new RecruitmentDashboardController(new RecDashboardService())).GetAcceptedAndRejectedInJobs(job)).Data;
            Assert.Equal(new[] { 2m, 1m, 0m, 1m }, chart.OrderBy(c => c.FieldCode).Select(c => c.Value));
            Assert.Equal(2, Rows<RecruitJobCandidatesModel>(Open(new DashboardEvaluationResultController(new RecDashboardService())).DashEvaluationResult_Read(All, 0, 1)).Count(c => c.RecruitJobCode == job));

            var profile = Sql("INSERT INTO RecruitEmployee (ForeignerUserCode) VALUES (@candidate); SELECT CAST(SCOPE_IDENTITY() AS int)", new { candidate });
            Func<AppSettings, RecruitEmployeeContactController> contacts = s =>
            {
                var controller = Open(new RecruitEmployeeContactController(new RecruitEmployeeContactService(), new RecruitmentLookupService(), new RecruitEmployeeService()), s);
                HttpContext.Current.Session["ForeignerLoggedUser"] = new ForeignerLoggedUser { ForeignerUserCode = candidate };
                return controller;
            };
            var unlicensed = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            unlicensed.ModulesLicenses[SystemModules.Recruitment] = false;
            Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(contacts(unlicensed).Index(profile)).ViewName);
            var licensed = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            licensed.ModulesLicenses[SystemModules.Recruitment] = true;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(contacts(licensed).Save(new RecruitEmployeeContactModel { RecruitEmployeeCode = profile, ContactTypeCode = 4, ContactValue = "c@example.com", IsDefault = true })).Data, "result"));
            Assert.Equal("c@example.com", Rows<RecruitEmployeeContactModel>(contacts(licensed).RecruitEmployeeContact_Read(All, profile)).Single().ContactValue);
        }

        [Fact]
        public void RecruitJobsAreSavedAndListedThroughTheRecruitmentApi()
        {
            foreach (var name in new[] { "Welder " + Run, "Painter " + Run })
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(Open(new RecruitJobController(new ApiRecruitmentService(new IntegrationManager()))).Save(new RecruitJobModel { Name = name, Arabic_Name = "وظيفة" }).Result).Data, "success"));
            var jobs = Rows<RecruitJobModel>(Open(new RecruitJobController(new ApiRecruitmentService(new IntegrationManager()))).RecruitJob_Read(All, new RecruitJobSearch()).Result);
            Assert.Equal(2, jobs.Count(j => j.Name != null && j.Name.EndsWith(Run)));
        }

        [Fact]
        public void CoursesNeedANameAndPublishingACoursePlanNotifiesTheTrainingPages()
        {
            Func<CourseController> courses = () => Open(new CourseController(new ApiTrainingService(new IntegrationManager())));
            foreach (var name in new[] { "Safety " + Run, "First aid " + Run })
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(courses().Save(new CourseModel { Name = name, Arabic_Name = "دورة", CourseLevel = 1 }).Result).Data, "success"));
            var empty = new CourseModel { Arabic_Name = "دورة" };
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(Bound(courses(), empty).Save(empty).Result).Data, "success"));
            Assert.Equal(2, Rows<CourseModel>(courses().Course_Read(All, new SearchCourseModel()).Result).Count(c => c.Name != null && c.Name.EndsWith(Run)));
            Assert.Equal(5, ((List<LookupModel>)courses().GetCourseLevel().Data).Count);

            long since = MessageBus.LastId;
            var published = Open(new CoursePlanController(new ApiTrainingService(new IntegrationManager()))).ChangeCoursePlanStatus(1, 1).Result;
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(published).Data, "result"));
            Assert.Contains(MessageBus.ReceiveAsync(since, TimeSpan.Zero).Result.Messages, m => m.Contains("TrainingHub") && m.Contains("updateTrainingNotifications"));
        }

        [Fact]
        public void EditingAnOutlineItemOfACoursePlanOpensThatItem()
        {
            Guid parent = Guid.NewGuid(), child = Guid.NewGuid();
            var controller = Open(new CoursePlanController(null));
            controller.TempData["CoursePlanOutLineList"] = new Dictionary<Guid, CoursePlanOutLineModel>
            {
                [parent] = new CoursePlanOutLineModel { CoursePlanOutLineCode = parent, ParentCode = Guid.Empty, Name = "Basics" },
                [child] = new CoursePlanOutLineModel { CoursePlanOutLineCode = child, ParentCode = parent, Name = "Hand washing" }
            };
            var form = Assert.IsType<PartialViewResult>(controller.SaveCoursePlanOutLine(child, parent).Result);
            Assert.Equal("Hand washing", Assert.IsType<CoursePlanOutLineModel>(form.Model).Name);
        }

        [Fact]
        public void RemovingACourseOutlineNodeRemovesItsChildrenToo()
        {
            Guid parent = Guid.NewGuid(), child = Guid.NewGuid(), grandchild = Guid.NewGuid(), other = Guid.NewGuid();
            var controller = Open(new CourseController(null));
            var outline = new Dictionary<Guid, CourseOutLineModel>
            {
                [parent] = new CourseOutLineModel { CourseOutLineCode = parent, ParentCode = Guid.Empty, Name = "Basics" },
                [child] = new CourseOutLineModel { CourseOutLineCode = child, ParentCode = parent, Name = "Hand washing" },
                [grandchild] = new CourseOutLineModel { CourseOutLineCode = grandchild, ParentCode = child, Name = "Soap" },
                [other] = new CourseOutLineModel { CourseOutLineCode = other, ParentCode = Guid.Empty, Name = "Fire" }
            };
            controller.TempData["CourseOutLineList"] = outline;
            controller.RemoveCourseOutLine(parent);
            Assert.Equal(new[] { other }, outline.Keys);

            // The course plan screen's outline is removed the same way.
            var plan = Open(new CoursePlanController(null));
            var planOutline = new Dictionary<Guid, CoursePlanOutLineModel>
            {
                [parent] = new CoursePlanOutLineModel { CoursePlanOutLineCode = parent, ParentCode = Guid.Empty },
                [child] = new CoursePlanOutLineModel { CoursePlanOutLineCode = child, ParentCode = parent },
                [other] = new CoursePlanOutLineModel { CoursePlanOutLineCode = other, ParentCode = Guid.Empty }
            };
            plan.TempData["CoursePlanOutLineList"] = planOutline;
            plan.RemoveCoursePlanOutLine(parent);
            Assert.Equal(new[] { other }, planOutline.Keys);
        }

        [Fact]
        public void MeetingsAreSavedListedAndDeletedThroughTheMeetingApi()
        {
            Func<MeetingController> meetings = () => Open(new MeetingController(new ApiMeetingService(new IntegrationManager())));
            foreach (var number in new[] { "A-" + Run, "B-" + Run })
                Assert.Equal(true, Member(Assert.IsType<JsonResult>(meetings().Save(new MeetingModel { MeetingNo = number, MeetingDate = DateTime.Today, Notes = "budget" }).Result).Data, "Status"));
            var mine = Rows<MeetingModel>(meetings().Meeting_Read(All, new QuickSearchModel()).Result).Where(m => m.MeetingNo != null && m.MeetingNo.EndsWith(Run)).ToList();
            Assert.Equal(2, mine.Count);
            Assert.Equal(true, Member(Assert.IsType<JsonResult>(meetings().Delete(mine[0].MeetingCode.Value).Result).Data, "Status"));
            Assert.Single(Rows<MeetingModel>(meetings().Meeting_Read(All, new QuickSearchModel()).Result), m => m.MeetingNo != null && m.MeetingNo.EndsWith(Run));
        }
    }
}
