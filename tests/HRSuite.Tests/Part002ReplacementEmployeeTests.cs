using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>002's replacement employees screen (WorkFlow/ReplacementEmployee) and the vacation request's replacement list
    /// (Common/GetEmployeesReplacement) on the SQL Server replacement (table WF_ReplacementEmployee of database/SSTBranch/Lookups.sql,
    /// employees 1-3 of section 1 from the first data), through their controllers with the user admin in the session.</summary>
    [Collection("HttpContext")]
    public class Part002ReplacementEmployeeTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserSections = new List<string> { "1" }, UserEmployees = new List<int> { 1 }, UserEmployeesFullOption = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            SignedIn.Begin("replacement", user, Branch);
            return SignedIn.Open(controller);
        }

        // the first data's employees of admin's section (other tests add more to it)
        private static List<ReplacementEmployeeModel> SectionEmployees() =>
            Rows<ReplacementEmployeeModel>(Open(new ReplacementEmployeeController()).SectionEmployee_Read(All, 1, new List<string> { "1" })).Where(p => p.EmployeeCode <= 3).ToList();

        private static ActionResult Save(bool ticked) =>
            Open(new ReplacementEmployeeController()).SaveReplacementEmployeeSections(SectionEmployees()
                .Select(p => new ReplacementEmployeeModel { ForEmployeeCode = p.ForEmployeeCode, EmployeeCode = p.EmployeeCode, SectionCode = p.SectionCode, IsSelected = ticked }).ToList());

        [Fact]
        public void TheEmployeesTickedOnTheScreenAreReadBackTickedAndOfferedAsHisVacationReplacements()
        {
            try
            {
                Assert.Equal(true, Field(Save(true), "success"));

                var rows = SectionEmployees();
                Assert.Equal(new[] { 2, 3 }, rows.Select(p => p.EmployeeCode));
                Assert.All(rows, p => Assert.True(p.IsSelected));
                Assert.Equal(new[] { "1" }, (List<string>)Assert.IsType<JsonResult>(Open(new ReplacementEmployeeController()).GetReplacementSections(1)).Data);

                var offered = (List<ReplacementEmployeeModel>)Open(new CommonController()).GetEmployeesReplacement(1, null).Data;
                Assert.Superset(new HashSet<int> { 2, 3 }, new HashSet<int>(offered.Select(p => p.EmployeeCode)));
            }
            finally
            {
                Assert.Equal(true, Field(Save(false), "success"));
            }
            Assert.Empty(Assert.IsType<JsonResult>(Open(new ReplacementEmployeeController()).GetReplacementSections(1)).Data as List<string>);
        }
    }
}
