using System.Collections.Generic;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    /// <summary>
    /// The appraisal elements (table AppraisalElement) with whom each is for: its categories with its weight and sort
    /// number in each (AppraisalElementCategory), sections, levels with the level's wording, positions and employees
    /// (AppraisalElementSection, -Level, -Position, -Employee), saved with the element.
    /// </summary>
    public partial class AppraisalElementAppService : AppraisalTableService<AppraisalElementModel>, IAppraisalElementAppService
    {
        /// <summary>The most a category's element weights may add up to for one position, employee or the whole company.</summary>
        private const decimal MaxCategoryWeight = 100;

        public AppraisalElementAppService() : base("AppraisalElement", "AppraisalElementCode")
        {
        }

        /// <summary>
        /// One page of the elements the user may see: the company-wide ones, his own, those for no particular employee
        /// and those for one of his employees.
        /// </summary>
        public PagingResult<AppraisalElementModel> GetAppraisalElement(AppraisalElementSearch search, PagingRequest paging)
        {
            var parameters = new DynamicParameters(new { search.UserCode });
            var where = "(ISNULL(ForAllCompany, 0) = 1 OR CreatedBy = @UserCode OR NOT EXISTS (SELECT 1 FROM AppraisalElementEmployee x WHERE x.AppraisalElementCode = [AppraisalElement].AppraisalElementCode)";
            if (search.UserEmployees != null && search.UserEmployees.Any())
            {
                where += " OR EXISTS (SELECT 1 FROM AppraisalElementEmployee x WHERE x.AppraisalElementCode = [AppraisalElement].AppraisalElementCode AND x.EmployeeCode IN @UserEmployees)";
                parameters.Add("UserEmployees", search.UserEmployees);
            }
            return GetPage(AppBranchProperties.CurrentLanguage, paging, search.SrchQuickSearch, where + ")", parameters);
        }

        public override AppraisalElementModel GetById(int id)
        {
            var model = base.GetById(id);
            if (model != null)
            {
                model.AppraisalElementCategories = GetAppraisalElementCategoriesLst(id);
                model.AppraisalElementSections = GetAppraisalElementSections(id);
                model.AppraisalElementLevels = GetAppraisalElementLevels(id);
                using (var connection = OpenConnection())
                {
                    model.AppraisalElementPositions = connection.Query<AppraisalElementPositionModel>("SELECT AppraisalElementPositionCode, AppraisalElementCode, PositionCode, CAST(1 AS bit) AS IsSelected " +
                        "FROM AppraisalElementPosition WHERE AppraisalElementCode = @id", new { id }).ToList();
                    model.AppraisalElementEmployees = connection.Query<AppraisalElementEmployeeModel>("SELECT AppraisalElementEmployeeCode, AppraisalElementCode, EmployeeCode, CAST(1 AS bit) AS IsSelected " +
                        "FROM AppraisalElementEmployee WHERE AppraisalElementCode = @id", new { id }).ToList();
                }
            }
            return model;
        }

        public AppraisalElementModel GetEntityLog(int id) => GetById(id);

        /// <summary>Adds or updates the element and replaces whom it is for with the selected rows; the element's code, 0 when not saved.</summary>
        public override int Save(AppraisalElementModel model)
        {
            if (base.Save(model) <= 0)
                return 0;
            var code = model.AppraisalElementCode.GetValueOrDefault();
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var table in new[] { "AppraisalElementCategory", "AppraisalElementSection", "AppraisalElementLevel", "AppraisalElementPosition", "AppraisalElementEmployee" })
                        connection.Execute("DELETE FROM " + table + " WHERE AppraisalElementCode = @code", new { code }, transaction);
                    foreach (var c in (model.AppraisalElementCategories ?? new List<AppraisalElementCategoryModel>()).Where(c => c.IsSelected))
                        connection.Execute("INSERT INTO AppraisalElementCategory (AppraisalElementCode, AppraisalCategoryCode, ElementWeight, SortNumber) VALUES (@code, @AppraisalCategoryCode, @ElementWeight, @SortNumber)",
                            new { code, c.AppraisalCategoryCode, c.ElementWeight, c.SortNumber }, transaction);
                    foreach (var s in (model.AppraisalElementSections ?? new List<AppraisalElementSectionModel>()).Where(s => s.IsSelected))
                        connection.Execute("INSERT INTO AppraisalElementSection (AppraisalElementCode, SectionCode, ForAllPosition) VALUES (@code, @SectionCode, @ForAllPosition)",
                            new { code, s.SectionCode, s.ForAllPosition }, transaction);
                    foreach (var l in (model.AppraisalElementLevels ?? new List<AppraisalElementLevelModel>()).Where(l => l.IsSelected))
                        connection.Execute("INSERT INTO AppraisalElementLevel (AppraisalElementCode, LevelCode, DescriptionAr, DescriptionEn) VALUES (@code, @LevelCode, @DescriptionAr, @DescriptionEn)",
                            new { code, l.LevelCode, l.DescriptionAr, l.DescriptionEn }, transaction);
                    foreach (var p in (model.AppraisalElementPositions ?? new List<AppraisalElementPositionModel>()).Where(p => p.IsSelected))
                        connection.Execute("INSERT INTO AppraisalElementPosition (AppraisalElementCode, PositionCode) VALUES (@code, @PositionCode)", new { code, p.PositionCode }, transaction);
                    foreach (var e in (model.AppraisalElementEmployees ?? new List<AppraisalElementEmployeeModel>()).Where(e => e.IsSelected))
                        connection.Execute("INSERT INTO AppraisalElementEmployee (AppraisalElementCode, EmployeeCode) VALUES (@code, @EmployeeCode)", new { code, e.EmployeeCode }, transaction);
                    transaction.Commit();
                }
            }
            return code;
        }

        /// <summary>Deletes the element with whom it is for; the element rows deleted.</summary>
        public override int Remove(int id)
        {
            using (var connection = OpenConnection())
            {
                foreach (var table in new[] { "AppraisalElementCategory", "AppraisalElementSection", "AppraisalElementLevel", "AppraisalElementPosition", "AppraisalElementEmployee" })
                    connection.Execute("DELETE FROM " + table + " WHERE AppraisalElementCode = @id", new { id });
            }
            return base.Remove(id);
        }

        /// <summary>The elements of the category the user added himself (a manager's own elements).</summary>
        public int GetAppraisalElementCountByCategoryCode(int appraisalCategoryCode, int userCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AppraisalElementCategory c INNER JOIN AppraisalElement e ON e.AppraisalElementCode = c.AppraisalElementCode " +
                    "WHERE c.AppraisalCategoryCode = @appraisalCategoryCode AND e.CreatedBy = @userCode", new { appraisalCategoryCode, userCode });
            }
        }

        /// <summary>True when another element of the type has a chosen category's sort number in it; that category then comes out.</summary>
        public bool CheckDuplicateForSortNumber(List<AppraisalElementCategoryModel> categories, int elementTypeCode, out int appraisalCategoryCode)
        {
            appraisalCategoryCode = 0;
            using (var connection = OpenConnection())
            {
                foreach (var category in (categories ?? new List<AppraisalElementCategoryModel>()).Where(c => c.IsSelected && c.SortNumber.HasValue))
                {
                    if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AppraisalElementCategory c INNER JOIN AppraisalElement e ON e.AppraisalElementCode = c.AppraisalElementCode " +
                        "WHERE c.AppraisalCategoryCode = @AppraisalCategoryCode AND c.SortNumber = @SortNumber AND e.ElementTypeCode = @elementTypeCode AND c.AppraisalElementCode <> @AppraisalElementCode",
                        new { category.AppraisalCategoryCode, category.SortNumber, elementTypeCode, category.AppraisalElementCode }) > 0)
                    {
                        appraisalCategoryCode = category.AppraisalCategoryCode;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when, in a chosen category, the element's weight with the weights of the other elements for the same
        /// people goes above 100: the company-wide elements for a company-wide element, else (by the setting) the
        /// elements for each chosen position or each chosen employee (company-wide ones counted too). The category and
        /// the position or employee come out.
        /// </summary>
        public bool CheckExceedMaxElementWeight(AppraisalElementModel model, int elementWeightDependOn, out int appraisalCategoryCode, out string positionCode, out int employeeCode)
        {
            appraisalCategoryCode = 0;
            positionCode = "";
            employeeCode = 0;
            var elementCode = model.AppraisalElementCode.GetValueOrDefault();
            using (var connection = OpenConnection())
            {
                foreach (var category in (model.AppraisalElementCategories ?? new List<AppraisalElementCategoryModel>()).Where(c => c.IsSelected))
                {
                    var others = "SELECT ISNULL(SUM(c.ElementWeight), 0) FROM AppraisalElementCategory c INNER JOIN AppraisalElement e ON e.AppraisalElementCode = c.AppraisalElementCode " +
                        "WHERE c.AppraisalCategoryCode = @AppraisalCategoryCode AND c.AppraisalElementCode <> @elementCode AND (ISNULL(e.ForAllCompany, 0) = 1";
                    var weight = category.ElementWeight.GetValueOrDefault();
                    if (model.ForAllCompany)
                    {
                        if (connection.ExecuteScalar<decimal>(others + ")", new { category.AppraisalCategoryCode, elementCode }) + weight > MaxCategoryWeight)
                        {
                            appraisalCategoryCode = category.AppraisalCategoryCode;
                            return true;
                        }
                    }
                    else if (elementWeightDependOn == (int)ElementWeightDependOn.Position)
                    {
                        foreach (var position in (model.AppraisalElementPositions ?? new List<AppraisalElementPositionModel>()).Where(p => p.IsSelected))
                        {
                            if (connection.ExecuteScalar<decimal>(others + " OR EXISTS (SELECT 1 FROM AppraisalElementPosition p WHERE p.AppraisalElementCode = c.AppraisalElementCode AND p.PositionCode = @PositionCode))",
                                new { category.AppraisalCategoryCode, elementCode, position.PositionCode }) + weight > MaxCategoryWeight)
                            {
                                appraisalCategoryCode = category.AppraisalCategoryCode;
                                positionCode = position.PositionCode;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (var employee in (model.AppraisalElementEmployees ?? new List<AppraisalElementEmployeeModel>()).Where(p => p.IsSelected))
                        {
                            if (connection.ExecuteScalar<decimal>(others + " OR EXISTS (SELECT 1 FROM AppraisalElementEmployee p WHERE p.AppraisalElementCode = c.AppraisalElementCode AND p.EmployeeCode = @EmployeeCode))",
                                new { category.AppraisalCategoryCode, elementCode, employee.EmployeeCode }) + weight > MaxCategoryWeight)
                            {
                                appraisalCategoryCode = category.AppraisalCategoryCode;
                                employeeCode = employee.EmployeeCode;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>The sort number after the category's last.</summary>
        public int? GetNextSortNumber(int appraisalCategoryCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT ISNULL(MAX(SortNumber), 0) + 1 FROM AppraisalElementCategory WHERE AppraisalCategoryCode = @appraisalCategoryCode", new { appraisalCategoryCode });
            }
        }

        public List<AppraisalElementCategoryModel> GetAppraisalElementCategoriesLst(int? appraisalElementCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<AppraisalElementCategoryModel>("SELECT AppraisalElementCategoryCode, AppraisalElementCode, AppraisalCategoryCode, ElementWeight, SortNumber, CAST(1 AS bit) AS IsSelected " +
                    "FROM AppraisalElementCategory WHERE AppraisalElementCode = @appraisalElementCode", new { appraisalElementCode }).ToList();
            }
        }

        public List<AppraisalElementSectionModel> GetAppraisalElementSections(int? appraisalElementCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<AppraisalElementSectionModel>("SELECT AppraisalElementSectionCode, AppraisalElementCode, SectionCode, ISNULL(ForAllPosition, 0) AS ForAllPosition, CAST(1 AS bit) AS IsSelected " +
                    "FROM AppraisalElementSection WHERE AppraisalElementCode = @appraisalElementCode", new { appraisalElementCode }).ToList();
            }
        }

        public List<AppraisalElementLevelModel> GetAppraisalElementLevels(int? appraisalElementCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<AppraisalElementLevelModel>("SELECT AppraisalElementLevelCode, AppraisalElementCode, LevelCode, DescriptionAr, DescriptionEn, CAST(1 AS bit) AS IsSelected " +
                    "FROM AppraisalElementLevel WHERE AppraisalElementCode = @appraisalElementCode", new { appraisalElementCode }).ToList();
            }
        }

        public List<string> GetAppraisalElementPositions(int? appraisalElementCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<string>("SELECT PositionCode FROM AppraisalElementPosition WHERE AppraisalElementCode = @appraisalElementCode", new { appraisalElementCode }).ToList();
            }
        }

        public List<int> GetAppraisalElementEmployees(int? appraisalElementCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<int>("SELECT EmployeeCode FROM AppraisalElementEmployee WHERE AppraisalElementCode = @appraisalElementCode", new { appraisalElementCode }).ToList();
            }
        }

        public AppraisalElementLevelModel GetAppraisalElementLevel(int appraisalElementCode, int levelCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.QueryFirstOrDefault<AppraisalElementLevelModel>("SELECT AppraisalElementLevelCode, AppraisalElementCode, LevelCode, DescriptionAr, DescriptionEn, CAST(1 AS bit) AS IsSelected " +
                    "FROM AppraisalElementLevel WHERE AppraisalElementCode = @appraisalElementCode AND LevelCode = @levelCode", new { appraisalElementCode, levelCode });
            }
        }
    }
}
