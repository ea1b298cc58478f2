using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dapper;
using ERPWeb.Areas.Attendance.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>002's finger area screen (Attendance/FingerArea) on the SQL Server replacement (database SSTBranch, tables of
    /// database/SSTBranch/Attendance.sql), through its controller with the user admin in the session.</summary>
    [Collection("HttpContext")]
    public class Part002FingerAreaTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static FingerAreaController Open()
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserSections = new List<string> { "1" }, UserEmployees = new List<int> { 1 }, UserEmployeesFullOption = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            SignedIn.Begin("fingerarea", user, Branch);
            var controller = new FingerAreaController();
            return SignedIn.Open(controller);
        }

        private static List<FingerAreaPointModel> Corners(int count) =>
            Enumerable.Range(0, count).Select(i => new FingerAreaPointModel { Longitude = 46.6 + i * 0.01, Latitude = 24.7 + (i % 2) * 0.01 }).ToList();

        [Fact]
        public void AnAreaIsSavedWithItsCornersAndProjectListedAndGetsItsEmployeesButNotWithFewerThanThreeCorners()
        {
            string name = "Area " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(false, Field(Open().Save(new FingerAreaModel { Name = name + " x", Arabic_Name = "منطقة", FingerAreaPoints = Corners(2) }), "success"));

            Assert.Equal(true, Field(Open().Save(new FingerAreaModel { Name = name, Arabic_Name = "منطقة", SerialNo = 1, FingerAreaPoints = Corners(4),
                FingerAreaProjectDetails = { new FingerAreaProjectDetailModel { FingerAreaProjectsCode = 3 } } }), "success"));
            var listed = ((DataSourceResult)Assert.IsType<JsonResult>(Open().FingerArea_Read(new DataSourceRequest { Page = 1, PageSize = 100000 },
                new FingerAreaProjectsSerchModel { SrchQuickSearch = name })).Data).Data.Cast<FingerAreaModel>().ToList();
            int area = Assert.Single(listed).FingerAreaCode.Value;
            var edited = Assert.IsType<FingerAreaModel>(Assert.IsType<ViewResult>(Open().Save(area)).Model);
            Assert.Equal(4, edited.FingerAreaPoints.Count);
            Assert.Equal(3, Assert.Single(edited.FingerAreaProjectDetails).FingerAreaProjectsCode);

            Assert.Equal(true, Field(Open().FingerAreaEmployee(new FingerAreaEmployeesModel { FingerAreaCodes = { area }, EmployeeCodes = { 1 } }), "success"));
            var employees = ((DataSourceResult)Assert.IsType<JsonResult>(Open().FingerAreaEmployeeEdit_Read(new DataSourceRequest { Page = 1, PageSize = 100 },
                new EmployeeSearch { SrchFingerAreaStatus = 1, SrchFingerAreaCode = area })).Data).Data.Cast<EmployeeModel>();
            Assert.Equal(1, Assert.Single(employees).EmployeeCode);

            Assert.Equal(true, Field(Open().Delete(area), "success"));
            using (var connection = new SqlConnection(Branch))
                Assert.Equal(0, connection.ExecuteScalar<int>("SELECT COUNT(*) FROM FingerAreaPoint WHERE FingerAreaCode = @area", new { area }));
        }
    }
}
