using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    public partial interface IEvaluationTypeAppService
    {
        PagingResult<EvaluationTypeModel> GetAll(QuickSearchModel search, int? evaluationTypeYear, PagingRequest paging);
        EvaluationTypeModel GetEntityLog(int id);
        int Save(EvaluationTypeModel model);
        int Remove(int id);
        List<int> GetEvaluationTypeEmployees(int? evaluationTypeCode);
        EvaluationPeriodModel GetEvaluationPeriodByTypeCode(int evaluationTypeCode);
        List<EvaluationTypeAllowedEvaluateModel> GetEmployeeAllowedEvaluateAndSupervisor(int evaluationTypeCode, int appraisalCategoryCode);
        IList<EvaluationTypeAllowedEvaluateModel> GetEmployeeAllowedEvaluate(int evaluationTypeCode, int appraisalCategoryCode, bool isSupervisor);
        int SaveEmployeeAllowedEvaluate(List<EvaluationTypeAllowedEvaluateModel> employees);
        EvaluationTypeAllowedEvaluateModel GetEvaluationTypeAllowedEvaluate(int employeeCode, int evaluationTypeCode, int appraisalCategoryCode, bool isSupervisor);
        int RemoveAllowedEmployeeEvaluation(int employeeCode, int evaluationTypeCode, int appraisalCategoryCode, bool isSupervisor);
        int SaveEvaluationTypeCategoryElement(List<EvaluationTypeCategoryElementModel> elements);
        IList<EvaluationTypeCategoryElementModel> GetEvaluationTypeCategoryElements(int evaluationTypeCode, int appraisalCategoryCode);
        List<EvaluationRepeatDatesModel> GetEvaluationRepeatDates(int evaluationTypeCode, int dateType);
        int CopyEvaluationType(int evaluationTypeCode, int year, int userCode);
        List<EvaluationTypeModel> GetEvaluationPeriodFinished();
        List<EvaluationTypeModel> GetEvaluationTypeWithYear();
        List<EvaluationTypeModel> GetEvaluationTypes();
        List<EvaluationTypeModel> GetOpenedEvaluationType();
        List<EvaluationTypeModel> GetEvaluationTypesForEvaluatedEmployee(int employeeCode);
        List<EvaluationTypeModel> GetEvaluationTypeHaveAttendance();
        List<EvaluationTypeModel> GetEvaluationTypesByEmployeeCode(int employeeCode);
        List<int> GetSepecificEvaluationTypeIdz(string departmentCode, int year);
        List<int> GetEvaluationTypNotSpecificEmployees(string departmentCode, int year, string connectionString);
        List<EvaluationTypeModel> GetEvaluationTypeByIdz(List<int> evaluationTypeCodes);
        int GetMinOptional(int evaluationTypeCode);
        List<EvaluationTypeCategoryModel> GetEvaluationTypePresidentCategories(int evaluationTypeCode, Languages language);
    }

    /// <summary>
    /// The evaluation type's own screen: the type with its categories (EvaluationTypeCategory), setup
    /// (EvaluationTypeSetup), named employees (EvaluationTypeEmployee), the employees allowed to evaluate
    /// (EvaluationTypeAllowedEvaluate) and the elements its categories are limited to (EvaluationTypeCategoryElement).
    /// A type's year is the year its first period starts in (else its own start).
    /// </summary>
    public partial class EvaluationTypeAppService
    {
        private const string TypeYear = "ISNULL((SELECT MIN(YEAR(p.PeriodFromDate)) FROM EvaluationPeriod p WHERE p.EvaluationTypeCode = [EvaluationType].EvaluationTypeCode), YEAR([EvaluationType].FromDate))";

        private static string Join<T>(IEnumerable<T> values) => values == null || !values.Any() ? null : string.Join(",", values);

        public PagingResult<EvaluationTypeModel> GetAll(QuickSearchModel search, int? evaluationTypeYear, PagingRequest paging) =>
            GetPage(AppBranchProperties.CurrentLanguage, paging, search?.SrchQuickSearch, evaluationTypeYear.HasValue ? TypeYear + " = @year" : null, new DynamicParameters(new { year = evaluationTypeYear }));

        public EvaluationTypeModel GetEntityLog(int id)
        {
            var model = GetById(id);
            if (model != null)
            {
                model.EvaluationTypeCategories = GetEvaluationTypeCategories(id);
                model.EvaluationTypeEmployees = GetEvaluationTypeEmployees(id).Select(e => new EvaluationTypeEmployeeModel { EvaluationTypeCode = id, EmployeeCode = e, IsSelected = true }).ToList();
            }
            return model;
        }

        /// <summary>
        /// Adds or updates the type with its selected categories, its setup and its named employees: -1 when another
        /// type has the name; else the type's code (added) or rows (updated).
        /// </summary>
        public override int Save(EvaluationTypeModel model)
        {
            using (var connection = OpenConnection())
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationType WHERE (Name = @Name OR Arabic_Name = @Arabic_Name) AND EvaluationTypeCode <> @code",
                    new { model.Name, model.Arabic_Name, code = model.EvaluationTypeCode ?? 0 }) > 0)
                    return -1;
            }
            model.LocationCodes = Join(model.EvaluationLocations);
            model.DivisionCodes = Join(model.EvaluationDivisions);
            model.DepartmentCodes = Join(model.EvaluationDepartments);
            model.SectionCodes = Join(model.EvaluationSections);
            model.PositionCodes = Join(model.EvaluationPositions);
            model.LevelCodes = Join(model.EvaluationLevels);
            var result = base.Save(model);
            if (result <= 0)
                return result;
            var code = model.EvaluationTypeCode.GetValueOrDefault();
            var setup = model.EvaluationTypeSetup ?? new EvaluationTypeSetupModel();
            setup.EvaluationTypeCode = code;
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM EvaluationTypeCategory WHERE EvaluationTypeCode = @code", new { code }, transaction);
                    foreach (var category in (model.EvaluationTypeCategories ?? new List<EvaluationTypeCategoryModel>()).Where(c => c.IsSelected))
                    {
                        category.EvaluationTypeCode = code;
                        connection.Execute("INSERT INTO EvaluationTypeCategory (EvaluationTypeCode, AppraisalCategoryCode, Percentage, IsMandatory, WeightKPI, WeightCompetency, AttendancePointSetupCode, IgnoreHierarchyEvaluation) " +
                            "VALUES (@EvaluationTypeCode, @AppraisalCategoryCode, @Percentage, @IsMandatory, @WeightKPI, @WeightCompetency, @AttendancePointSetupCode, @IgnoreHierarchyEvaluation)", category, transaction);
                    }
                    connection.Execute("DELETE FROM EvaluationTypeSetup WHERE EvaluationTypeCode = @code", new { code }, transaction);
                    connection.Execute("INSERT INTO EvaluationTypeSetup (EvaluationTypeCode, SubordinatesPercentage, ColleaguesOfSameDepartmentPercentage, ColleaguesOfOtherDepartmentPercentage, " +
                        "MinStaffEvalBySameDepartmentType, MinPercentageStaffEvalBySameDepartment, MinStaffEvalByOtherDepartmentType, MinPercentageStaffEvalByOtherDepartment, MaxEvalFromOtherDepartmentType, " +
                        "MaxEvalFromOtherDepartment, PlacementGradesMinStaffEvalByOtherDepartment, PlacementGradesMinStaffEvalInSameDepartment, NotAllowedEvaluateSameEmployeesPreviouslyEvaluated, " +
                        "NotAllowedEvaluateSameEmployeeWhoEvaluatedYou) VALUES (@EvaluationTypeCode, @SubordinatesPercentage, @ColleaguesOfSameDepartmentPercentage, @ColleaguesOfOtherDepartmentPercentage, " +
                        "@MinStaffEvalBySameDepartmentType, @MinPercentageStaffEvalBySameDepartment, @MinStaffEvalByOtherDepartmentType, @MinPercentageStaffEvalByOtherDepartment, @MaxEvalFromOtherDepartmentType, " +
                        "@MaxEvalFromOtherDepartment, @PlacementGradesMinStaffEvalByOtherDepartment, @PlacementGradesMinStaffEvalInSameDepartment, @NotAllowedEvaluateSameEmployeesPreviouslyEvaluated, " +
                        "@NotAllowedEvaluateSameEmployeeWhoEvaluatedYou)", setup, transaction);
                    if (model.EvaluationTypeEmployees != null && model.EvaluationTypeEmployees.Any())
                    {
                        connection.Execute("DELETE FROM EvaluationTypeEmployee WHERE EvaluationTypeCode = @code", new { code }, transaction);
                        foreach (var employee in model.EvaluationTypeEmployees.Where(e => e.IsSelected).Select(e => e.EmployeeCode).Distinct())
                            connection.Execute("INSERT INTO EvaluationTypeEmployee (EvaluationTypeCode, EmployeeCode) VALUES (@code, @employee)", new { code, employee }, transaction);
                    }
                    transaction.Commit();
                }
            }
            return result;
        }

        /// <summary>Deletes the type with its periods and set-up: -1 when an evaluation was made in it; else the type rows deleted.</summary>
        public override int Remove(int id)
        {
            using (var connection = OpenConnection())
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeeEvaluation WHERE EvaluationTypeCode = @id", new { id }) > 0)
                    return -1;
                connection.Execute("DELETE FROM EvaluationPeriodMonth WHERE EvaluationPeriodCode IN (SELECT EvaluationPeriodCode FROM EvaluationPeriod WHERE EvaluationTypeCode = @id)", new { id });
                foreach (var table in new[] { "EvaluationPeriod", "EvaluationTypeCategory", "EvaluationTypeSetup", "EvaluationTypeEmployee", "EvaluationTypeAllowedEvaluate", "EvaluationTypeCategoryElement" })
                    connection.Execute("DELETE FROM " + table + " WHERE EvaluationTypeCode = @id", new { id });
            }
            return base.Remove(id);
        }

        public List<int> GetEvaluationTypeEmployees(int? evaluationTypeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT EmployeeCode FROM EvaluationTypeEmployee WHERE EvaluationTypeCode = @evaluationTypeCode", new { evaluationTypeCode }).ToList();
            }
        }

        /// <summary>The type's latest period with its months; null when it has none.</summary>
        public EvaluationPeriodModel GetEvaluationPeriodByTypeCode(int evaluationTypeCode)
        {
            using (var connection = OpenConnection())
            {
                var code = connection.ExecuteScalar<int?>("SELECT MAX(EvaluationPeriodCode) FROM EvaluationPeriod WHERE EvaluationTypeCode = @evaluationTypeCode", new { evaluationTypeCode });
                return code.HasValue ? GetEvaluationPeriodById(code.Value) : null;
            }
        }

        private List<EvaluationTypeAllowedEvaluateModel> AllowedEvaluate(string where, object parameters)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeAllowedEvaluateModel>("SELECT EvaluationTypeAllowedEvaluateCode, EvaluationTypeCode, AppraisalCategoryCode, EmployeeCode, ISNULL(IsSupervisor, 0) AS IsSupervisor " +
                    "FROM EvaluationTypeAllowedEvaluate WHERE " + where + " ORDER BY EmployeeCode", parameters).ToList();
            }
        }

        public List<EvaluationTypeAllowedEvaluateModel> GetEmployeeAllowedEvaluateAndSupervisor(int evaluationTypeCode, int appraisalCategoryCode) =>
            AllowedEvaluate("EvaluationTypeCode = @evaluationTypeCode AND AppraisalCategoryCode = @appraisalCategoryCode", new { evaluationTypeCode, appraisalCategoryCode });

        public IList<EvaluationTypeAllowedEvaluateModel> GetEmployeeAllowedEvaluate(int evaluationTypeCode, int appraisalCategoryCode, bool isSupervisor) =>
            AllowedEvaluate("EvaluationTypeCode = @evaluationTypeCode AND AppraisalCategoryCode = @appraisalCategoryCode AND ISNULL(IsSupervisor, 0) = @isSupervisor",
                new { evaluationTypeCode, appraisalCategoryCode, isSupervisor });

        public EvaluationTypeAllowedEvaluateModel GetEvaluationTypeAllowedEvaluate(int employeeCode, int evaluationTypeCode, int appraisalCategoryCode, bool isSupervisor) =>
            AllowedEvaluate("EmployeeCode = @employeeCode AND EvaluationTypeCode = @evaluationTypeCode AND AppraisalCategoryCode = @appraisalCategoryCode AND ISNULL(IsSupervisor, 0) = @isSupervisor",
                new { employeeCode, evaluationTypeCode, appraisalCategoryCode, isSupervisor }).FirstOrDefault();

        /// <summary>Adds the employees not allowed yet; the rows added.</summary>
        public int SaveEmployeeAllowedEvaluate(List<EvaluationTypeAllowedEvaluateModel> employees)
        {
            var rows = 0;
            using (var connection = OpenConnection())
            {
                foreach (var e in employees ?? new List<EvaluationTypeAllowedEvaluateModel>())
                    rows += connection.Execute("INSERT INTO EvaluationTypeAllowedEvaluate (EvaluationTypeCode, AppraisalCategoryCode, EmployeeCode, IsSupervisor) SELECT @EvaluationTypeCode, @AppraisalCategoryCode, @EmployeeCode, @IsSupervisor " +
                        "WHERE NOT EXISTS (SELECT 1 FROM EvaluationTypeAllowedEvaluate WHERE EvaluationTypeCode = @EvaluationTypeCode AND AppraisalCategoryCode = @AppraisalCategoryCode " +
                        "AND EmployeeCode = @EmployeeCode AND ISNULL(IsSupervisor, 0) = @IsSupervisor)", e);
            }
            return rows;
        }

        public int RemoveAllowedEmployeeEvaluation(int employeeCode, int evaluationTypeCode, int appraisalCategoryCode, bool isSupervisor)
        {
            using (var connection = OpenConnection())
            {
                return connection.Execute("DELETE FROM EvaluationTypeAllowedEvaluate WHERE EmployeeCode = @employeeCode AND EvaluationTypeCode = @evaluationTypeCode " +
                    "AND AppraisalCategoryCode = @appraisalCategoryCode AND ISNULL(IsSupervisor, 0) = @isSupervisor", new { employeeCode, evaluationTypeCode, appraisalCategoryCode, isSupervisor });
            }
        }

        /// <summary>Replaces the elements the type's category (of the list's rows) is limited to with the selected ones; the rows written (at least 1 when the limit was only lifted).</summary>
        public int SaveEvaluationTypeCategoryElement(List<EvaluationTypeCategoryElementModel> elements)
        {
            if (elements == null || elements.Count == 0)
                return 0;
            var first = elements[0];
            using (var connection = OpenConnection())
            {
                var rows = connection.Execute("DELETE FROM EvaluationTypeCategoryElement WHERE EvaluationTypeCode = @EvaluationTypeCode AND AppraisalCategoryCode = @AppraisalCategoryCode", first);
                var added = 0;
                foreach (var e in elements.Where(e => e.IsSelected))
                    added += connection.Execute("INSERT INTO EvaluationTypeCategoryElement (EvaluationTypeCode, AppraisalCategoryCode, AppraisalElementCode) VALUES (@EvaluationTypeCode, @AppraisalCategoryCode, @AppraisalElementCode)", e);
                return Math.Max(added, Math.Min(rows, 1));
            }
        }

        /// <summary>Every element of the category, marked selected when the type's category is limited to it.</summary>
        public IList<EvaluationTypeCategoryElementModel> GetEvaluationTypeCategoryElements(int evaluationTypeCode, int appraisalCategoryCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeCategoryElementModel>("SELECT x.EvaluationTypeCategoryElementCode, @evaluationTypeCode AS EvaluationTypeCode, c.AppraisalCategoryCode, c.AppraisalElementCode, " +
                    (AppBranchProperties.CurrentLanguage == Languages.Arabic ? "e.Arabic_Name" : "e.Name") + " AS AppraisalElementName, " +
                    "CAST(CASE WHEN x.EvaluationTypeCategoryElementCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected FROM AppraisalElementCategory c " +
                    "INNER JOIN AppraisalElement e ON e.AppraisalElementCode = c.AppraisalElementCode LEFT JOIN EvaluationTypeCategoryElement x ON x.EvaluationTypeCode = @evaluationTypeCode " +
                    "AND x.AppraisalCategoryCode = c.AppraisalCategoryCode AND x.AppraisalElementCode = c.AppraisalElementCode WHERE c.AppraisalCategoryCode = @appraisalCategoryCode ORDER BY c.SortNumber, c.AppraisalElementCode",
                    new { evaluationTypeCode, appraisalCategoryCode }).ToList();
            }
        }

        /// <summary>
        /// A repeated type's evaluations: every RepeatedEachMonth months from its start (its first period's start) to its
        /// end (its last period's end); dateType 2 counts them from the end backwards.
        /// </summary>
        public List<EvaluationRepeatDatesModel> GetEvaluationRepeatDates(int evaluationTypeCode, int dateType)
        {
            var type = GetById(evaluationTypeCode);
            var periods = GetEvaluationPeriod(evaluationTypeCode, AppBranchProperties.CurrentLanguage, null);
            var from = periods.Select(p => p.PeriodFromDate).Where(d => d.HasValue).DefaultIfEmpty(type?.FromDate).Min();
            var to = periods.Select(p => p.PeriodToDate).Where(d => d.HasValue).DefaultIfEmpty(type?.ToDate).Max();
            var result = new List<EvaluationRepeatDatesModel>();
            var months = type?.RepeatedEachMonth ?? 0;
            if (type == null || !type.IsRepeated || months <= 0 || from == null || to == null)
                return result;
            for (var start = from.Value; start <= to.Value; start = start.AddMonths(months))
                result.Add(new EvaluationRepeatDatesModel { Number = result.Count + 1, FromDate = start, ToDate = start.AddMonths(months).AddDays(-1) > to.Value ? to.Value : start.AddMonths(months).AddDays(-1) });
            if (dateType == 2)
                result.Reverse();
            return result;
        }

        /// <summary>
        /// Copies the type to the year: its name with the year, its categories, setup, named employees, allowed
        /// evaluators, category elements and its periods moved to the year; the new type's code, -1 when the name is taken.
        /// </summary>
        public int CopyEvaluationType(int evaluationTypeCode, int year, int userCode)
        {
            var source = GetEntityLog(evaluationTypeCode);
            if (source == null)
                return 0;
            var periods = GetEvaluationPeriod(evaluationTypeCode, AppBranchProperties.CurrentLanguage, null);
            var firstYear = periods.Select(p => p.PeriodFromDate?.Year).Where(y => y.HasValue).DefaultIfEmpty(source.FromDate?.Year ?? year).Min().Value;
            var shift = year - firstYear;
            source.EvaluationTypeCode = null;
            source.Name = source.Name + " " + year;
            source.Arabic_Name = source.Arabic_Name + " " + year;
            source.FromDate = source.FromDate?.AddYears(shift);
            source.ToDate = source.ToDate?.AddYears(shift);
            source.CreatedBy = userCode;
            source.CreationDate = DateTime.Now;
            source.EvaluationLocations = source.LocationCodes?.Split(',').Select(int.Parse).ToList();
            source.EvaluationDivisions = source.DivisionCodes?.Split(',').ToList();
            source.EvaluationDepartments = source.DepartmentCodes?.Split(',').ToList();
            source.EvaluationSections = source.SectionCodes?.Split(',').ToList();
            source.EvaluationPositions = source.PositionCodes?.Split(',').ToList();
            source.EvaluationLevels = source.LevelCodes?.Split(',').Select(int.Parse).ToList();
            var code = Save(source);
            if (code <= 0)
                return code;
            using (var connection = OpenConnection())
            {
                connection.Execute("INSERT INTO EvaluationTypeAllowedEvaluate (EvaluationTypeCode, AppraisalCategoryCode, EmployeeCode, IsSupervisor) " +
                    "SELECT @code, AppraisalCategoryCode, EmployeeCode, IsSupervisor FROM EvaluationTypeAllowedEvaluate WHERE EvaluationTypeCode = @evaluationTypeCode", new { code, evaluationTypeCode });
                connection.Execute("INSERT INTO EvaluationTypeCategoryElement (EvaluationTypeCode, AppraisalCategoryCode, AppraisalElementCode) " +
                    "SELECT @code, AppraisalCategoryCode, AppraisalElementCode FROM EvaluationTypeCategoryElement WHERE EvaluationTypeCode = @evaluationTypeCode", new { code, evaluationTypeCode });
            }
            foreach (var period in periods)
            {
                var months = GetEvaluationPeriodById(period.EvaluationPeriodCode.Value).EvaluationPeriodMonths ?? new List<EvaluationPeriodMonthModel>();
                SaveEvaluationPeriod(new EvaluationPeriodModel
                {
                    EvaluationTypeCode = code, Name = period.Name, Arabic_Name = period.Arabic_Name, PeriodFromDate = period.PeriodFromDate?.AddYears(shift), PeriodToDate = period.PeriodToDate?.AddYears(shift),
                    IsClosed = false, CreatedBy = userCode, CreationDate = DateTime.Now,
                    EvaluationPeriodMonths = months.Select(m => new EvaluationPeriodMonthModel { Year = m.Year + shift, Month = m.Month }).ToList()
                });
            }
            return code;
        }

        private List<EvaluationTypeModel> Types(string where = null, object parameters = null) => GetList(where, parameters);

        /// <summary>The types with a period that has ended.</summary>
        public List<EvaluationTypeModel> GetEvaluationPeriodFinished() =>
            Types("EXISTS (SELECT 1 FROM EvaluationPeriod p WHERE p.EvaluationTypeCode = [EvaluationType].EvaluationTypeCode AND p.PeriodToDate < GETDATE())");

        /// <summary>The types, each named with its year.</summary>
        public List<EvaluationTypeModel> GetEvaluationTypeWithYear()
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<EvaluationTypeModel>("SELECT EvaluationTypeCode, Name, Arabic_Name, " + (AppBranchProperties.CurrentLanguage == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " + ISNULL(' - ' + CAST(" + TypeYear + " AS nvarchar(10)), '') AS DisplayName FROM EvaluationType ORDER BY EvaluationTypeCode").ToList();
            }
        }

        public List<EvaluationTypeModel> GetEvaluationTypes() => Types();

        /// <summary>The types with a period not closed.</summary>
        public List<EvaluationTypeModel> GetOpenedEvaluationType() =>
            Types("EXISTS (SELECT 1 FROM EvaluationPeriod p WHERE p.EvaluationTypeCode = [EvaluationType].EvaluationTypeCode AND ISNULL(p.IsClosed, 0) = 0)");

        public List<EvaluationTypeModel> GetEvaluationTypesForEvaluatedEmployee(int employeeCode) =>
            Types("EXISTS (SELECT 1 FROM EmployeeEvaluation v WHERE v.EvaluationTypeCode = [EvaluationType].EvaluationTypeCode AND v.EmployeeCode = @employeeCode)", new { employeeCode });

        public List<EvaluationTypeModel> GetEvaluationTypeHaveAttendance() => Types("AttendancePointSetupCode IS NOT NULL");

        /// <summary>The types that name the employee, and those that name no one.</summary>
        public List<EvaluationTypeModel> GetEvaluationTypesByEmployeeCode(int employeeCode) =>
            Types("(EXISTS (SELECT 1 FROM EvaluationTypeEmployee x WHERE x.EvaluationTypeCode = [EvaluationType].EvaluationTypeCode AND x.EmployeeCode = @employeeCode) " +
                "OR NOT EXISTS (SELECT 1 FROM EvaluationTypeEmployee x WHERE x.EvaluationTypeCode = [EvaluationType].EvaluationTypeCode))", new { employeeCode });

        /// <summary>The types of the year that name an employee of the department.</summary>
        public List<int> GetSepecificEvaluationTypeIdz(string departmentCode, int year) =>
            Types("EXISTS (SELECT 1 FROM EvaluationTypeEmployee x INNER JOIN Employee e ON e.EmployeeCode = x.EmployeeCode WHERE x.EvaluationTypeCode = [EvaluationType].EvaluationTypeCode " +
                "AND e.DepartmentCode = @departmentCode) AND " + TypeYear + " = @year", new { departmentCode, year }).Select(t => t.EvaluationTypeCode.Value).ToList();

        /// <summary>The types of the year that name no one and are for the department (or for no particular departments).</summary>
        public List<int> GetEvaluationTypNotSpecificEmployees(string departmentCode, int year, string connectionString) =>
            Types("NOT EXISTS (SELECT 1 FROM EvaluationTypeEmployee x WHERE x.EvaluationTypeCode = [EvaluationType].EvaluationTypeCode) AND (ISNULL(DepartmentCodes, '') = '' " +
                "OR ',' + DepartmentCodes + ',' LIKE '%,' + @departmentCode + ',%') AND " + TypeYear + " = @year", new { departmentCode, year }).Select(t => t.EvaluationTypeCode.Value).ToList();

        public List<EvaluationTypeModel> GetEvaluationTypeByIdz(List<int> evaluationTypeCodes) =>
            evaluationTypeCodes == null || evaluationTypeCodes.Count == 0 ? new List<EvaluationTypeModel>() : Types("EvaluationTypeCode IN @evaluationTypeCodes", new { evaluationTypeCodes });

        /// <summary>The type's optional (not mandatory) categories: at least one of them is to be evaluated when there are any.</summary>
        public int GetMinOptional(int evaluationTypeCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EvaluationTypeCategory WHERE EvaluationTypeCode = @evaluationTypeCode AND ISNULL(IsMandatory, 0) = 0", new { evaluationTypeCode }) > 0 ? 1 : 0;
            }
        }

        /// <summary>The type's categories evaluated by presidents (the managers' categories).</summary>
        public List<EvaluationTypeCategoryModel> GetEvaluationTypePresidentCategories(int evaluationTypeCode, Languages language)
        {
            var managers = new AppraisalCategoryAppService().GetAppraisalCategoriesForManagers().Select(c => c.AppraisalCategoryCode.GetValueOrDefault()).ToList();
            return GetEvaluationTypeCategories(evaluationTypeCode, language).Where(c => managers.Contains(c.AppraisalCategoryCode)).ToList();
        }
    }
}
