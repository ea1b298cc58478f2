using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.Attendance.Controllers;
using ERPWeb.Areas.Attendance.Services;
using ERPWeb.Areas.Budget;
using ERPWeb.Areas.Budget.Controllers;
using ERPWeb.Areas.Inventory.Controllers;
using ERPWeb.Areas.Inventory.Services;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ExcelPackage = OfficeOpenXml.ExcelPackage;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's members and first data that a new user's jobs rest on, through the first-commit controllers with the user admin in
    /// the session (SQL Server replacement, web API stand-in): a signed promotion's approval, the merge fields of the privilege,
    /// random password and pay slip mails, the communication mail types of Home/UserSettings, and the import templates under
    /// 002_ERPWeb/Template (read by the site's Server.MapPath, the uploads' files in the branch's temporary folder).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002MembersDataTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly string Unique = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>Runs a test's body in an application domain rooted at the site (its settings, Server.MapPath under the site).</summary>
        private static void InSite(string body) => SiteDomain.Run("erpweb-membersdata", typeof(Part002MembersDataTests), body);

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch, BranchFolder = "~/App_Data/Branch1", TempArchiveFolder = "~/App_Data/Branch1/Temp/" },
                UserPrivileges = Enumerable.Range(1, 60000).ToList(), UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            foreach (var api in new[] { ClientApi.ERP, ClientApi.Attendance, ClientApi.Workflow, ClientApi.MainAPI })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            SignedIn.Begin("membersdata", user, Branch, new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Home/UserSettings", "", new StringWriter())));
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        [Fact]
        public void ASignedPromotionIsNeitherEditedNorDeleted() => InSite(nameof(ASignedPromotionIsNeitherEditedNorDeletedInSite));

        private static void ASignedPromotionIsNeitherEditedNorDeletedInSite()
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, HiringDate) " +
                "VALUES (@employee, @name, N'موظف', 1, 1, N'1', N'1', @hired)", new { employee, name = "Promoted " + employee, hired = DateTime.Today.AddYears(-1) });
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, @type, 1)",
                new { name = "Promotion track " + employee, type = (int)RequestType.PromotionRequest });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1); INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId) " +
                "VALUES (@employee, @type, @track)", new { track, employee, type = (int)RequestType.PromotionRequest });
            var promotion = new PromotionRequestModel { EmployeeCode = employee, TrackCode = track, CreatedBy = 1, CreationDate = DateTime.Now, EffectDate = DateTime.Today,
                PositionCode = "P1", SectionCode = "1", LstPromotionRequestDetail = { new PromotionRequestDetailModel { BandCode = 1, OldAmount = 10000, NewAmount = 12500 } } };
            Answer(true, Open(new PromotionRequestController()).Save(promotion));
            int code = Sql<int>("SELECT PromotionRequestCode FROM WF_PromotionRequest WHERE EmployeeCode = @employee", new { employee });
            int signature = Sql<int>("SELECT PromotionRequestSignatureCode FROM WF_PromotionRequestSignature WHERE PromotionRequestCode = @code AND Turn = 0", new { code });
            Answer(true, Open(new PromotionRequestSignatureController()).Save(new List<PromotionRequestSignatureModel>
                { new PromotionRequestSignatureModel { PromotionRequestSignatureCode = signature, PromotionRequestCode = code, StepNumber = 1, Approved = 1 } }));

            promotion.PromotionRequestCode = code;
            Assert.Equal(WFCommonRes.MsgCantEditRequestHaveAction, Field(Open(new PromotionRequestController()).Save(promotion), "errorMessage"));
            Assert.True(((PromotionRequestModel)Assert.IsType<ViewResult>(Open(new PromotionRequestController()).Save((int?)code)).Model).CantEdit);
            Assert.Equal(WFCommonRes.MsgCantDeleteRequestHaveAction, Field(Open(new PromotionRequestController()).Delete(code), "errorMessage"));
            Assert.Equal(1, Sql<int>("SELECT COUNT(*) FROM WF_PromotionRequest WHERE PromotionRequestCode = @code", new { code }));
        }

        [Fact]
        public void ThePrivilegeRandomPasswordAndPaySlipTemplatesOfferTheirNamedFields() => InSite(nameof(ThePrivilegeRandomPasswordAndPaySlipTemplatesOfferTheirNamedFieldsInSite));

        private static void ThePrivilegeRandomPasswordAndPaySlipTemplatesOfferTheirNamedFieldsInSite()
        {
            var names = new[] { EmailTemplateTypes.EmpAuthorityChange, EmailTemplateTypes.ResetPasswordRandom, EmailTemplateTypes.SendSalaryNotification }
                .Select(type => ((IEnumerable)Open(new EmailTemplateController()).GetDynamicFieldsByType((int)type).Data).Cast<object>().Select(p => (string)Member(p, "name")).ToList())
                .ToList();
            Assert.Equal(new[] { 4, 4, 3 }, names.Select(p => p.Count));
            Assert.All(names.SelectMany(p => p), name => Assert.False(string.IsNullOrEmpty(name)));
            Assert.Contains("Net salary", names[2]);
        }

        [Fact]
        public void ACommunicationMailNotificationIsSavedAndReadBackFromTheUserSettings() => InSite(nameof(ACommunicationMailNotificationIsSavedAndReadBackFromTheUserSettingsInSite));

        private static void ACommunicationMailNotificationIsSavedAndReadBackFromTheUserSettingsInSite()
        {
            var home = Open(new HomeController());
            var settings = (UserSettingsModel)Assert.IsType<ViewResult>(home.UserSettings()).Model;
            Assert.Superset(new HashSet<int> { 1, 2, 29, 113 }, new HashSet<int>(((List<EmailTemplateTypeModel>)home.ViewBag.EmailTemplateTypes).Select(p => p.EmailTemplateTypeCode)));
            settings.UserEmailNotifications.ForEach(p => p.IsSelected = p.EmailTemplateTypeCode == 29);
            settings.UserImage = null;
            Assert.Equal(true, Field(Open(new HomeController()).UserSettings(settings), "success"));

            settings = (UserSettingsModel)Assert.IsType<ViewResult>(Open(new HomeController()).UserSettings()).Model;
            Assert.Equal(new[] { 29 }, settings.UserEmailNotifications.Where(p => p.IsSelected).Select(p => p.EmailTemplateTypeCode));
        }

        [Fact]
        public void EachImportTemplateDownloadsAndTheFingerAreaAndItemCardTemplatesFilledWithTwoRowsUpload() => InSite(nameof(EachImportTemplateDownloadsAndTheFingerAreaAndItemCardTemplatesFilledWithTwoRowsUploadInSite));

        /// <summary>The template filled in its first sheet from row 2 and put in admin's temporary folder, by the name returned.</summary>
        private static string Filled(string template, params string[][] rows)
        {
            string name = "template-" + Unique + "-" + Path.GetFileName(template);
            string folder = HttpContext.Current.Server.MapPath("~/App_Data/Branch1/Temp/00000001");
            Directory.CreateDirectory(folder);
            using (var package = new ExcelPackage(new FileInfo(template)))
            {
                var sheet = package.Workbook.Worksheets.First();
                for (int row = 0; row < rows.Length; row++)
                    for (int column = 0; column < rows[row].Length; column++)
                        sheet.Cells[row + 2, column + 1].Value = rows[row][column];
                package.SaveAs(new FileInfo(Path.Combine(folder, name)));
            }
            return name;
        }

        private static void EachImportTemplateDownloadsAndTheFingerAreaAndItemCardTemplatesFilledWithTwoRowsUploadInSite()
        {
            var attendance = new ApiAttendanceService(new IntegrationManager());
            var templates = new[]
            {
                Assert.IsType<FilePathResult>(Open(new FingerAreaController()).DownloadFile()).FileName,
                Assert.IsType<FilePathResult>(Open(new FingerAreaProjectsController(attendance)).DownloadFingerAreaProjectFile()).FileName,
                Assert.IsType<FilePathResult>(Open(new FingerAreaProjectsController(attendance)).DownloadUploadProjectUnitFile()).FileName,
                Assert.IsType<FilePathResult>(Open(new PositionTasksController(new ApiWorkFlowService(new IntegrationManager(), null))).DownloadPositionTaskFile()).FileName
            };
            Assert.All(templates, file => Assert.True(File.Exists(file), file));
            Assert.NotEmpty(Assert.IsType<FileContentResult>(Open(new BudgetItemController(new ApiBudgetService(new IntegrationManager()))).ShowUploadFile()).FileContents);

            Sql<int>("INSERT INTO FingerAreaProjects (Name, Arabic_Name, ProjectCode) VALUES (@name, N'مشروع', @name)", new { name = "P" + Unique });
            string areas = Filled(templates[0],
                new[] { "1", "", "Area A " + Unique, "منطقة أ " + Unique, "46.60", "24.70", "46.61", "24.71", "46.62", "24.70", "", "", "", "", "P" + Unique, "A" + Unique, "A" },
                new[] { "2", "", "Area B " + Unique, "منطقة ب " + Unique, "46.70", "24.80", "46.71", "24.81", "46.72", "24.80", "", "", "", "", "P" + Unique, "B" + Unique, "B" });
            Assert.Equal(true, Field(Open(new FingerAreaController()).UploadFile(areas), "success"));
            Assert.Equal(6, Sql<int>("SELECT COUNT(*) FROM FingerArea a JOIN FingerAreaPoint p ON p.FingerAreaCode = a.FingerAreaCode WHERE a.AreaCode IN (@a, @b)",
                new { a = "A" + Unique, b = "B" + Unique }));

            string itemCards = HttpContext.Current.Server.MapPath("~/Template/Inventory/ItemCardTemplate.xlsx");
            using (var package = new ExcelPackage(new FileInfo(itemCards)))
                Assert.Superset(new HashSet<string> { "طبيعة الصنف", "فئة الصنف", "مجموعة الصنف", "نوع الصنف", "الوحدات" }, new HashSet<string>(package.Workbook.Worksheets.Select(p => p.Name)));
            string cards = Filled(itemCards, new[] { "1", "قلم", "Pen " + Unique }, new[] { "2", "ورق", "Paper " + Unique });
            var imported = OnRequest.OnSite(() => Open(new ItemCardController(new ApiInventoryService(new IntegrationManager()))).ImportFromFile(cards));
            Assert.Equal(true, Field(imported, "success"));
            File.Delete(HttpContext.Current.Server.MapPath("~/App_Data/Branch1/Temp/00000001/" + cards));
        }
    }
}
