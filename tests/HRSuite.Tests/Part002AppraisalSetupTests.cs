using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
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
    /// 002's Appraisal set-up screens on the SQL Server replacement (database SSTBranch): the appraisal elements, a
    /// department's own evaluation categories and the employees' evaluation status, through their controllers with the
    /// user admin in the session. Each test makes its own evaluation type, categories and evaluations.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AppraisalSetupTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);

        private static T Open<T>(T controller, List<int> privileges = null) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = privileges ?? Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            SignedIn.Begin("appraisal", user, Branch);
            return SignedIn.Open(controller);
        }

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static int Category(string name, bool forManager = false) =>
            Sql("INSERT INTO AppraisalCategory (Name, Arabic_Name, IsCalculated, IsForManager) VALUES (@name, @name, 0, @forManager); SELECT CAST(SCOPE_IDENTITY() AS int)", new { name, forManager });

        /// <summary>An evaluation type of the categories (the first mandatory, each 50%) and a period of it.</summary>
        private static (int Type, int Period) EvaluationType(params int[] categories)
        {
            var type = Sql("INSERT INTO EvaluationType (Name, Arabic_Name, IsRepeated) VALUES (@name, @name, 0); SELECT CAST(SCOPE_IDENTITY() AS int)", new { name = "Type " + Run });
            foreach (var category in categories)
                Sql("INSERT INTO EvaluationTypeCategory (EvaluationTypeCode, AppraisalCategoryCode, Percentage, IsMandatory) VALUES (@type, @category, 50, @mandatory)",
                    new { type, category, mandatory = category == categories[0] });
            var period = Sql("INSERT INTO EvaluationPeriod (EvaluationTypeCode, Name, Arabic_Name, PeriodFromDate, PeriodToDate, IsClosed) VALUES (@type, 'P', 'P', '2026-01-01', '2026-12-31', 0); " +
                "SELECT CAST(SCOPE_IDENTITY() AS int)", new { type });
            return (type, period);
        }

        /// <summary>An employee's evaluation in the department with one category (actual 8 of 10, 40% of its 50% share) and, when given, an item.</summary>
        private static (int Evaluation, int Category) Evaluation((int Type, int Period) type, int category, string department, bool withItem)
        {
            var evaluation = Sql("INSERT INTO EmployeeEvaluation (EvaluationTypeCode, EvaluationPeriodCode, EmployeeCode, EmployeeEvaluationStatusCode, DepartmentCode) " +
                "VALUES (@Type, @Period, 1, 1, @department); SELECT CAST(SCOPE_IDENTITY() AS int)", new { type.Type, type.Period, department });
            var evaluationCategory = Sql("INSERT INTO EmployeeEvaluationCategory (EmployeeEvaluationCode, AppraisalCategoryCode, EmployeeCode, ActualValue, TargetValue, ActualPercentage, TargetPercentage) " +
                "VALUES (@evaluation, @category, 1, 8, 10, 40, 50); SELECT CAST(SCOPE_IDENTITY() AS int)", new { evaluation, category });
            if (withItem)
                Sql("INSERT INTO EmployeeEvaluationItem (EmployeeEvaluationCode, EmployeeEvaluationCategoryCode, AppraisalElementCode, ActualValue, TargetValue) VALUES (@evaluation, @evaluationCategory, 1, 8, 10)",
                    new { evaluation, evaluationCategory });
            return (evaluation, evaluationCategory);
        }

        private static AppraisalElementModel Element(string name, int category, decimal weight, int sortNumber) => new AppraisalElementModel
        {
            Name = name, Arabic_Name = name, ElementTypeCode = 1, TargetValue = 10, ForAllCompany = true,
            AppraisalElementCategories = new List<AppraisalElementCategoryModel>
            {
                new AppraisalElementCategoryModel { AppraisalCategoryCode = category, ElementWeight = weight, SortNumber = sortNumber, IsSelected = true }
            }
        };

        private static AppraisalElementController Elements() => Open(new AppraisalElementController(new AppraisalElementAppService(), new AppraisalCategoryAppService(),
            new EvaluationTypeElementCategoryAppService(), new EvaluationTypeEmployeeElementAppService()));

        [Fact]
        public void AppraisalElementsAreSavedListedAndDeletedWithTheirCategories()
        {
            var category = Category("Element category " + Run, true);
            Assert.Equal(true, Field(Elements().Save(Element("Element " + Run, category, 60, 1)), "success"));

            var saved = Assert.Single(Rows<AppraisalElementModel>(Elements().AppraisalElement_Read(All, new AppraisalElementSearch { SrchQuickSearch = "Element " + Run })));
            var edited = new AppraisalElementAppService().GetById(saved.AppraisalElementCode.Value);
            Assert.Equal(60m, Assert.Single(edited.AppraisalElementCategories).ElementWeight);
            var categories = Rows<AppraisalElementCategoryModel>(Elements().AppraisalElementCategories_Read(All, 1, saved.AppraisalElementCode));
            Assert.True(categories.Single(c => c.AppraisalCategoryCode == category).IsSelected);

            Assert.Equal(true, Field(Elements().Delete(saved.AppraisalElementCode.Value), "success"));
            Assert.Empty(Rows<AppraisalElementModel>(Elements().AppraisalElement_Read(All, new AppraisalElementSearch { SrchQuickSearch = "Element " + Run })));
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM AppraisalElementCategory WHERE AppraisalElementCode = @code", new { code = saved.AppraisalElementCode }));
        }

        [Fact]
        public void AnElementTakingACategorysSortNumberOrWeightingItAbove100IsRefused()
        {
            var category = Category("Limits " + Run, true);
            Assert.Equal(true, Field(Elements().Save(Element("First " + Run, category, 60, 1)), "success"));

            Assert.Equal(false, Field(Elements().Save(Element("Same sort " + Run, category, 10, 1)), "success"));
            Assert.Equal(false, Field(Elements().Save(Element("Too heavy " + Run, category, 50, 2)), "success"));
            Assert.Equal(true, Field(Elements().Save(Element("Fits " + Run, category, 40, 2)), "success"));
            Assert.Equal(2, Sql("SELECT COUNT(1) FROM AppraisalElementCategory WHERE AppraisalCategoryCode = @category", new { category }));
        }

        [Fact]
        public void ADepartmentsOwnCategoriesAreSavedAndPushedToItsEvaluations()
        {
            var kpi = Category("KPI " + Run);
            var skills = Category("Skills " + Run);
            var type = EvaluationType(kpi, skills);
            var department = "D" + Run;
            var evaluation = Evaluation(type, kpi, department, true);
            var search = new DepartmentEvaluationSearch { SrchEvaluationTypeCode = type.Type, SrchEvaluationPeriod = type.Period, SrchDepartmentCode = department };
            Func<AppraisalCategoryDepartmentController> screen = () => Open(new AppraisalCategoryDepartmentController(new DepartmentEvaluationAppService(),
                new EvaluationTypeAppService(), new AppraisalCategoryAppService(), new EmployeeEvaluationAppService()));

            Assert.Equal(true, Field(screen().Save(new List<DepartmentEvaluationCategoryModel>
            {
                new DepartmentEvaluationCategoryModel { AppraisalCategoryCode = kpi, IsMandatory = true, Percentage = 70 }
            }, search), "isOk"));

            var rows = Rows<EvaluationTypeCategoryModel>(screen().CategoryDepartment_Read(All, search));
            Assert.Equal(70m, rows.Single(r => r.AppraisalCategoryCode == kpi).Percentage);
            Assert.False(rows.Single(r => r.AppraisalCategoryCode == skills).IsSelected);
            Assert.Equal(70m, Sql("SELECT CAST(TargetPercentage AS int) FROM EmployeeEvaluationCategory WHERE EmployeeEvaluationCategoryCode = @code", new { code = evaluation.Category }));

            // The department leaves out the type's mandatory category: its categories no longer match the type's.
            var saved = new DepartmentEvaluationAppService().GetDepartmentEvaluationType(search).DepartmentEvaluationCode.Value;
            Assert.Equal(true, Field(screen().Save(new List<DepartmentEvaluationCategoryModel>
            {
                new DepartmentEvaluationCategoryModel { DepartmentEvaluationCode = saved, AppraisalCategoryCode = skills, Percentage = 100 }
            }, search), "isOk"));
            Assert.Equal(false, Assert.IsType<JsonResult>(screen().CheckMatchingCategoires(search)).Data);
            Assert.Equal(0, Sql("SELECT CAST(TargetPercentage AS int) FROM EmployeeEvaluationCategory WHERE EmployeeEvaluationCategoryCode = @code", new { code = evaluation.Category }));
        }

        [Fact]
        public void EvaluationsAreOpenedAgainAndClosedWithTheirResultOnlyOnceEvaluated()
        {
            var kpi = Category("Status " + Run);
            var type = EvaluationType(kpi);
            var department = "S" + Run;
            var evaluated = Evaluation(type, kpi, department, true).Evaluation;
            var notEvaluated = Evaluation(type, kpi, department, false).Evaluation;
            Func<EmployeeEvaluationStatusController> screen = () => Open(new EmployeeEvaluationStatusController(new EmployeeEvaluationAppService()));

            var listed = Rows<EmployeeEvaluationModel>(screen().EmployeeEvaluation_Read(All, true, type.Type, type.Period, false, null, department, null, null));
            Assert.Equal(new[] { evaluated, notEvaluated }.OrderBy(c => c), listed.Select(e => e.EmployeeEvaluationCode.Value).OrderBy(c => c));

            Assert.Equal(false, Field(screen().Save(new List<int> { evaluated, notEvaluated }), "Result"));
            Assert.Equal(true, Field(screen().Save(new List<int> { evaluated }), "Result"));
            Assert.Equal(1, new EmployeeEvaluationAppService().GetById(evaluated).Status);

            var block = new List<Domain.Appraisal.DomainModels.EmployeeEvaluation> { new Domain.Appraisal.DomainModels.EmployeeEvaluation { EmployeeEvaluationCode = notEvaluated, BlockEvaluate = true } };
            Assert.Equal(false, Field(screen().Calculation(block, type.Type, type.Period), "Result"));
            block[0].EmployeeEvaluationCode = evaluated;
            Assert.Equal(true, Field(screen().Calculation(block, type.Type, type.Period), "Result"));

            var closed = new EmployeeEvaluationAppService().GetById(evaluated);
            Assert.Equal(0, closed.Status);
            Assert.True(closed.BlockEvaluate);
            Assert.Equal(40m, closed.Percentage);
            Assert.Equal(4, closed.EmployeeEvaluationStatusCode);
            Assert.Equal(new[] { notEvaluated }, Rows<EmployeeEvaluationModel>(screen().EmployeeEvaluation_Read(All, true, type.Type, type.Period, false, null, department, null, null))
                .Select(e => e.EmployeeEvaluationCode.Value));
        }

        [Fact]
        public void AnEvaluationsCategoryDetailsAreShownOnlyToAUserOfTheEvaluationStatusScreen()
        {
            var kpi = Category("Details " + Run);
            var evaluation = Evaluation(EvaluationType(kpi), kpi, "C" + Run, false).Evaluation;
            Func<List<int>, EmployeeEvaluationStatusController> screen = privileges => Open(new EmployeeEvaluationStatusController(new EmployeeEvaluationAppService()), privileges);

            var shown = Assert.IsType<ViewResult>(screen(null).CategoryDetails(evaluation, 1));
            Assert.Contains(Assert.IsType<List<EmployeeEvaluationCategoryModel>>(shown.Model), c => c.AppraisalCategoryCode == kpi);

            // the screen's own link, opened by a user without the screen's view privilege (10038)
            var refused = Assert.IsType<ViewResult>(screen(new List<int>()).CategoryDetails(evaluation, 1));
            Assert.Equal("Security/UnAuthorized", refused.ViewName);
            Assert.Null(refused.Model);
        }

        private static EvaluationTypeController Types() => Open(new EvaluationTypeController(new EvaluationTypeAppService(), new AppraisalCategoryAppService(),
            new DepartmentEvaluationAppService(), new EmployeeEvaluationAppService(), new EmployeePrivilegeAppService(), new AttendancePointSetupAppService()));

        [Fact]
        public void EvaluationTypesAreSavedWithTheirCategoriesAndSetupCopiedAndKeptOnceUsed()
        {
            var kpi = Category("Type KPI " + Run);
            var model = new EvaluationTypeModel
            {
                Name = "Evaluation " + Run, Arabic_Name = "تقييم " + Run, EvaluationDepartments = new List<string> { "1", "2" },
                EvaluationTypeSetup = new EvaluationTypeSetupModel { SubordinatesPercentage = 10, MinPercentageStaffEvalBySameDepartment = 2 },
                EvaluationTypeCategories = new List<EvaluationTypeCategoryModel> { new EvaluationTypeCategoryModel { AppraisalCategoryCode = kpi, Percentage = 100, IsMandatory = true, IsSelected = true } }
            };
            Assert.Equal(true, Field(Types().Save(model), "success"));
            var code = Assert.Single(Rows<EvaluationTypeModel>(Types().EvaluationType_Read(All, new QuickSearchModel { SrchQuickSearch = "Evaluation " + Run }, null))).EvaluationTypeCode.Value;

            var saved = new EvaluationTypeAppService().GetById(code);
            Assert.Equal("1,2", saved.DepartmentCodes);
            Assert.Equal(2, saved.EvaluationTypeSetup.MinPercentageStaffEvalBySameDepartment);
            var category = Rows<EvaluationTypeCategoryModel>(Types().EvaluationTypeCategories_Read(All, code)).Single(c => c.AppraisalCategoryCode == kpi);
            Assert.True(category.IsSelected && category.IsMandatory);
            Assert.Equal(100m, category.Percentage);

            // Another type of the same name is refused.
            Assert.Equal(false, Field(Types().Save(new EvaluationTypeModel { Name = "Evaluation " + Run, Arabic_Name = "x" }), "success"));

            Sql("INSERT INTO EvaluationPeriod (EvaluationTypeCode, Name, Arabic_Name, PeriodFromDate, PeriodToDate, IsClosed) VALUES (@code, 'P', 'P', '2026-01-01', '2026-12-31', 0)", new { code });
            Assert.Equal(true, Field(Types().CopyEvaluationType(code, 2031), "success"));
            var copy = Sql("SELECT EvaluationTypeCode FROM EvaluationType WHERE Name = @name", new { name = "Evaluation " + Run + " 2031" });
            Assert.Equal(2031, Sql("SELECT YEAR(PeriodFromDate) FROM EvaluationPeriod WHERE EvaluationTypeCode = @copy", new { copy }));
            Assert.Equal(kpi, Sql("SELECT AppraisalCategoryCode FROM EvaluationTypeCategory WHERE EvaluationTypeCode = @copy", new { copy }));

            Evaluation((code, Sql("SELECT EvaluationPeriodCode FROM EvaluationPeriod WHERE EvaluationTypeCode = @code", new { code })), kpi, "T" + Run, false);
            Assert.Equal(false, Field(Types().Delete(code), "success"));
            Assert.Equal(true, Field(Types().Delete(copy), "success"));
        }
    }
}
