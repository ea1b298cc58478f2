using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.Housing.Services;
using Dapper;
using ERPWeb.Areas.Attendance.Controllers;
using ERPWeb.Areas.Dashboard.Controllers;
using ERPWeb.Areas.General.Controllers;
using ERPWeb.Areas.Housing.Controllers;
using ERPWeb.Areas.Payroll.Controllers;
using ERPWeb.Areas.Personal.Controllers;
using ERPWeb.Areas.Personal.Services;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Dashboard;
using Models.Dashboard.Payroll;
using Models.Dashboard.Personnel;
using Models.Housing;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's Personal, Attendance, Payroll, Dashboard, General and Housing areas on the SQL Server replacement (database
    /// SSTBranch, scripts database/SSTBranch/&lt;Area&gt;.sql) and the web API stand-in (127.0.0.1:8090), through their
    /// controllers with the user admin in the session. Each test makes its own employees, rooms and names.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AreasPersonalTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly string Unique = Guid.NewGuid().ToString("N").Substring(0, 8);

        private static T Open<T>(T controller, params int[] employees) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserSections = new List<string> { "1" }, UserEmployees = employees.Concat(new[] { 1 }).ToList(),
                UserEmployeesFullOption = employees.Concat(new[] { 1 }).ToList(), Client = new ClientModel { ClientCode = 1 } };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Personal, ApiUrl = "http://127.0.0.1:8090/Personal", IsActive = true });
            SignedIn.Begin("areas17", user, Branch);
            HttpContext.Current.Session["Token"] = "test";
            return SignedIn.Open(controller);
        }

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        /// <summary>A new active employee of section 1, with the columns given set by an UPDATE.</summary>
        private static int Hire(string set = null, object values = null)
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, HiringDate) " +
                "VALUES (@employee, @name, N'موظف', 1, 1, N'1', N'1', @hired)", new { employee, name = "Areas " + employee, hired = DateTime.Today.AddYears(-1) });
            if (set != null)
            {
                var parameters = new DynamicParameters(values);
                parameters.Add("employee", employee);
                Sql<int>("UPDATE Employee SET " + set + " WHERE EmployeeCode = @employee", parameters);
            }
            return employee;
        }

        [Fact]
        public void PersonalLookupIsSavedAndListedThroughThePersonalApi()
        {
            var api = new ApiPersonalService(new IntegrationManager());
            string name = "Nationality " + Unique;
            var saved = Open(new NationalityController(api)).Save(new NationalityModel { Name = name, Arabic_Name = "جنسية " + Unique }).Result;
            Assert.Equal(true, Field(saved, "valid"));
            var listed = Rows<NationalityModel>(Open(new NationalityController(api)).Nationality_Read(All, new QuickSearchModel()).Result);
            Assert.Contains(listed, n => n.Name == name);
        }

        [Fact]
        public void HealthIDTypeScreenAsksItsOwnPrivilegesAndNotTheGenderOnes()
        {
            var api = new ApiPersonalService(new IntegrationManager());
            HealthIDTypeController Screen(params PersonalPrivileges[] privileges) =>
                SignedIn.Open(new HealthIDTypeController(api), new LoggedUser { UserCode = 7, UserPrivileges = privileges.Select(p => (int)p).ToList() });
            var gender = new[] { PersonalPrivileges.ReadGender, PersonalPrivileges.CreateGender, PersonalPrivileges.UpdateGender, PersonalPrivileges.WriteGender, PersonalPrivileges.DeleteGender };

            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Screen(gender).Index()).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Screen(gender).Save((int?)null).Result).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Screen(gender).Save(3).Result).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Screen(gender).Save(new HealthIDTypeModel { Name = "Card", Arabic_Name = "بطاقة" }).Result).ViewName);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Screen(gender).Delete(3).Result).ViewName);

            Assert.Equal("", Assert.IsType<ViewResult>(Screen(PersonalPrivileges.ReadHealthIDType).Index()).ViewName);
            Assert.IsType<HealthIDTypeModel>(Assert.IsType<PartialViewResult>(Screen(PersonalPrivileges.CreateHealthIDType).Save((int?)null).Result).Model);
        }

        [Fact]
        public void EmployeeGroupIsSavedOnceByNameAndKeepsItsEmployees()
        {
            int employee = Hire();
            string name = "Group " + Unique;
            Assert.Equal(true, Field(Open(new EmployeeGroupController()).Save(new EmployeeGroupModel { Name = name, Arabic_Name = "مجموعة " + Unique, CreatedBy = 1 }), "Status"));
            Assert.Equal(false, Field(Open(new EmployeeGroupController()).Save(new EmployeeGroupModel { Name = name, Arabic_Name = "x" + Unique, CreatedBy = 1 }), "Status"));
            int group = Sql<int>("SELECT EmployeeGroupCode FROM EmployeeGroup WHERE Name = @name", new { name });

            Open(new EmployeeGroupController()).SaveEmployeesGroup(new List<Employee_EmployeeGroupModel> { new Employee_EmployeeGroupModel { EmployeeGroupCode = group, EmployeeCode = employee } });
            var members = Rows<Employee_EmployeeGroupModel>(Open(new EmployeeGroupController()).GetEmployees_Read(All, group));
            Assert.Equal(employee, Assert.Single(members).EmployeeCode);
        }

        [Fact]
        public void DelegationIsSavedWithItsRequestTypesAndAnOverlappingOneIsRefused()
        {
            int employee = Hire(), delegatee = Hire();
            // The delegation's mail template (type 40), which the screen reads after each save; the first data does not hold it yet.
            Sql<int>("INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault) SELECT 40, N'Employee delegation', N'تفويض موظف', " +
                "N'Delegation', N'<p>@Model.EmployeeName: @Model.DelegationName, @Model.FromDate - @Model.ToDate</p>', 1 WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate WHERE EmailTemplateTypeCode = 40)");
            var from = new DateTime(2030, 1, 1).AddDays(employee % 3000);
            EmployeeDelegationController Screen() => Open(new EmployeeDelegationController(new ERPWeb.Areas.WorkFlow.ApiWorkFlowService(new IntegrationManager(), null)), employee, delegatee);
            EmpDelegationModel Delegation(int days) => new EmpDelegationModel { EmployeeId = employee, DelegatorId = delegatee, FromDate = from, ToDate = from.AddDays(days),
                RowStatusCode = 1, Emp_DelegationDetail = new List<EmpDelegationDetailModel> { new EmpDelegationDetailModel { DelegationTypeId = 11 } } };

            Assert.Equal(true, ((KeyValuePair<bool, string>)Assert.IsType<JsonResult>(Screen().Save(Delegation(6)).Result).Data).Key);
            Assert.Equal(false, ((KeyValuePair<bool, string>)Assert.IsType<JsonResult>(Screen().Save(Delegation(2)).Result).Data).Key);
            Assert.Equal(11, Sql<int>("SELECT d.DelegationTypeId FROM Emp_DelegationDetail d INNER JOIN Emp_Delegation e ON e.DelegationId = d.DelegationId " +
                "WHERE e.EmployeeId = @employee", new { employee }));
        }

        [Fact]
        public void EmployeesWorkingHoursAreSavedAndReadBack()
        {
            int employee = Hire();
            var saved = Open(new UpdateEmployeeDataController(), employee).Save(new List<EmployeeModel> { new EmployeeModel { EmployeeCode = employee, AttendWorkingHours = 7.5m } });
            Assert.Equal(true, Field(saved, "Result"));
            var read = (EmployeeModel)Open(new EmployeeController(), employee).GetEmployeeById(employee).Data;
            Assert.Equal(7.5m, read.AttendWorkingHours);
        }

        [Fact]
        public void ExpiryAndMissedNotificationsComeFromTheEmployeesDates()
        {
            var expires = DateTime.Today.AddDays(10);
            int employee = Hire("ContractExpireDate = @expires", new { expires });
            var search = new ExpiryNotificationSearch { ExpiryNotificationCode = 69, FromDate = DateTime.Today, ToDate = DateTime.Today.AddDays(30) };
            var expiring = Rows<ExpiryNotificationModel>(Open(new ExpiryNotificationController(), employee).ExpiryNotifications_Read(All, search));
            Assert.Equal(expires, expiring.Single(r => r.EmployeeCode == employee).ExpireDate);

            // Past the window the contract is not listed; with no health card the employee is among the missed (category 72).
            search = new ExpiryNotificationSearch { ExpiryNotificationCode = 69, FromDate = DateTime.Today.AddDays(20), ToDate = DateTime.Today.AddDays(30) };
            Assert.DoesNotContain(Rows<ExpiryNotificationModel>(Open(new ExpiryNotificationController(), employee).ExpiryNotifications_Read(All, search)),
                r => r.EmployeeCode == employee);
            var missed = Rows<ExpiryNotificationModel>(Open(new MissedNotificationController(), employee)
                .MissedNotifications_Read(All, new ExpiryNotificationSearch { ExpiryNotificationCode = 72 }));
            Assert.Contains(missed, r => r.EmployeeCode == employee);
        }

        [Fact]
        public void MonthlyLoansListOnlyTheLoansHrApproved()
        {
            int employee = Hire();
            int year = DateTime.Today.Year;
            foreach (var (amount, approval) in new[] { (1200.0, 1), (500.0, 0) })
                Sql<int>("INSERT INTO WF_LoanRequest (EmployeeId, LoanAmount, NumberOfInstallments, Period, PYear, RequestDate, HRApproval, RecordAddDate) " +
                    "VALUES (@employee, @amount, 4, 3, @year, GETDATE(), @approval, GETDATE())", new { employee, amount, year, approval });

            var loans = Rows<MonthlyLoansModel>(Open(new MonthlyLoansController(), employee).MonthlyLoans_Read(All, year, 3, null));
            var loan = Assert.Single(loans, l => l.EmployeeCode == employee);
            Assert.Equal(1200m, loan.LoanAmount);
        }

        [Fact]
        public void AcademicRequestsChartCountsTheEmployeesRequestsOfAType()
        {
            int employee = Hire();
            for (int i = 0; i < 2; i++)
                Sql<int>("INSERT INTO WF_MasterRequests (RequestTypeCode, EmployeeCode, CreationDate) VALUES (19, @employee, GETDATE())", new { employee });
            var rows = Rows<EmployeeDashboardModel>(Open(new AcademicRequestsChartController(), employee)
                .AcademicRequests_Read(All, new DashboardModelSearch { RequestTypeId = 19 }));
            Assert.Equal(2, rows.Single(r => r.EmployeeCode == employee).RequestsCount);
        }

        [Fact]
        public void FingerAreaRegionIsSavedAndNotDeletedWhileAnAreaUsesIt()
        {
            string name = "Region " + Unique;
            Assert.Equal(true, Field(Open(new FingerAreaRegionController()).Save(new FingerAreaRegionModel { Name = name, Arabic_Name = "منطقة" }), "success"));
            int region = Sql<int>("SELECT FingerAreaRegionCode FROM FingerAreaRegion WHERE Name = @name", new { name });
            Sql<int>("INSERT INTO FingerArea (Name, Arabic_Name, FingerAreaRegionCode) VALUES (@name, N'منطقة', @region)", new { name, region });

            Assert.Equal(false, Field(Open(new FingerAreaRegionController()).Delete(region), "success"));
            Assert.Equal(1, Sql<int>("SELECT COUNT(*) FROM FingerAreaRegion WHERE FingerAreaRegionCode = @region", new { region }));
        }

        [Fact]
        public void CompanyRegulationIsListedAndASecondOneOnItsFileIsRefused()
        {
            string file = "regulation-" + Unique + ".pdf";
            Sql<int>("INSERT INTO CompanyRegulation (Name, Arabic_Name, FilePath, CreatedBy, CreationDate) VALUES (@name, N'لائحة', @file, 1, GETDATE())",
                new { name = "Regulation " + Unique, file });
            Assert.Contains(Rows<CompanyRegulationModel>(Open(new CompanyRegulationController()).CompanyRegulation_Read(All)), r => r.FilePath == file);

            var refused = Open(new CompanyRegulationController()).Save(new CompanyRegulationModel { Name = "Other " + Unique, FilePath = file, CreatedBy = 1, CreationDate = DateTime.Now });
            Assert.Equal(false, Field(refused, "success"));
            Assert.Equal(1, Sql<int>("SELECT COUNT(*) FROM CompanyRegulation WHERE FilePath = @file", new { file }));
        }

        [Fact]
        public void HousingKeepsARoomToItsCapacityAndAnEmployeeToOneRoom()
        {
            string room = "R" + Unique, other = "Q" + Unique;
            Sql<int>("INSERT INTO StaffRoom (RoomNumber, BuildingCode, RoomTypeCode, Capacity) VALUES (@room, N'B1', 1, 1), (@other, N'B1', 1, 1)", new { room, other });
            int first = Hire(), second = Hire();
            EmployeesHousingController Screen() => Open(new EmployeesHousingController(new HousingTransactionService(), new HousingLookupService()), first, second);

            Assert.Equal(true, Field(Screen().Save(new HousingTransactionModel { EmployeeCode = first, RoomNumber = room, HousingTypeCode = 1, HousingDate = DateTime.Today }), "success"));
            // The room holds one: the second employee is refused; the first is housed already and can't take a second room.
            Assert.Equal(false, Field(Screen().Save(new HousingTransactionModel { EmployeeCode = second, RoomNumber = room, HousingTypeCode = 1 }), "success"));
            Assert.Equal(false, Field(Screen().Save(new HousingTransactionModel { EmployeeCode = first, RoomNumber = other, HousingTypeCode = 1 }), "success"));

            var housed = Rows<HousingTransactionModel>(Screen().EmployeesHousing_Read(All, new HousingTransactionModel { RoomNumber = room }));
            Assert.Equal(first, Assert.Single(housed).EmployeeCode);
            Assert.Equal(0, new HousingLookupService().GetStaffRooms(null, room).Single().Capacity - housed.Count);
        }

        [Fact]
        public void ThePenaltyTypeChartCountsThePenaltiesOfTheDatesAsked()
        {
            int employee = Hire();
            int penalty = Sql<int>("INSERT INTO PenaltiesList (Name, Arabic_Name) VALUES (@name, N'جزاء'); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { name = "Penalty " + Unique });
            foreach (var day in new[] { new DateTime(2024, 3, 10), new DateTime(2025, 3, 10) })
                Sql<int>("INSERT INTO EmployeePenalty (EmployeeCode, PenaltyCode, PenaltyDate) VALUES (@employee, @penalty, @day)", new { employee, penalty, day });

            var chart = (List<ChartModel>)((JsonResult)Open(new PersonnelDashboardController()).GetPenaltyType(new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), null)).Data;
            Assert.Equal(1, chart.Single(c => c.FieldCode == penalty).Value);
        }
    }
}
