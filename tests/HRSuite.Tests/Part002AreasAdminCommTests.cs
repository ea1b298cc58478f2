using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using BLL.Archive.Services;
using Dapper;
using ERPWeb.Areas.AdminComm.Controllers;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR.Messaging;
using Models.AdminComm;
using Models.Archive;
using Models.Base;
using Models.Common;
using Models.NotificationService;
using Models.SSTWebClients;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using CD = ERPWeb.Areas.ConsolidatedDashboard.Controllers;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's AdminComm, ConsolidatedDashboard, Archive and NotificationService areas on the SQL Server replacement (SSTBranch, its
    /// payroll database and the application database SSTApp), through their controllers with a signed-in user in the session.
    /// Each run works in a location, department and users of its own.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AreasAdminCommTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private const string Payroll = "Data Source=127.0.0.1,1433;Initial Catalog=Payroll;User ID=sa;Password=;MultipleActiveResultSets=true";
        private const string App = "Data Source=127.0.0.1,1433;Initial Catalog=SSTApp;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly DataSourceRequest All = new DataSourceRequest { Page = 1, PageSize = 100000 };

        /// <summary>This run's location, and an employee of it with a user (the department's manager).</summary>
        private static readonly int Loc = Sql("SELECT ISNULL(MAX(LocationCode), 0) + 1 FROM Location; ");
        private static readonly int Manager = Sql("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
        private static readonly int ManagerUser;

        static Part002AreasAdminCommTests()
        {
            Sql("INSERT INTO Location (LocationCode, Name, Arabic_Name) VALUES (@Loc, @name, @name); " +
                "INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, EMail, Active, LocationCode, DepartmentCode, SectionCode) VALUES (@Manager, @name, @name, @mail, 1, @Loc, @Run, @Run); " +
                "INSERT INTO Department (DepartmentCode, Name, Arabic_Name, ManagerCode) VALUES (@Run, @name, @name, @Manager); " +
                "INSERT INTO Section (SectionCode, Name, Arabic_Name, DepartmentCode, LocationCode) VALUES (@Run, @name, @name, @Run, @Loc)",
                new { Loc, Manager, Run, name = "Run " + Run, mail = "m" + Run + "@hrsuite.local" });
            ManagerUser = NewUser(Manager);
        }

        private static int Sql(string sql, object parameters = null, string database = Branch)
        {
            using (var connection = new SqlConnection(database))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static int NewUser(int? employee) =>
            Sql("INSERT INTO SecurityUser (UserName, Name, EmployeeCode, LocationCode, IsActive) VALUES (@name, @name, @employee, @Loc, 1); SELECT CAST(SCOPE_IDENTITY() AS int)",
                new { name = "u" + Guid.NewGuid().ToString("N").Substring(0, 10), employee, Loc });

        /// <summary>The controller in a request whose session holds the branch and payroll databases and the user (admin by default).</summary>
        private static T Open<T>(T controller, LoggedUser user = null) where T : Controller
        {
            SignedIn.Begin("areas", user ?? Admin(), Branch);
            HttpContext.Current.Session["PayrollAppConnection"] = Payroll;
            HttpContext.Current.Application["AppConnection"] = App;
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static LoggedUser Admin(params AuthorityModel[] authorities) => new LoggedUser
        {
            UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = Loc, UserPrivileges = Enumerable.Range(1, 60000).ToList(), Client = new ClientModel { ClientCode = 1 },
            UserSections = new List<string> { Run }, SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch },
            UserAuthorities = authorities.Length == 0 ? null : authorities.Select(a => new UserAuthorityModel { AuthorityCode = a.AuthorityCode.Value, AuthorityKind = a.AuthorityKind ?? 0, LocationCode = Loc }).ToList(),
            UserAuthorityCode = authorities.Select(a => a.AuthorityCode.Value).FirstOrDefault()
        };

        /// <summary>The form as MVC's binder leaves it: the model's validation errors in ModelState.</summary>
        private static T Bound<T>(T controller, object model) where T : Controller
        {
            var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            System.ComponentModel.DataAnnotations.Validator.TryValidateObject(model, new System.ComponentModel.DataAnnotations.ValidationContext(model), results, true);
            foreach (var error in results)
                controller.ModelState.AddModelError(error.MemberNames.FirstOrDefault() ?? "", error.ErrorMessage);
            return controller;
        }

        /// <summary>
        /// Work the screens hand to code that reads the process's settings (the connections' login, the mail client's): run in an
        /// application domain of its own, as in this process System.Web has taken over the settings and answers none out of a host.
        /// </summary>
        public class Clean : MarshalByRefObject
        {
            public decimal EmployeesOfBranch1() => new BLL.ConsolidatedDashboard.Personnel.EmployeeDistributionRepository(App, Branch, "1", Languages.English)
                .GetEmployeeDistributionStatistics(new List<int> { 1 }, null, null, null, null, null).Single().Value;

            public decimal NetSalaries(int year, int month, string department) => new BLL.ConsolidatedDashboard.TotalSalariesReportRepository(App, Branch, "1", Languages.English)
                .GetAllDepartmentTotalSalariesReport(year, month, new List<int> { 1, 1 }, 1).Single(t => t.DepartmentCode == department).TotalSalaries;

            public string SendVacationDue(int code)
            {
                var repository = new BLL.NotificationService.NotifVactionDueRepository(Branch, Languages.English, Payroll, "", "");
                var mailing = repository.GetById(code);
                repository.SendVactionDue(mailing, new CrystalReportThreadModel { CultureName = "en-US", UICultureName = "en-US" });
                var detail = repository.GetNotifVactionDueDetails(code).Single();
                return detail.IsSent ? "sent" : detail.Reason;
            }
        }

        private static T InClean<T>(Func<Clean, T> work)
        {
            var domain = AppDomain.CreateDomain("clean " + Run, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                return work((Clean)domain.CreateInstanceAndUnwrap(typeof(Clean).Assembly.FullName, typeof(Clean).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>This run's CEO, AC and other authority, saved through the authorities' screen; the other one's department is the run's.</summary>
        private static AuthorityModel[] Authorities()
        {
            return new[] { (1, "CEO"), (2, "AC"), (3, "Office") }.Select(k =>
            {
                var model = new AuthorityModel { Name = k.Item2 + " " + Run, Arabic_Name = k.Item2, LocationCode = Loc, AuthorityKind = k.Item1, DepartmentCode = k.Item1 == 3 ? Run : null };
                Assert.Equal(true, Field(Open(new AuthorityController()).Save(model), "Success"));
                return model;
            }).ToArray();
        }

        private static int Transaction(int authority, int status, int sentTo, bool replied, DateTime date) =>
            Sql("INSERT INTO AC_Transaction (TransactionNo, TransactionSerial, Subject, AuthorityCode, TransactionStatusCode, TransactionDate, IsExternal, LocationCode) " +
                "VALUES (@no, 1, @subject, @authority, @status, @date, 0, @Loc); DECLARE @code INT = SCOPE_IDENTITY(); " +
                "INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, SendingDate, IsReplied) VALUES (@code, @sentTo, @date, @replied); SELECT @code",
                new { no = "T-" + Run, subject = "Subject " + Run, authority, status, sentTo, replied, date, Loc });

        [Fact]
        public void SetUpLookupsAreSavedListedAndAnActionTypeInUseIsKept()
        {
            foreach (var name in new[] { "Approve " + Run, "Review " + Run })
                Assert.Equal(true, Field(Open(new ActionTypeController()).Save(new ActionTypeModel { Name = name, Arabic_Name = "إجراء" }), "IsSuccessful"));
            var empty = new ActionTypeModel { Arabic_Name = "إجراء" };
            Assert.Equal(false, Field(Bound(Open(new ActionTypeController()), empty).Save(empty), "IsSuccessful"));
            var mine = Rows<ActionTypeModel>(Open(new ActionTypeController()).ActionType_Read(All)).Where(a => a.Name.EndsWith(Run)).ToList();
            Assert.Equal(new[] { "Approve " + Run, "Review " + Run }, mine.Select(a => a.Name));

            Sql("INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, ActionTypeCode) VALUES (0, 0, @code)", new { code = mine[0].ActionTypeCode });
            Assert.Equal(false, Field(Open(new ActionTypeController()).Delete(mine[0].ActionTypeCode.Value), "IsSuccessful"));
            Assert.Equal(true, Field(Open(new ActionTypeController()).Delete(mine[1].ActionTypeCode.Value), "IsSuccessful"));

            Assert.True(((Tuple<bool, string>)Assert.IsType<JsonResult>(Open(new PriorityDegreeController())
                .Save(new PriorityDegreeModel { Name = "Urgent " + Run, Arabic_Name = "عاجل", Duration = 2, DurationType = 1 })).Data).Item1);
            Assert.Equal(2, Rows<PriorityDegreeModel>(Open(new PriorityDegreeController()).PriorityDegree_Read(All)).Single(p => p.Name == "Urgent " + Run).Duration);
        }

        [Fact]
        public void AUserHoldsACeoOrAcAuthorityAloneInALocationAndNeedsADefaultOne()
        {
            var authorities = Authorities();
            int user = NewUser(null);
            Func<SecurityUserAuthorityModel, ActionResult> save = m => Open(new UserAuthoritiesController()).Save(m);
            Assert.Equal(false, Field(save(new SecurityUserAuthorityModel { SecurityUserCode = user, AuthorityCode = authorities[2].AuthorityCode.Value }), "Data"));
            Assert.Equal(true, Field(save(new SecurityUserAuthorityModel { SecurityUserCode = user, AuthorityCode = authorities[2].AuthorityCode.Value, IsDefault = true }), "Data"));
            var refused = save(new SecurityUserAuthorityModel { SecurityUserCode = user, AuthorityCode = authorities[0].AuthorityCode.Value });
            Assert.Equal(false, Field(refused, "Data"));
            Assert.Equal(Models.AdminComm.Resources.UserAuthoritiesRes.MsgCannotAssignUserToMultiAuthorityWithACorCEO, Field(refused, "Message"));
            Assert.Single(Rows<SecurityUserAuthorityModel>(Open(new UserAuthoritiesController()).UserAuthorities_Read(All, new UserAuthoritySearch { SrcSecurityUserCode = user })));
        }

        [Fact]
        public void DelegationsStartAfterTodayMayNotOverlapAndDeletingEndsThem()
        {
            var authorities = Authorities();
            Func<int, int, ActionResult> delegate_ = (from, to) => Open(new AuthorityDelegationController()).Save(new AuthorityDelegationModel
            { AuthorityCode = authorities[1].AuthorityCode.Value, DelegatedAuthorityCode = authorities[2].AuthorityCode, FromDate = DateTime.Today.AddDays(from), ToDate = DateTime.Today.AddDays(to) });
            Assert.Equal(true, Field(delegate_(1, 3), "Result"));
            Assert.Equal(false, Field(delegate_(2, 5), "Result"));
            Assert.Equal(Models.AdminComm.Resources.AuthorityDelegationRes.MsgFromDateLessThanToday, Field(delegate_(0, 5), "Message"));

            Func<List<AuthorityDelegationModel>> mine = () => Rows<AuthorityDelegationModel>(Open(new AuthorityDelegationController())
                .AuthorityDelegation_Read(All, null, authorities[1].AuthorityCode, null, null)).ToList();
            var saved = mine().Single();
            Assert.Equal(authorities[2].AuthorityCode, saved.DelegatedAuthorityCode);
            Assert.Equal(false, Field(Open(new AuthorityController()).Delete(authorities[2].AuthorityCode.Value), "Success"));
            Open(new AuthorityDelegationController()).Delete(saved.DelegationCode.Value);
            Assert.Empty(mine());
            Assert.Equal(true, Field(Open(new AuthorityController()).Delete(authorities[2].AuthorityCode.Value), "Success"));
        }

        [Fact]
        public void ATrackGivenToAnEmployeeIsKeptAndAnEmployeeGetsOneTrackSet()
        {
            var track = new Models.WorkFlow.TrackModel { Name = "Track " + Run, Arabic_Name = "مسار",
                AC_TrackDetail = new List<Models.WorkFlow.TrackDetailModel> { new Models.WorkFlow.TrackDetailModel { UserTypeCode = 1 }, new Models.WorkFlow.TrackDetailModel { UserTypeCode = 2 } } };
            Assert.Equal(true, Field(Open(new ACTrackController()).Save(track), "IsSuccessful"));
            var saved = Rows<Models.WorkFlow.TrackModel>(Open(new ACTrackController()).Track_Read(All)).Single(t => t.Name == track.Name);
            Assert.Equal(new[] { 1, 2 }, new BLL.AdminComm.Tracks.TrackRepository(Branch, Languages.English).GetById(saved.TrackCode.Value).AC_TrackDetail.Select(d => d.StepNumber));

            int type = Sql("INSERT INTO AC_TransactionType (Name, Arabic_Name) VALUES (@name, @name); SELECT CAST(SCOPE_IDENTITY() AS int)", new { name = "Type " + Run });
            var rows = new List<Models.AdminComm.Tracks.EmployeeTrackModel> { new Models.AdminComm.Tracks.EmployeeTrackModel { EmployeeCode = Manager, TransactionTypeCode = type, TrackCode = saved.TrackCode } };
            var first = (Tuple<bool, string>)Assert.IsType<JsonResult>(Open(new ACEmployeeTrackController()).Save(rows, 0, true, null, Manager)).Data;
            Assert.True(first.Item1, first.Item2);
            var again = (Tuple<bool, string>)Assert.IsType<JsonResult>(Open(new ACEmployeeTrackController()).Save(rows, 0, true, null, Manager)).Data;
            Assert.Equal(Models.AdminComm.Resources.EmployeeTrackRes.EmployeeHasTrack, again.Item2);
            Assert.Equal("Track " + Run, Rows<Models.AdminComm.Tracks.EmployeeTrackModel>(Open(new ACEmployeeTrackController()).EmployeeTrack_Read(All)).Single(e => e.EmployeeCode == Manager).TrackName);
            Assert.Equal(false, Field(Open(new ACTrackController()).Delete(saved.TrackCode.Value), "IsSuccessful"));
        }

        [Fact]
        public void TheArchiveNotesAndDashboardFiguresComeFromTheTransactionsEntered()
        {
            var a = Authorities();
            int office = a[2].AuthorityCode.Value, ac = a[1].AuthorityCode.Value;
            var date = new DateTime(DateTime.Today.Year, 2, 10);
            int closed = Transaction(office, 3, ac, true, date), answered = Transaction(office, 1, ac, true, date), pending = Transaction(office, 1, ac, false, date);
            var user = Admin(a[2]);

            var archived = Rows<TransactionModel>(Open(new TransactionArchiveController(), user).TransactionArchive_Read(All, new TransactionSearch()));
            Assert.Equal(new int?[] { closed }, archived.Where(t => t.LocationCode == Loc).Select(t => t.TransactionCode));

            var statistics = (List<TransactionStatistic>)Assert.IsType<JsonResult>(Open(new AdminCommDashboardController(), user).GetTransactionsStatistics(office)).Data;
            Assert.Equal(new[] { "1:2", "3:1" }, statistics.Select(s => s.Code + ":" + s.Count));
            var received = (List<TransactionStatistic>)Assert.IsType<JsonResult>(Open(new AdminCommDashboardController(), user)
                .GetTransactionAuthoritiesStatistics(ac, 1, 3, date.Year, new List<int> { Loc })).Data;
            Assert.Equal(new[] { 3, 1, 2 }, received.Select(s => s.Count));

            foreach (var note in new[] { "First " + Run, "Second " + Run })
                Assert.Equal(true, Field(Open(new TransactionNotesController(), user).Save(new TransactionNotesModel { TransactionCode = answered, SourcePage = 1, Note = note, CreatedBy = 1, CreationDate = DateTime.Now }), "success"));
            var blank = new TransactionNotesModel { TransactionCode = answered, SourcePage = 1 };
            Assert.Equal(false, Field(Bound(Open(new TransactionNotesController(), user), blank).Save(blank), "success"));
            Assert.Equal(2, Rows<TransactionNotesModel>(Open(new TransactionNotesController(), user).TransactionNotes_Read(All, answered)).Count);
        }

        [Fact]
        public void AnEnquiryAnsweredGoesToItsDepartmentsManagerAndNoticesTheOpenPages()
        {
            var a = Authorities();
            int office = a[2].AuthorityCode.Value;
            int transaction = Transaction(a[1].AuthorityCode.Value, 1, office, false, DateTime.Today);
            int enquiry = Sql("INSERT INTO AC_TransactionEnquiry (TransactionCode, AuthorityCode, EnquiryContent, Status, CreationDate) VALUES (@transaction, @office, N'Why?', 0, GETDATE()); " +
                "SELECT CAST(SCOPE_IDENTITY() AS int)", new { transaction, office });
            long since = MessageBus.LastId;

            var reply = new TransactionEnquiryReplyModel { TransactionEnquiryId = enquiry, ReplyContent = "Because " + Run, CreatedBy = 1, CreationDate = DateTime.Now };
            var saved = Assert.IsType<JsonResult>(Open(new TransactionEnquiryReplyController(), Admin(a[2])).Save(reply)).Data;
            Assert.True((bool)Member(saved, "success"), (string)Member(saved, "m"));

            Assert.Equal(1, Sql("SELECT Status FROM AC_TransactionEnquiry WHERE TransactionEnquiryId = @enquiry", new { enquiry }));
            Assert.Equal(1, new BLL.Common.NotificationRepository(Branch, Languages.English).GetEnquiryTransactionNotificationCount(ManagerUser));
            var notices = MessageBus.ReceiveAsync(since, TimeSpan.Zero).Result.Messages;
            Assert.Contains(notices, m => m.Contains("\"AdminCommHub\"") && m.Contains("updateEnquiryNotifications"));
            Assert.Contains(notices, m => m.Contains("\"AdminCommHub\"") && m.Contains("updateAdminCommNotifications"));
        }

        [Fact]
        public void TheConsolidatedDashboardReadsEachChosenBranchsDatabase()
        {
            // The screens pass the site's ClientCode setting (1); the repositories they call are given it here.
            Assert.Contains(new BLL.ConsolidatedDashboard.BranchRepository(App, "1", Languages.English).GetAll(), b => b.BranchCode == 1 && b.DatabaseName == "SSTBranch");

            int user = NewUser(null);
            var marked = new List<Models.ConsolidatedDashboard.SecurityUserBranchModel> { new Models.ConsolidatedDashboard.SecurityUserBranchModel { UserCode = user, BranchCode = 1, IsSelected = true } };
            Assert.Equal(true, Field(Open(new CD.BranchPrivilegesController()).SaveUserBranchs(marked), "saveSuccess"));
            Assert.Equal(new int?[] { 1 }, new BLL.ConsolidatedDashboard.SecurityUserBranchRepository(Branch, Languages.English).GetUserBranches(user, "1", App).Select(b => b.BranchCode));
            Assert.Equal(false, Field(Open(new CD.BranchPrivilegesController()).SaveUserBranchs(new List<Models.ConsolidatedDashboard.SecurityUserBranchModel>()), "saveSuccess"));

            Assert.Equal(Sql("SELECT COUNT(1) FROM Employee WHERE Active = 1"), (int)InClean(c => c.EmployeesOfBranch1()));

            Sql("INSERT INTO PayrollHistory (EmployeeCode, PYear, Period, DepartmentCode, GrossSalary, NetSalary) VALUES (@Manager, 1999, 5, @Run, 1200, 1000), (@Manager, 1999, 6, @Run, 1300, 1100)", new { Manager, Run });
            Assert.Equal(1000m, InClean(c => c.NetSalaries(1999, 5, Run)));

            foreach (var name in new[] { "Direct " + Run, "Indirect " + Run })
                Assert.Equal(true, Field(Open(new CD.CentralCostTypeController()).Save(new Models.ConsolidatedDashboard.CentralCostTypeModel { Name = name, Arabic_Name = name }), "result"));
            Assert.Equal(2, Rows<Models.ConsolidatedDashboard.CentralCostTypeModel>(Open(new CD.CentralCostTypeController()).CentralCostType_Read(All)).Count(c => c.Name.EndsWith(Run)));
        }

        [Fact]
        public void ArchiveTagsAreUniqueDelegationsSingleAndAUsersStorageCountsItsFiles()
        {
            Func<ERPWeb.Areas.Archive.Controllers.ArcTageController> tags = () => Open(new ERPWeb.Areas.Archive.Controllers.ArcTageController(new TageService()));
            foreach (var name in new[] { "Contracts " + Run, "Invoices " + Run })
                Assert.Equal(true, Field(tags().Save(new TageModel { Name = name, Arabic_Name = name }).Result, "success"));
            Assert.Equal(Models.Archive.Resources.ArcTageRes.NameUsedBeforeValidation, Field(tags().Save(new TageModel { Name = "Contracts " + Run, Arabic_Name = "x" + Run }).Result, "msg"));
            var blank = new TageModel { Arabic_Name = "y" + Run };
            Assert.Equal(false, Field(Bound(tags(), blank).Save(blank).Result, "success"));
            var mine = Rows<TageModel>(tags().ArcTage_Read(All, new QuickSearchModel { SrchQuickSearch = Run }));
            Assert.Equal(2, mine.Count);
            Assert.Equal(true, Field(tags().Delete(mine[0].TageCode.Value).Result, "success"));

            int user = NewUser(Manager), other = NewUser(null);
            Func<ActionResult> delegation = () => Open(new ERPWeb.Areas.Archive.Controllers.ArcDelegationController(new ArcDelegationService()))
                .Save(new Arc_DelegationModel { UserCode = user, DelegatorUserCode = other, FromDate = DateTime.Today, ToDate = DateTime.Today.AddDays(7) });
            Assert.Equal(true, Field(delegation(), "success"));
            Assert.Equal(false, Field(delegation(), "success"));

            Sql("INSERT INTO ArchiveFile (UserId, FileName, FileSize) VALUES (@user, N'a.pdf', 1048576), (@user, N'b.pdf', 524288)", new { user });
            var storage = new List<UserArchiveStorageModel> { new UserArchiveStorageModel { UserCode = user, MaxStorageSize = 25 } };
            Assert.Equal(true, Field(Open(new ERPWeb.Areas.Archive.Controllers.UsersArchiveStorageController(new UsersArchiveStorageService())).Save(storage), "success"));
            var row = Rows<UserArchiveStorageModel>(Open(new ERPWeb.Areas.Archive.Controllers.UsersArchiveStorageController(new UsersArchiveStorageService()))
                .UsersArchiveStorage_Read(All, Run)).Single(u => u.UserCode == user);
            Assert.Equal((25m, 1.5m), (row.MaxStorageSize.Value, row.FileSize));
        }

        [Fact]
        public void TheVacationDueMailGoesThroughTheLocalMailServerToTheEmployeesOfTheSection()
        {
            var group = new NotifEmployeesGroupModel { GroupName = "Group " + Run, GroupArabic_Name = "مجموعة", EMail = "g" + Run + "@hrsuite.local" };
            Assert.Equal(true, Field(Open(new ERPWeb.Areas.NotificationService.Controllers.EmailEmployeesGroupController()).Save(group), "Success"));

            Sql("INSERT INTO EmployeesFlags (EmployeeCode, HeHasNoRightToReceiveVacationsBalancesReport) VALUES (@Manager, 0)", new { Manager });
            short year = (short)(2000 + new Random().Next(100, 900));
            var mailing = new NotifVactionDueModel { PYear = year, Period = 3, ConPeriod = 3, CreatedBy = 1, CreationDate = DateTime.Now, SectionCode = Run, Status = 1, EmployeeType = 2 };
            var repository = new BLL.NotificationService.NotifVactionDueRepository(Branch, Languages.English, Payroll, "", "");
            mailing.NotifVactionDueCode = repository.Add(mailing);
            Assert.True(repository.CheckVactionDueDuplicate(new NotifVactionDueModel { PYear = year, Period = 3, ConPeriod = 3 }));
            Assert.Equal("sent", InClean(c => c.SendVacationDue(mailing.NotifVactionDueCode.Value)));
            string mailDir = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "hrsuite-mail");
            Assert.Contains(Directory.GetFiles(mailDir).Select(File.ReadAllText), m => m.Contains("m" + Run + "@hrsuite.local") && m.Contains(year + " - 3"));
        }
    }
}
