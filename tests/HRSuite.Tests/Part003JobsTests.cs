using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Linq;
using AutoMapper;
using Dapper;
using Kendo.Mvc.UI;
using NotificationServiceBLL;
using NotificationServiceModels;
using NotificationServiceWeb.Controllers;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// 003_NotificationServiceWeb's screens (through their controllers) and 010's notification jobs (through
    /// NotificationRepository) on the database HRNotification of the SQL Server replacement (build/sqlserver.sh), the
    /// mail caught by the SMTP server of build/mailftp.sh (a file a mail under the temp folder's hrsuite-mail/).
    /// Each test enters employees of its own (codes and names new to each run) on days of its own.
    /// </summary>
    public class Part003JobsTests
    {
        private const string Db = "Data Source=127.0.0.1,1433;Initial Catalog=HRNotification;User ID=sa;Password=;Connect Timeout=5";
        private static readonly string MailDir = Path.Combine(Path.GetTempPath(), "hrsuite-mail");
        private static int nextCode = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 20000000) * 100 + 100;

        static Part003JobsTests()
        {
            // What Application_Start and the jobs' program set up (in each application domain the tests use): the
            // template types are read through these maps.
            Mapper.Initialize(cfg => AutoMapperConfig.Configure(cfg));
        }

        [Fact]
        public void SignInTakesTheStoredUserAndRefusesAWrongPassword()
        {
            var login = Screen(new LoginController(), signedIn: false);
            var redirect = Assert.IsType<RedirectResult>(login.Index(new UserModel { UserName = "admin", Password = "admin123" }, null));
            Assert.Equal("~/Home", redirect.Url);
            Assert.Equal("admin", ((UserModel)login.Session["SecurityUser"]).UserName);

            var refused = Screen(new LoginController(), signedIn: false);
            Assert.IsType<ViewResult>(refused.Index(new UserModel { UserName = "admin", Password = "admin1234" }, null));
            Assert.Equal("Invalid user name or password", refused.ModelState.Values.SelectMany(v => v.Errors).Single().ErrorMessage);
            Assert.Null(refused.Session["SecurityUser"]);
        }

        [Fact]
        public void EmailUsersAreListedAddedEditedAndDeleted()
        {
            string userName = "clerk" + NextCode();
            Assert.True(Answer(Screen(new EmailUserController()).Save(new UserModel { UserName = userName, Password = "first-pw", Name = "Clerk" })).Success);
            var added = Users().Single(u => u.UserName == userName);

            var form = (UserModel)Assert.IsType<ViewResult>(Screen(new EmailUserController()).Save(added.UserCode)).Model;
            Assert.Equal("first-pw", form.Password);
            form.Name = "Senior clerk";
            form.Password = "second-pw";
            Assert.True(Answer(Screen(new EmailUserController()).Save(form)).Success);
            Assert.Equal("Senior clerk", Users().Single(u => u.UserName == userName).Name);
            Assert.IsType<RedirectResult>(Screen(new LoginController(), signedIn: false).Index(new UserModel { UserName = userName, Password = "second-pw" }, null));

            // A second user of the same name is refused.
            var duplicate = Answer(Screen(new EmailUserController()).Save(new UserModel { UserName = userName, Password = "x" }));
            Assert.False(duplicate.Success);
            Assert.Equal("Duplicate user name", duplicate.Message);

            Assert.True(Answer(Screen(new EmailUserController()).Delete(added.UserCode.Value)).Success);
            Assert.DoesNotContain(Users(), u => u.UserName == userName);
        }

        [Fact]
        public void TemplatesAreChosenPerLevel()
        {
            int lateTemplate = new EmailTemplateRepository(Db, Languages.English).GetEmailTemplatesDropDown().Single(t => t.EmailTemplateTypeCode == 3).EmailTemplateCode;

            var save = new Dictionary<string, string> { { "LevelCode", "2" }, { "3", lateTemplate.ToString() } };
            Assert.True(Answer(Screen(new EmailTemplateLevelController()).Save(save)).Success);

            var screen = Screen(new EmailTemplateLevelController());
            screen.Save((byte)2);
            var chosen = (List<EmailTemplateLevelModel>)screen.ViewBag.EmailTemplatesOfLevel;
            Assert.Equal(27, chosen.Count);
            Assert.Equal(lateTemplate, chosen.Single(t => t.EmailTemplateTypeCode == 3).EmailTemplateCode);
            Assert.All(chosen.Where(t => t.EmailTemplateTypeCode != 3), t => Assert.Equal(0, t.EmailTemplateCode));
            Assert.Equal("Late arrival", new EmailTemplateRepository(Db, Languages.English).GetEmailTemplate(3, 2).Subject);

            // Saving the level without templates takes them all off it.
            Assert.True(Answer(Screen(new EmailTemplateLevelController()).Save(new Dictionary<string, string> { { "LevelCode", "2" } })).Success);
            Assert.Empty(new EmailTemplateRepository(Db, Languages.English).GetEmailTemplatesByLevel(2));
        }

        [Fact]
        public void VacationDueMailListsTheSectionsEmployeesAndMailsThemTheirReport()
        {
            int code = AddEmployee("Vacation due");
            string section = "S" + code;
            int year = code / 100; // a year of its own each run: one mailing a period
            Execute("UPDATE Employees SET SectionCode = @section WHERE EmployeeCode = @code", new { section, code });
            Execute("INSERT INTO VacationDue (EmployeeCode, PYear, PreviousBalance, YearDue, Consumed, AnnualBalance12) VALUES (@code, @year, 4, 21, 6, 19)", new { code, year });

            InSite(site =>
            {
                Assert.Equal(new[] { code }, site.VacationDueEmployees(section));
                Assert.Equal("Send vacation due success", site.SendVacationDue(year, section, code));

                // The screen sends in the background: the mail, with the report, then the employee marked as sent.
                string mail = WaitFor(() => Mails("Vacation due " + code, "Your vacation balance report").SingleOrDefault());
                Assert.Contains(year + " - 3 is attached", mail);
                Assert.Contains("filename=\"VactionDueVacation due " + code + "-" + code + "-03" + year + ".pdf\"", mail);
                int id = Query<int>("SELECT EmailVactionDueCode FROM EmailVactionDue WHERE PYear = @year AND Period = 3 AND ConPeriod = 3", new { year }).Single();
                Assert.True(WaitFor(() => site.VacationDueSent(id).SequenceEqual(new[] { true })));

                // The same period a second time is refused.
                Assert.Equal("Vaction due duplicated", site.SendVacationDue(year, section, code));
            });
        }

        [Fact]
        public void VacationDueMailToAllEmployeesOfATypeGoesToThoseEmployeesOnly()
        {
            int casual = AddEmployee("Casual due"), permanent = AddEmployee("Permanent due");
            Execute("UPDATE Employees SET EmployeeType = 1 WHERE EmployeeCode = @casual", new { casual });
            int year = casual / 100;

            InSite(site =>
            {
                Assert.Equal("Send vacation due success", site.SendVacationDue(year, null, 0, employeeType: 1, period: 4));
                Assert.NotNull(WaitFor(() => Mails("Casual due " + casual, "Your vacation balance report").SingleOrDefault()));
                Assert.Empty(Mails("Permanent due " + permanent, "Your vacation balance report"));
            });
        }

        [Fact]
        public void VacationDueResentToASectionSkipsItsEmployeesWithNoRightToTheReport()
        {
            int barred = AddEmployee("Barred due"), entitled = AddEmployee("Entitled due");
            string section = "S" + entitled;
            int year = entitled / 100;
            Execute("UPDATE Employees SET SectionCode = @section WHERE EmployeeCode IN (@barred, @entitled)", new { section, barred, entitled });
            Execute("UPDATE EmployeesFlags SET HeHasNoRightToReceiveVacationsBalancesReport = 1 WHERE EmployeeCode = @barred", new { barred });

            InSite(site =>
            {
                Assert.Equal("Send vacation due success", site.SendVacationDue(year, section, entitled, period: 5, resend: true));
                Assert.NotNull(WaitFor(() => Mails("Entitled due " + entitled, "Your vacation balance report").SingleOrDefault()));
                Assert.Empty(Mails("Barred due " + barred, "Your vacation balance report"));
            });
        }

        [Fact]
        public void VacationDueResentToASectionLeavesOutASectionWhoseCodeIsPartOfItsCode()
        {
            int chosen = AddEmployee("Chosen due"), other = AddEmployee("Other due");
            string section = "S" + chosen;
            int year = chosen / 100;
            Execute("UPDATE Employees SET SectionCode = @code WHERE EmployeeCode = @chosen", new { code = section + "0", chosen });
            Execute("UPDATE Employees SET SectionCode = @section WHERE EmployeeCode = @other", new { section, other });

            InSite(site =>
            {
                Assert.Equal("Send vacation due success", site.SendVacationDue(year, section + "0", chosen, period: 6, resend: true));
                Assert.NotNull(WaitFor(() => Mails("Chosen due " + chosen, "Your vacation balance report").SingleOrDefault()));
            });
            // The send lists its employees before it mails the first.
            Assert.Equal(new[] { chosen }, VacationDueDetails(year, 6).Select(d => d.EmployeeCode));
        }

        [Fact]
        public void VacationDueMailToSeveralGroupsSignsInWithTheStoredPasswordEachTime()
        {
            int first = AddEmployee("First group due"), second = AddEmployee("Second group due");
            int year = first / 100;
            string password = "q3Jc9vW2kXz8TfL0aN5pR7sY1uE4hG6iD2mB9oC0xKw=";   // as "openssl rand -base64 32" makes them
            var logins = new List<string>();
            var server = LoginMailServer(logins);
            Execute("UPDATE EmailTemplateTypes SET SenderPort = @port, SenderUserName = 'hr', SenderPassword = @stored, HaveUserAccount = 1 WHERE EmailTemplateTypeCode = 27",
                new { port = ((IPEndPoint)server.LocalEndpoint).Port, stored = EncryptAndDecrypt.Encrypt(password) });
            try
            {
                InSite(site =>
                {
                    Assert.Equal("Send vacation due success", site.SendVacationDueToGroups(year, 7, false, new[] { AddGroup(first), AddGroup(second) }, first, second));
                    Assert.True(WaitFor(() => VacationDueDetails(year, 7).Count(d => d.SentDate != null) == 2));
                });
            }
            finally
            {
                Execute("UPDATE EmailTemplateTypes SET SenderPort = 2525, SenderUserName = '', SenderPassword = '', HaveUserAccount = 0 WHERE EmailTemplateTypeCode = 27", null);
                server.Stop();
            }
            Assert.Equal(new[] { password, password }, logins);
        }

        [Fact]
        public void VacationDueGroupMailLeavesAnEmployeeWhoseReportFailedUnsent()
        {
            int dated = AddEmployee("Dated due"), undated = AddEmployee("Undated due");
            int year = dated / 100;
            Execute("UPDATE Employees SET BirthDate = NULL WHERE EmployeeCode = @undated", new { undated });
            foreach (int code in new[] { dated, undated })
                Execute("INSERT INTO VacationDue (EmployeeCode, PYear, AnnualBalance12) VALUES (@code, @year, 19)", new { code, year });

            InSite(site =>
            {
                // A password-protected report takes the birth year: the employee without one gets none.
                Assert.Equal("Send vacation due success", site.SendVacationDueToGroups(year, 8, true, new[] { AddGroup(dated, undated) }, dated, undated));
                Assert.True(WaitFor(() => VacationDueDetails(year, 8).Count(d => d.SentDate != null) == 2));
            });
            Assert.Equal(new[] { dated + " True", undated + " False" }, VacationDueDetails(year, 8).OrderBy(d => d.EmployeeCode).Select(d => d.EmployeeCode + " " + d.IsSent));
        }

        [Fact]
        public void FtpUploadLandsTheZipOnTheFtpServerTheSettingsName()
        {
            string root = Path.Combine(Path.GetTempPath(), "hrsuite-003-ftp-" + NextCode());
            Directory.CreateDirectory(Path.Combine(root, "_FilesForFTP", "Files"));
            string text = "payroll files " + Guid.NewGuid();
            File.WriteAllText(Path.Combine(root, "_FilesForFTP", "Files", "note.txt"), text);

            InSite(site => site.UploadToFtp(root));

            ZipFile.ExtractToDirectory(Path.Combine(Path.GetTempPath(), "hrsuite-ftp", "site", "wwwroot", "_TestFTP", "Files.zip"), Path.Combine(root, "unzipped"));
            Assert.Equal(text, File.ReadAllText(Path.Combine(root, "unzipped", "note.txt")));
            Directory.Delete(root, true);
        }

        /// <summary>The screens that read the site's own settings (the FTP host and account, the folders), in an application domain of their own.</summary>
        public class Site : MarshalByRefObject
        {
            public Site()
            {
                // Out of a web host System.Web reads no Web.config: once started (its cache, which the vacation-due
                // screen uses), it answers empty application settings. They are filled with the site's own.
                System.Web.HttpRuntime.Cache.Remove(typeof(Site).FullName);
                var settings = WebConfigurationManager.AppSettings;
                typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false);
                string webConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "003_NotificationServiceWeb", "Web.config");
                foreach (var setting in XDocument.Load(webConfig).Root.Element("appSettings").Elements("add"))
                    settings[setting.Attribute("key").Value] = setting.Attribute("value").Value;
            }

            public int[] VacationDueEmployees(string section) =>
                ((DataSourceResult)Assert.IsType<JsonResult>(Screen(new EmailVactionDueController()).EmployeeEmailVactionDue_Read(new DataSourceRequest(), new List<string> { section }, null, null, 2, 2)).Data)
                .Data.Cast<EmailVactionDueDetailModel>().Select(e => e.EmployeeCode).ToArray();

            /// <summary>
            /// The screen's form for a period, by section with the employee ticked, or (no section) for all employees of the type;
            /// with resend ticked, to those not yet sent to.
            /// </summary>
            public string SendVacationDue(int year, string section, int code, byte employeeType = 2, byte period = 3, bool resend = false) => Answer(Screen(new EmailVactionDueController()).Save(new EmailVactionDueModel
            {
                PYear = year, Period = period, ConPeriod = period, CreatedBy = 1, CreationDate = DateTime.Now, Status = (byte)(section == null ? 1 : 2), EmployeeType = employeeType, Resend = resend,
                ListSectionCode = section == null ? null : new List<string> { section },
                LstEmployees = new List<EmailVactionDueDetailModel> { new EmailVactionDueDetailModel { EmployeeCode = code } }
            })).Message;

            /// <summary>The screen's form for a period by groups (3), their employees ticked; the reports password-protected or not.</summary>
            public string SendVacationDueToGroups(int year, byte period, bool protect, int[] groups, params int[] codes) => Answer(Screen(new EmailVactionDueController()).Save(new EmailVactionDueModel
            {
                PYear = year, Period = period, ConPeriod = period, CreatedBy = 1, CreationDate = DateTime.Now, Status = 3, EmployeeType = 2, PasswordProtection = protect,
                ListSectionCode = groups.Select(g => g.ToString()).ToList(),
                LstEmployees = codes.Select(c => new EmailVactionDueDetailModel { EmployeeCode = c }).ToList()
            })).Message;

            public bool[] VacationDueSent(int id) =>
                ((List<EmailVactionDueDetailModel>)Assert.IsType<ViewResult>(Screen(new EmailVactionDueController()).Details(id)).Model).Select(d => d.IsSent).ToArray();

            /// <summary>The FTP screen's send, with siteRoot as the site's folder.</summary>
            public void UploadToFtp(string siteRoot)
            {
                var controller = new FtpHostController();
                controller.ControllerContext = new ControllerContext(new Part003Tests.FakeHttpContext("/FtpHost", "POST", siteRoot), new RouteData(), controller);
                controller.Index("");
            }
        }

        private static void InSite(Action<Site> use)
        {
            // Left loaded: the vacation-due screen's send goes on in the background after the action has answered.
            var domain = AppDomain.CreateDomain("notification-site-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            use((Site)domain.CreateInstanceAndUnwrap(typeof(Site).Assembly.FullName, typeof(Site).FullName));
        }

        [Fact]
        public void AttendanceJobsMailTheLateTheEarlyAndTheUnsignedOnce()
        {
            var day = new DateTime(2024, 3, 12);
            int late = AddEmployee("Late"), absent = AddEmployee("Unsigned");
            const string row = "INSERT INTO TimeAttend202403 (EmployeeCode, Date, ShiftCode, AcTimeIn, AcTimeOut, ComeLateMinutes, ShortMinutes) VALUES (@code, @date, 1, @timeIn, @timeOut, @lateMinutes, @shortMinutes)";
            Execute(row, new { code = late, date = day, timeIn = "08:25", timeOut = "15:40", lateMinutes = 25, shortMinutes = 20 });
            Execute(row, new { code = late, date = day.AddDays(-1), timeIn = "08:00", timeOut = (string)null, lateMinutes = 0, shortMinutes = 0 });
            Execute(row, new { code = absent, date = day, timeIn = (string)null, timeOut = (string)null, lateMinutes = 0, shortMinutes = 0 });

            var jobs = Jobs();
            jobs.ComeLate(day);
            jobs.LeaveEarly(day);
            jobs.MissingSignIn(day);
            jobs.MissingSignOut(day);

            Assert.Contains("25 minutes late on 2024-03-12", Assert.Single(Mails("Late " + late, "Late arrival")));
            Assert.Contains("left 20 minutes early on 2024-03-12", Assert.Single(Mails("Late " + late, "Early leave")));
            Assert.Contains("no sign-out on 2024-03-11", Assert.Single(Mails("Late " + late, "Missing sign-out")));
            Assert.Contains("no sign-in on 2024-03-12", Assert.Single(Mails("Unsigned " + absent, "Missing sign-in")));
            Assert.Empty(Mails("Unsigned " + absent, "Late arrival"));

            // A second run for the day sends nobody the same mail again.
            jobs.ComeLate(day);
            Assert.Single(Mails("Late " + late, "Late arrival"));
        }

        [Fact]
        public void PermissionsOverTheDailyAndTheMonthlyLimitAreMailed()
        {
            var day = new DateTime(2024, 3, 19);
            int type = NextCode(), over = AddEmployee("Permissions"), within = AddEmployee("Permission");
            Execute("INSERT INTO TimePermissionsTypes (TimePermissionCode, Name, Arabic_Name, MaximumCountPerDay, MaximumCountPerMonth) VALUES (@type, @name, @name, 2, 3)", new { type, name = "Errand " + type });
            const string permission = "INSERT INTO TimePermissions (EmployeeCode, TimePermissionCode, PermissionsDate, PYear, Period) VALUES (@code, @type, @date, 2024, 3)";
            foreach (var date in new[] { day, day, day.AddDays(-7) })
                Execute(permission, new { code = over, type, date });
            Execute(permission, new { code = within, type, date = day });

            Jobs().PermmissionExceed(day);

            // Two a day reaches the daily limit, three in the period the monthly one: a mail each.
            var mails = Mails("Permissions " + over, "Permissions over the limit");
            Assert.Equal(2, mails.Length);
            Assert.All(mails, m => Assert.Contains("of the type Errand " + type + " than allowed", m));
            Assert.Empty(Mails("Permission " + within + " ", "Permissions over the limit"));
        }

        [Fact]
        public void VacationBalanceAtOrUnderTheThresholdIsMailed()
        {
            int low = AddEmployee("Low balance"), high = AddEmployee("High balance");
            const string balance = "INSERT INTO VacationDue (EmployeeCode, PYear, AnnualBalance12) VALUES (@code, 2024, @days)";
            Execute(balance, new { code = low, days = 3.5m });
            Execute(balance, new { code = high, days = 12m });

            Jobs().VacationBalance(new DateTime(2024, 3, 20));

            Assert.Contains("your vacation balance is 3.5", Assert.Single(Mails("Low balance " + low, "Your vacation balance")));
            Assert.Empty(Mails("High balance " + high, "Your vacation balance"));
        }

        [Fact]
        public void EmployeeDatesJobsMailProbationContractAnniversaryBirthdayResignationAndRetirement()
        {
            var day = new DateTime(2024, 5, 20);
            int employee = AddEmployee("Dates", manager: 1, birth: day.AddYears(-60), hiring: new DateTime(2019, 5, 20), probation: day, contractEnd: day);
            int reason = NextCode();
            Execute("INSERT INTO ResignationReasons (ResignationCode, Name, Arabic_Name) VALUES (@reason, 'Moving abroad', 'السفر')", new { reason });
            int leaver = AddEmployee("Leaver", resignation: day, resignationCode: reason);

            var jobs = Jobs();
            jobs.ExpiredProbation(day);
            jobs.ContractRenewal(day);
            jobs.AnniversaryEmployeeJoinFacility(day);
            jobs.BirthDay(day);
            jobs.Resignations(day);
            jobs.Retirement(day);
            jobs.Retirement(day);   // a second run of the day sends nothing again

            string name = "Dates " + employee;
            Assert.Contains("ends on 2024-05-20 (direct manager: Omar Haddad)", Assert.Single(Mails(name, "Probation ending")));
            Assert.Contains("ends on 2024-05-20", Assert.Single(Mails(name, "Contract renewal")));
            Assert.Single(Mails(name, "Happy work anniversary"));
            Assert.Single(Mails(name, "Happy birthday"));
            Assert.Contains("reaches retirement age on 2024-05-20", Assert.Single(Mails(name, "Retirement")));
            Assert.Contains("leaves on 2024-05-20: Moving abroad", Assert.Single(Mails("Leaver " + leaver, "Resignation")));
        }

        [Fact]
        public void NewHiresAreMailedToTheirManagerInOneMail()
        {
            var day = new DateTime(2024, 6, 3);
            int manager = AddEmployee("Manager");
            int first = AddEmployee("Hire", manager: manager, hiring: day, isNew: true), second = AddEmployee("Hire", manager: manager, hiring: day, isNew: true);

            Jobs().NewHire(day);

            string mail = Assert.Single(Mails("Manager " + manager, "New employees in your team"));
            Assert.Contains("Hire " + first, mail);
            Assert.Contains("Hire " + second, mail);
        }

        [Fact]
        public void DepartmentalChangeMailsTheMove()
        {
            var day = new DateTime(2024, 6, 10);
            int employee = AddEmployee("Moved");
            Execute("INSERT INTO Promotions (EmployeeCode, PromotionDate, OldSection, NewSection, OldPosition, NewPosition, OldLevel, NewLevel, OldSalary, NewSalary, OldLocation, NewLocation) " +
                "VALUES (@employee, @day, '01', '02', 2, 1, 3, 2, 9000, 12000, 1, 1)", new { employee, day });

            Jobs().DepartmentalChange(day);

            // Positions and sections by their Arabic names: from the HR officer in HR to the HR manager in Finance.
            Assert.Contains("from أخصائي موارد بشرية, الموارد البشرية to مدير الموارد البشرية, المالية", WebUtility.HtmlDecode(Assert.Single(Mails("Moved " + employee, "Departmental change"))));
        }

        [Fact]
        public void ExpiringDocumentsAreMailed()
        {
            var day = new DateTime(2024, 7, 1);
            int employee = AddEmployee("Documents", idExpiry: day);
            Execute("INSERT INTO HealthCard (EmployeeCode, ExpireDate) VALUES (@employee, @day)", new { employee, day });
            Execute("UPDATE EmployeesExtend SET ExpireDate = @day WHERE EmployeeExtendCode = @employee", new { employee, day });

            // Every document's job runs; the ID (Employees), the health card (its table) and the medical insurance
            // (EmployeesExtend) expire that day.
            var jobs = Jobs();
            foreach (Action<DateTime> job in new Action<DateTime>[] { jobs.IdPersonal, jobs.Military, jobs.HealthCard, jobs.DrivingLicense, jobs.MedicalInsurance,
                jobs.RescueCertificate, jobs.SkillTestCertificate, jobs.MarineCertificate, jobs.EmployeeCriminalInvestigation, jobs.WorkPermission, jobs.Residence })
            {
                job(day);
            }

            string name = "Documents " + employee;
            Assert.Contains("your ID expires on 2024-07-01", Assert.Single(Mails(name, "Your ID expires")));
            Assert.Contains("your health card expires on 2024-07-01", Assert.Single(Mails(name, "Your health card expires")));
            Assert.Contains("your medical insurance expires on 2024-07-01", Assert.Single(Mails(name, "Your medical insurance expires")));
            Assert.Equal(3, Mails(name, "").Length);
        }

        private static NotificationRepository Jobs() => new NotificationRepository("HRNotification", Db, Languages.English);

        private static int NextCode() => Interlocked.Increment(ref nextCode);

        /// <summary>A new active employee of section 01 with a mail address; not resigned unless a resignation date is given.</summary>
        private static int AddEmployee(string role, int? manager = null, DateTime? birth = null, DateTime? hiring = null, DateTime? probation = null,
            DateTime? contractEnd = null, DateTime? idExpiry = null, DateTime? resignation = null, int? resignationCode = null, bool isNew = false)
        {
            int code = NextCode();
            Execute("INSERT INTO Employees (EmployeeCode, Name, Arabic_Name, EMail, SectionCode, DepartmentCode, PositionCode, LevelCode, LocationCode, Active, EmployeeType, New, " +
                "BirthDate, HiringDate, ProbationDate, ContractExpireDate, IdExpireDate, ResignationDate, ResignationCode) VALUES (@code, @name, @name, @mail, '01', 1, 2, 3, 1, 1, 0, @isNew, " +
                "@birth, @hiring, @probation, @contractEnd, @idExpiry, @resignation, @resignationCode)",
                new
                {
                    code, name = role + " " + code, mail = "e" + code + "@hrsuite.local", isNew, birth = birth ?? new DateTime(1985, 11, 30), hiring = hiring ?? new DateTime(2020, 11, 30),
                    probation, contractEnd, idExpiry, resignation = resignation ?? new DateTime(2112, 12, 12), resignationCode
                });
            Execute("INSERT INTO EmployeesExtend (EmployeeExtendCode, ManagerCode, OutOfTimePenaltiesActions) VALUES (@code, @manager, 0)", new { code, manager });
            Execute("INSERT INTO EmployeesFlags (EmployeeCode, HeHasNoRightToReceiveVacationsBalancesReport) VALUES (@code, 0)", new { code });
            return code;
        }

        /// <summary>A mail group of the employees, with an address of its own.</summary>
        private static int AddGroup(params int[] codes)
        {
            int group = Query<int>("INSERT INTO EmailEmployeesGroup (GroupName, GroupArabic_Name, EMail) VALUES (@name, @name, @mail); SELECT CAST(SCOPE_IDENTITY() AS int)",
                new { name = "Group " + codes[0], mail = "g" + codes[0] + "@hrsuite.local" }).Single();
            foreach (int code in codes)
                Execute("INSERT INTO EmailEmployeesGroupDetails (EmailEmployeeGroupId, EmployeeCode) VALUES (@group, @code)", new { group, code });
            return group;
        }

        private static List<EmailVactionDueDetailModel> VacationDueDetails(int year, int period) =>
            Query<EmailVactionDueDetailModel>("SELECT EmployeeCode, IsSent, SentDate FROM EmailVactionDueDetail WHERE EmailVactionDueCode IN " +
                "(SELECT EmailVactionDueCode FROM EmailVactionDue WHERE PYear = @year AND Period = @period)", new { year, period });

        /// <summary>
        /// A mail server on 127.0.0.1 that asks for a login (AUTH LOGIN) and takes every mail; the passwords it is given go
        /// into logins.
        /// </summary>
        private static TcpListener LoginMailServer(List<string> logins)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (var client = listener.AcceptTcpClient())
                        {
                            var reader = new StreamReader(client.GetStream());
                            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                            writer.WriteLine("220 ready");
                            for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                            {
                                if (line.StartsWith("EHLO"))
                                    writer.Write("250-ready\r\n250 AUTH LOGIN\r\n");
                                else if (line.StartsWith("AUTH LOGIN"))
                                {
                                    writer.WriteLine("334 VXNlcm5hbWU6");
                                    reader.ReadLine();
                                    writer.WriteLine("334 UGFzc3dvcmQ6");
                                    lock (logins)
                                        logins.Add(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine())));
                                    writer.WriteLine("235 ok");
                                }
                                else if (line == "DATA")
                                {
                                    writer.WriteLine("354 go on");
                                    while (reader.ReadLine() != ".") { }
                                    writer.WriteLine("250 ok");
                                }
                                else
                                    writer.WriteLine("250 ok");
                            }
                            writer.WriteLine("221 bye");
                        }
                    }
                }
                catch (Exception)
                {
                    // Stopped.
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Execute(string sql, object parameters)
        {
            using (var connection = new SqlConnection(Db))
            {
                connection.Execute(sql, parameters);
            }
        }

        private static List<T> Query<T>(string sql, object parameters)
        {
            using (var connection = new SqlConnection(Db))
            {
                return connection.Query<T>(sql, parameters).ToList();
            }
        }

        /// <summary>The mails caught so far about someone (named in the mail) with the subject.</summary>
        private static string[] Mails(string name, string subject) => Directory.GetFiles(MailDir, "*.eml").Select(File.ReadAllText)
            .Where(m => m.Contains(name) && m.Contains("\nSubject: " + subject)).ToArray();

        private static T WaitFor<T>(Func<T> value)
        {
            for (int i = 0; i < 60; i++)
            {
                T result = value();
                if (!Equals(result, default(T)))
                    return result;
                Thread.Sleep(500);
            }
            return value();
        }

        private static T Screen<T>(T controller, bool signedIn = true) where T : Controller
        {
            var context = new Part003Tests.FakeHttpContext("/", "POST");
            context.Application["AppConnection"] = Db;
            if (signedIn)
                context.Session["SecurityUser"] = new UserModel { UserCode = 1, UserName = "admin", Lang = "en" };
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);
            return controller;
        }

        private static CommonMessageGeneric<bool, string> Answer(ActionResult result) => (CommonMessageGeneric<bool, string>)Assert.IsType<JsonResult>(result).Data;

        private static List<UserModel> Users() =>
            ((DataSourceResult)Assert.IsType<JsonResult>(Screen(new EmailUserController()).EmailUser_Read(new DataSourceRequest())).Data).Data.Cast<UserModel>().ToList();
    }
}
