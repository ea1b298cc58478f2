using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using BLL.Appraisal;
using Dapper;
using ERPWeb.Areas.Appraisal.Controllers;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's Appraisal evaluation flow on the SQL Server replacement (database SSTBranch), through its controllers: HR approves the
    /// elements of a period for the employees, the employee gives his opinion, the manager approves the final elements and evaluates
    /// them, the evaluation is approved. The run makes its own department, section (managed by admin's employee 1), employee, category,
    /// evaluation type and period, and two elements of the section (targets 10 and 20, weights 40 and 60).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AppraisalFlowTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly int Employee, Category, Type, Period, First, Second;

        static Part002AppraisalFlowTests()
        {
            Sql("INSERT INTO Department (DepartmentCode, Name, Arabic_Name, ManagerCode) VALUES (@code, @Run, @Run, 1)", new { code = "D" + Run, Run });
            Sql("INSERT INTO Section (SectionCode, Name, Arabic_Name, DepartmentCode, LocationCode, ManagerCode) VALUES (@code, @Run, @Run, @department, 1, 1)", new { code = "S" + Run, Run, department = "D" + Run });
            Employee = Sql("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, DirectManger) VALUES (@Employee, @Run, @Run, 1, 1, @department, @section, 1)",
                new { Employee, Run, department = "D" + Run, section = "S" + Run });
            Category = Sql("INSERT INTO AppraisalCategory (Name, Arabic_Name, IsForManager) VALUES (@Run, @Run, 1); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run });
            Type = Sql("INSERT INTO EvaluationType (Name, Arabic_Name) VALUES (@Run, @Run); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run });
            Sql("INSERT INTO EvaluationTypeCategory (EvaluationTypeCode, AppraisalCategoryCode, Percentage) VALUES (@Type, @Category, 60)", new { Type, Category });
            Period = Sql("INSERT INTO EvaluationPeriod (EvaluationTypeCode, Name, Arabic_Name, PeriodFromDate, PeriodToDate, IsClosed) VALUES (@Type, @Run, @Run, @from, @to, 0); " +
                "SELECT CAST(SCOPE_IDENTITY() AS int)", new { Type, Run, from = new DateTime(DateTime.Today.Year, 1, 1), to = new DateTime(DateTime.Today.Year, 12, 31) });
            First = Element(10, 40);
            Second = Element(20, 60);
        }

        private static int Element(int target, int weight)
        {
            int code = Sql("INSERT INTO AppraisalElement (Name, Arabic_Name, ElementTypeCode, TargetValue) VALUES (@Run, @Run, 1, @target); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run, target });
            Sql("INSERT INTO DepartmentAppraisalElement (SectionCode, AppraisalCategoryCode, AppraisalElementCode, ElementWeight, [Year]) VALUES (@section, @Category, @code, @weight, @year)",
                new { section = "S" + Run, Category, code, weight, year = DateTime.Today.Year });
            return code;
        }

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        /// <summary>The controller in a request whose session holds the branch database and admin, as the employee given (1: the section's manager).</summary>
        private static T Open<T>(T controller, int employeeCode = 1, List<int> privileges = null) where T : Controller
        {
            var user = new LoggedUser
            {
                UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = employeeCode, LocationCode = 1, SelectedBranchId = 1, UserPrivileges = privileges ?? Enumerable.Range(1, 60000).ToList(),
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 }
            };
            SignedIn.Begin("flow", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static DataSourceRequest All => new DataSourceRequest { Page = 1, PageSize = 1000 };

        private static EmployeeEvaluationItemController Evaluation() => Open(new EmployeeEvaluationItemController(new EmployeeEvaluationAppService(), new EmployeeEvaluationItemAppService(),
            new DepartmentRelationshipAppService(), new DepartmentAppraisalElementAppService(), new EvaluationTypeAppService(), new EmployeePrivilegeAppService(),
            new AppraisalElementGroupAppService(), new AppraisalElementAppService(), new AppraisalCategoryAppService(), new EvaluationTypeEmployeeElementAppService(),
            new EvaluationTypeElementCategoryAppService()));

        private static PositionsAppraisalElementSrch Search => new PositionsAppraisalElementSrch
        {
            EmployeeId = Employee, EvaluationTypeCode = Type, EvaluationPeriodCode = Period, appraisalCategoryCodesList = new List<int> { Category }
        };

        private static List<EmployeeEvaluationItemModel> Elements() => Rows<EmployeeEvaluationItemModel>(Evaluation().DepartmentAppraisalElement_Read(All, Search, null));

        private static ActionResult Save(List<EmployeeEvaluationItemModel> items, string comment) =>
            Evaluation().Save(items, new List<int> { Category }, Employee, Type, Period, (int)EvaluationEmployeeCategoryType.Section, comment, "note " + Run, new List<int> { 7 }, false, null);

        private static ApprovalEvaluationElementsEmployeeController Approval() => Open(new ApprovalEvaluationElementsEmployeeController(new EvaluationTypeElementCategoryAppService(),
            new EvaluationTypeAppService(), new EvaluationTypeEmployeeElementAppService()));

        private static EvaluationEmployeeElementController Opinion() => Open(new EvaluationEmployeeElementController(new EvaluationTypeEmployeeElementAppService(), new EvaluationTypeAppService(),
            new DepartmentAppraisalElementAppService(), new AppraisalCategoryAppService(), new EvaluationTypeElementCategoryAppService()), Employee);

        private static ApprovalEvaluationElementFinalController Final(List<int> privileges = null) => Open(new ApprovalEvaluationElementFinalController(new EvaluationTypeEmployeeElementAppService(), new EvaluationTypeAppService(),
            new DepartmentAppraisalElementAppService(), new EvaluationTypeElementCategoryAppService(), new EmployeeEvaluationAppService(), new EmployeeEvaluationItemAppService()), 1, privileges);

        /// <summary>HR's approval of the period's elements, sent to the employees (made once for the run).</summary>
        private static readonly Lazy<int> Sent = new Lazy<int>(() =>
        {
            var model = new EvaluationTypeElementCategoryModel { EvaluationTypeCode = Type, EvaluationPeriodCode = Period, IsSentToEmployees = true, CreatedBy = 1, CreationDate = DateTime.Today };
            model.EvaluationTypeElementCategoryDetails.Add(new EvaluationTypeElementCategoryDetailModel { AppraisalCategoryCode = Category, AppraisalElementCode = First, IsSelected = true });
            model.EvaluationTypeElementCategoryDetails.Add(new EvaluationTypeElementCategoryDetailModel { AppraisalCategoryCode = Category, AppraisalElementCode = Second, IsSelected = true });
            Assert.True(((Tuple<bool, string>)Assert.IsType<JsonResult>(Approval().Save(model)).Data).Item1);
            return model.EvaluationTypeElementCategoryCode.Value;
        });

        [Fact]
        public void HrSendsThePeriodsElementsOnceAndTheApprovalIsListedAndDeleted()
        {
            int code = Sent.Value;
            var listed = Rows<EvaluationTypeElementCategoryModel>(Approval().ApprovalEvaluationElementsEmployee_Read(All, new EvaluationTypeEmployeeSearch { SrchEvaluationTypeCode = Type })).Single();
            Assert.Equal(code, listed.EvaluationTypeElementCategoryCode);
            Assert.True(listed.IsSentToEmployees);
            Assert.Equal(2, Sql("SELECT COUNT(1) FROM EvaluationTypeElementCategoryDetail WHERE EvaluationTypeElementCategoryCode = @code", new { code }));

            var again = new EvaluationTypeElementCategoryModel { EvaluationTypeCode = Type, EvaluationPeriodCode = Period };
            Assert.False(((Tuple<bool, string>)Assert.IsType<JsonResult>(Approval().Save(again)).Data).Item1);

            var other = Sql("INSERT INTO EvaluationTypeElementCategory (EvaluationTypeCode, EvaluationPeriodCode, IsSentToEmployees) VALUES (@Type, 0, 0); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Type });
            Assert.True(((Tuple<bool, string>)Assert.IsType<JsonResult>(Approval().Delete(other)).Data).Item1);
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM EvaluationTypeElementCategory WHERE EvaluationTypeElementCategoryCode = @other", new { other }));
        }

        [Fact]
        public void TheEmployeesObjectionWaitsForTheManagersFinalApprovalAndTheFinalEvaluationRewritesTheActualValues()
        {
            int sent = Sent.Value;
            var pushed = Rows<EvaluationTypeEmployeeElementDetailModel>(Opinion().EvaluationEmployeeElementDetail_Read(All, new EvaluationTypeEmployeeSearch { EvaluationTypeCode = Type, EvaluationPeriodCode = Period }));
            Assert.Equal(new[] { First, Second }, pushed.Select(d => d.AppraisalElementCode).OrderBy(c => c));

            // the employee objects to the first element (the grid's box, IsApproved) and sends his opinion to the manager
            var opinion = new EvaluationTypeEmployeeElementModel { EvaluationTypeCode = Type, EvaluationPeriodCode = Period, EmployeeCode = Employee, IsSentToManger = true, CreatedBy = 1 };
            pushed.ForEach(d => { d.IsApproved = d.AppraisalElementCode == First; opinion.EvaluationTypeEmployeeElementDetails.Add(d); });
            Assert.Equal(true, Field(Opinion().Save(opinion), "Success"));
            int code = opinion.EvaluationTypeEmployeeElementCode.Value;
            Assert.Equal(2, Sql("SELECT ApprovedByTypeCode FROM EvaluationTypeEmployeeElement WHERE EvaluationTypeEmployeeElementCode = @code", new { code }));
            Assert.Contains(Rows<EvaluationTypeEmployeeElementModel>(Final().EvaluationEmployeeElement_Read(All, new EvaluationTypeEmployeeSearch { SrchEvaluationTypeCode = Type })),
                r => r.EvaluationTypeEmployeeElementCode == code);

            // the manager approves the second element alone as final and sends it to the employee
            var final = Row(code);
            final.IsFinalSentToEmployee = true;
            final.EvaluationTypeEmployeeElementFinalDetails = new List<EvaluationTypeEmployeeElementFinalDetailModel>
            {
                new EvaluationTypeEmployeeElementFinalDetailModel { AppraisalCategoryCode = Category, AppraisalElementCode = Second, TargetValue = 20, IsApproved = true }
            };
            Assert.Equal(true, Field(Final().Save(final), "result"));
            Assert.Equal(1, Sql("SELECT COUNT(1) FROM EvaluationTypeEmployeeElement WHERE EvaluationTypeEmployeeElementCode = @code AND IsFinalSentToEmployee = 1 AND ApprovedByUserCode = 1", new { code }));

            // the manager evaluates, then the evaluation is approved with a new actual value
            var items = Elements();
            items.ForEach(i => i.ActualValue = 4);
            Assert.Equal(true, Field(Save(items, "final " + Run), "success"));
            var approved = Row(code);
            approved.EvaluationTypeEmployeeElementFinalDetails.ForEach(d => d.NewActualValue = 15);
            Assert.Equal(true, Field(Final().SaveEmployeeFinalEvaluation(approved), "result"));
            Assert.Equal(1, Sql("SELECT COUNT(1) FROM EvaluationTypeEmployeeElement WHERE EvaluationTypeEmployeeElementCode = @code AND IsFinalEvaluated = 1", new { code }));
            Assert.Equal(15m, Elements().Single(i => i.AppraisalElementCode == Second).ActualValue);
            Assert.Equal(4m, Elements().Single(i => i.AppraisalElementCode == First).ActualValue);
        }

        /// <summary>A new employee of the run's section (under the given direct manager) whose own opinion agrees to the first element: its row's code.</summary>
        private static int AgreedByANewEmployee(int? manager)
        {
            Sent.Value.ToString();
            var other = Sql("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, DirectManger) VALUES (@other, @Run, @Run, 1, 1, @department, @section, @manager)",
                new { other, Run, department = "D" + Run, section = "S" + Run, manager });
            var opinion = new EvaluationTypeEmployeeElementModel { EvaluationTypeCode = Type, EvaluationPeriodCode = Period, EmployeeCode = other, CreatedBy = 1 };
            opinion.EvaluationTypeEmployeeElementDetails.Add(new EvaluationTypeEmployeeElementDetailModel { AppraisalCategoryCode = Category, AppraisalElementCode = First, TargetValue = 10 });
            Assert.Equal(true, Field(Open(new EvaluationEmployeeElementController(new EvaluationTypeEmployeeElementAppService(), new EvaluationTypeAppService(),
                new DepartmentAppraisalElementAppService(), new AppraisalCategoryAppService(), new EvaluationTypeElementCategoryAppService()), other).Save(opinion), "Success"));
            return opinion.EvaluationTypeEmployeeElementCode.Value;
        }

        [Fact]
        public void AnEmployeeWhoAgreesToEveryElementMakesThemFinalAtOnce()
        {
            int code = AgreedByANewEmployee(null);
            Assert.Equal(1, Sql("SELECT ApprovedByTypeCode FROM EvaluationTypeEmployeeElement WHERE EvaluationTypeEmployeeElementCode = @code", new { code }));
            Assert.Equal(First, Sql("SELECT AppraisalElementCode FROM EvaluationTypeEmployeeElementFinalDetail WHERE EvaluationTypeEmployeeElementCode = @code", new { code }));
        }

        [Fact]
        public void TheFinalEvaluationIsSavedOnlyByAUserWhoMayApproveTheFinalElements()
        {
            int code = AgreedByANewEmployee(1);

            // the final screen's form posted by a user who may only view the screen
            var evaluated = Row(code);
            evaluated.EvaluationTypeEmployeeElementFinalDetails.ForEach(d => d.NewActualValue = 9);
            var refused = Final(new List<int> { (int)AppraisalPrivileges.ApprovalEvaluationElementsFinalView }).SaveEmployeeFinalEvaluation(evaluated);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM EvaluationTypeEmployeeElement WHERE EvaluationTypeEmployeeElementCode = @code AND IsFinalEvaluated = 1", new { code }));

            Assert.Equal(true, Field(Final(new List<int> { (int)AppraisalPrivileges.ApprovalEvaluationElementsFinalApprove }).SaveEmployeeFinalEvaluation(Row(code)), "result"));
            Assert.Equal(1, Sql("SELECT COUNT(1) FROM EvaluationTypeEmployeeElement WHERE EvaluationTypeEmployeeElementCode = @code AND IsFinalEvaluated = 1", new { code }));
        }

        /// <summary>The row as the final screen's form posts it back: every field of the row read again.</summary>
        private static EvaluationTypeEmployeeElementModel Row(int code)
        {
            Final();
            return new EvaluationTypeEmployeeElementAppService().GetById(code);
        }

        [Fact]
        public void TheManagerEvaluatesHisSectionsEmployeeAndTheCategoryTakesItsShareOfTheAchievement()
        {
            var employees = (List<Models.Personal.EmployeeModel>)Assert.IsType<JsonResult>(Evaluation().GetEmployeeEvaluation(new List<int> { Category }, Type,
                (int)EvaluationEmployeeCategoryType.Section, Period, null, null)).Data;
            Assert.Contains(employees, e => e.EmployeeCode == Employee);

            var items = Elements();
            Assert.Equal(new[] { First, Second }, items.Select(i => i.AppraisalElementCode).OrderBy(c => c));
            items.Single(i => i.AppraisalElementCode == First).ActualValue = 5;
            items.Single(i => i.AppraisalElementCode == Second).ActualValue = 20;
            Assert.Equal(true, Field(Save(items, "first " + Run), "success"));

            // (5/10 weighted 40 + 20/20 weighted 60) / 100 = 80% of the category's share of 60
            int categoryCode = items[0].EmployeeEvaluationCategoryCode;
            Assert.Equal(48, Sql("SELECT CAST(ActualPercentage AS int) FROM EmployeeEvaluationCategory WHERE EmployeeEvaluationCategoryCode = @categoryCode", new { categoryCode }));
            var saved = Elements();
            Assert.All(saved, i => Assert.True(i.EmployeeEvaluationItemCode > 0));
            Assert.Equal(5m, saved.Single(i => i.AppraisalElementCode == First).ActualValue);

            // a second save changes the items in place
            saved.Single(i => i.AppraisalElementCode == First).ActualValue = 10;
            Assert.Equal(true, Field(Save(saved, "second " + Run), "success"));
            Assert.Equal(2, Sql("SELECT COUNT(1) FROM EmployeeEvaluationItem WHERE EmployeeEvaluationCategoryCode = @categoryCode", new { categoryCode }));
            Assert.Equal(60, Sql("SELECT CAST(ActualPercentage AS int) FROM EmployeeEvaluationCategory WHERE EmployeeEvaluationCategoryCode = @categoryCode", new { categoryCode }));
            Assert.Equal("second " + Run, Field(Evaluation().GetEmployeeEvaluationComment(Search), "Comment"));
            Assert.Equal(new List<int> { 7 }, Field(Evaluation().GetEmployeeEvaluationData(Search), "courseLst"));
        }

        [Fact]
        public void ASaveWhoseElementsWeighMoreThanAHundredInACategoryIsRefused()
        {
            var items = Elements();
            items.ForEach(i => { i.ElementWeight = 70; i.ActualValue = 1; });
            var result = Save(items, "heavy " + Run);
            Assert.Equal(false, Field(result, "success"));
            Assert.Equal(Models.Appraisal.Resources.AppraisalElementRes.ElementWeightShouldBeLessThanHundredPercentageForCategory, Field(result, "message"));
        }

        [Fact]
        public void AnEvaluationOfAnEmployeeWhoMovedIsListedAndUpdatingItsUnitClearsItsItems()
        {
            var moved = Sql("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, DirectManger) VALUES (@moved, @Run, @Run, 1, 1, @department, @section, 1)",
                new { moved, Run, department = "D" + Run, section = "S" + Run });
            var search = Search;
            search.EmployeeId = moved;
            var items = Rows<EmployeeEvaluationItemModel>(Evaluation().DepartmentAppraisalElement_Read(All, search, null));
            items.ForEach(i => i.ActualValue = 1);
            Assert.Equal(true, Field(Evaluation().Save(items, new List<int> { Category }, moved, Type, Period, (int)EvaluationEmployeeCategoryType.Section, "", "", null, false, null), "success"));
            Sql("UPDATE Employee SET DepartmentCode = N'1', SectionCode = N'1' WHERE EmployeeCode = @moved", new { moved });

            Func<UpdateEvaluationDataController> screen = () => Open(new UpdateEvaluationDataController(new UpdateEvaluationDataService(), new EmployeeEvaluationAppService()));
            var listed = Rows<EmployeeEvaluationModel>(screen().UpdateEvaluationData_Read(All, new PositionsAppraisalElementSrch { EvaluationTypeCode = Type, EvaluationPeriodCode = Period, EmployeeIdNull = moved })).Single();
            Assert.Equal("D" + Run, listed.DepartmentCode);
            Assert.Equal("1", listed.EmployeeDepartmentCode);
            var update = new EmployeeEvaluationModel { EmployeeEvaluationCode = listed.EmployeeEvaluationCode, DepartmentCode = "1", SectionCode = "1" };
            Assert.Equal(true, Field(screen().Save(new List<EmployeeEvaluationModel> { update }), "Success"));
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM EmployeeEvaluationItem WHERE EmployeeEvaluationCode = @code", new { code = listed.EmployeeEvaluationCode }));
            Assert.Empty(Rows<EmployeeEvaluationModel>(screen().UpdateEvaluationData_Read(All, new PositionsAppraisalElementSrch { EvaluationTypeCode = Type, EvaluationPeriodCode = Period, EmployeeIdNull = moved })));
        }

        /// <summary>
        /// The final appraisal report the report settings name is read from the area's Reports folder of the site (in an application
        /// domain rooted at the site), whatever the process's working folder.
        /// </summary>
        [Fact]
        public void TheFinalAppraisalReportNamedInTheSettingsIsReadFromTheSitesReportsFolder() =>
            SiteDomain.Run("erpweb-appraisal-report", typeof(Part002AppraisalFlowTests), nameof(TheFinalAppraisalReportNamedInTheSettingsIsReadInSite));

        private static void TheFinalAppraisalReportNamedInTheSettingsIsReadInSite()
        {
            var user = new LoggedUser { UserCode = 1, SelectedBranch = new BranchModel { BranchId = 1, DatabaseName = "SSTBranch", BranchAppConnection = Branch } };
            SignedIn.Begin("report", user, Branch, new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Reports", "", new StringWriter())));
            string current = Environment.CurrentDirectory;
            Sql("UPDATE AppraisalReportSetting SET ReportName = N'PerformanceFinalAppraisal.trdx' WHERE ReportKey = N'PerformanceFinalAppraisal'");
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                Assert.IsType<Telerik.Reporting.InstanceReportSource>(new ResolverPerformanceFinalAppraisalService().Resolve("PerformanceFinalAppraisal.trdx?p=2+0+0+0"));
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Sql("UPDATE AppraisalReportSetting SET ReportName = NULL WHERE ReportKey = N'PerformanceFinalAppraisal'");
            }
        }

        /// <summary>The final appraisal report of an employee not yet evaluated in the period opens with no rows.</summary>
        [Fact]
        public void TheFinalAppraisalReportOfAnEmployeeWithNoEvaluationInThePeriodIsEmpty() =>
            SiteDomain.Run("erpweb-appraisal-empty-report", typeof(Part002AppraisalFlowTests), nameof(TheFinalAppraisalReportOfAnEmployeeWithNoEvaluationIsEmptyInSite));

        private static void TheFinalAppraisalReportOfAnEmployeeWithNoEvaluationIsEmptyInSite()
        {
            var user = new LoggedUser { UserCode = 1, SelectedBranch = new BranchModel { BranchId = 1, DatabaseName = "SSTBranch", BranchAppConnection = Branch } };
            SignedIn.Begin("report", user, Branch, new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Reports", "", new StringWriter())));
            var source = new ResolverPerformanceFinalAppraisalService().Resolve($"Areas/Appraisal/Reports/PerformanceFinalAppraisal.trdx?p=2+{Type}+{Period}+{Employee}");
            Assert.Empty(Assert.IsAssignableFrom<IEnumerable<Models.Dashboard.Appraisal.EmployeeEvaluationCategoryReport>>(
                ((Telerik.Reporting.Report)Assert.IsType<Telerik.Reporting.InstanceReportSource>(source).ReportDocument).DataSource));
        }
    }
}
