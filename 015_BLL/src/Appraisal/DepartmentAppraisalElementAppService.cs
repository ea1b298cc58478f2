using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    /// <summary>PARTIAL: the members other screens call go in their own part.</summary>
    public partial interface IDepartmentAppraisalElementAppService
    {
        List<DepartmentAppraisalElementDetailModel> GetDepartmentAppraisalElements(Languages language, DepartmentAppraisalElementModel search);
        int ValidateDepartmentAppraisalElements(DepartmentAppraisalElementModel model);
        DepartmentAppraisalElementModel GetDepartmentAppraisalElementsForLog(DepartmentAppraisalElementModel model);
        int SaveDepartmentAppraisalElements(DepartmentAppraisalElementModel model);
    }

    /// <summary>
    /// The appraisal elements each section is evaluated on in a year, per appraisal category (table
    /// DepartmentAppraisalElement): the category's elements (AppraisalElementCategory) the section takes, with their weight.
    /// </summary>
    public partial class DepartmentAppraisalElementAppService : IDepartmentAppraisalElementAppService
    {
        /// <summary>ElementType codes: performance indicators (KPI) and competencies.</summary>
        public const int PerformanceIndicatorElementType = 1;
        public const int CompetencyElementType = 2;

        protected static SqlConnection OpenConnection() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        private static List<string> Sections(DepartmentAppraisalElementModel model) =>
            !string.IsNullOrEmpty(model.SectionCode) ? new List<string> { model.SectionCode } : (model.SectionCodesList ?? new List<string>());

        /// <summary>The category's elements, each marked selected (with its weight) when the section (or every section of the list) takes it in the year.</summary>
        public List<DepartmentAppraisalElementDetailModel> GetDepartmentAppraisalElements(Languages language, DepartmentAppraisalElementModel search)
        {
            var sections = Sections(search);
            using (var connection = OpenConnection())
            {
                var elements = connection.Query<DepartmentAppraisalElementDetailModel>("SELECT e.AppraisalElementCode, " +
                    (language == Languages.Arabic ? "e.Arabic_Name" : "e.Name") + " AS AppraisalElementName, e.ElementTypeCode, c.ElementWeight, c.AppraisalCategoryCode " +
                    "FROM AppraisalElementCategory c INNER JOIN AppraisalElement e ON e.AppraisalElementCode = c.AppraisalElementCode " +
                    "WHERE c.AppraisalCategoryCode = @AppraisalCategoryCode ORDER BY c.SortNumber, e.AppraisalElementCode", new { search.AppraisalCategoryCode }).ToList();
                if (sections.Count == 0)
                    return elements;
                var taken = connection.Query<DepartmentAppraisalElementDetailModel>("SELECT SectionCode, AppraisalElementCode, ElementWeight FROM DepartmentAppraisalElement " +
                    "WHERE AppraisalCategoryCode = @AppraisalCategoryCode AND [Year] = @Year AND SectionCode IN @sections", new { search.AppraisalCategoryCode, search.Year, sections }).ToList();
                foreach (var element in elements)
                {
                    var rows = taken.Where(t => t.AppraisalElementCode == element.AppraisalElementCode).ToList();
                    element.IsSelected = rows.Select(r => r.SectionCode).Distinct().Count() == sections.Count;
                    if (element.IsSelected)
                        element.ElementWeight = rows[0].ElementWeight;
                }
                return elements;
            }
        }

        /// <summary>
        /// 1 when the selected elements reach the category's minimums; -1 fewer performance indicators than
        /// MinPerformanceIndicatorElements, -2 fewer competencies than MinCompetencyElements.
        /// </summary>
        public int ValidateDepartmentAppraisalElements(DepartmentAppraisalElementModel model)
        {
            var selected = (model.DepartmentAppraisalElementDetails ?? new List<DepartmentAppraisalElementDetailModel>()).Where(d => d.IsSelected).ToList();
            AppraisalCategoryModel category;
            using (var connection = OpenConnection())
            {
                category = connection.QueryFirstOrDefault<AppraisalCategoryModel>("SELECT MinPerformanceIndicatorElements, MinCompetencyElements FROM AppraisalCategory WHERE AppraisalCategoryCode = @AppraisalCategoryCode",
                    new { model.AppraisalCategoryCode });
            }
            return CheckMinimums(selected, category);
        }

        internal static int CheckMinimums(List<DepartmentAppraisalElementDetailModel> selected, AppraisalCategoryModel category)
        {
            if (category == null)
                return 1;
            if (selected.Count(d => d.ElementTypeCode == PerformanceIndicatorElementType) < category.MinPerformanceIndicatorElements)
                return -1;
            if (selected.Count(d => d.ElementTypeCode == CompetencyElementType) < category.MinCompetencyElements)
                return -2;
            return 1;
        }

        /// <summary>What is recorded for the sections, category and year of the model (null when nothing is).</summary>
        public DepartmentAppraisalElementModel GetDepartmentAppraisalElementsForLog(DepartmentAppraisalElementModel model)
        {
            using (var connection = OpenConnection())
            {
                var details = connection.Query<DepartmentAppraisalElementDetailModel>("SELECT DepartmentAppraisalElementCode, SectionCode, AppraisalCategoryCode, AppraisalElementCode, ElementWeight, " +
                    "CAST(1 AS bit) AS IsSelected FROM DepartmentAppraisalElement WHERE AppraisalCategoryCode = @AppraisalCategoryCode AND [Year] = @Year AND SectionCode IN @sections",
                    new { model.AppraisalCategoryCode, model.Year, sections = Sections(model).DefaultIfEmpty("") }).ToList();
                if (details.Count == 0)
                    return null;
                return new DepartmentAppraisalElementModel
                {
                    Year = model.Year, AppraisalCategoryCode = model.AppraisalCategoryCode, DepartmentCode = model.DepartmentCode, SectionCode = model.SectionCode,
                    SectionCodesList = model.SectionCodesList, DepartmentAppraisalElementDetails = details
                };
            }
        }

        /// <summary>Replaces the sections' elements of the category in the year with the selected ones; the rows written.</summary>
        public int SaveDepartmentAppraisalElements(DepartmentAppraisalElementModel model)
        {
            var sections = Sections(model);
            var selected = (model.DepartmentAppraisalElementDetails ?? new List<DepartmentAppraisalElementDetailModel>()).Where(d => d.IsSelected).ToList();
            int rows = 0;
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // a selection cleared is a save too: the rows taken away count with those added
                    rows = connection.Execute("DELETE FROM DepartmentAppraisalElement WHERE AppraisalCategoryCode = @AppraisalCategoryCode AND [Year] = @Year AND SectionCode IN @sections",
                        new { model.AppraisalCategoryCode, model.Year, sections = sections.DefaultIfEmpty("") }, transaction);
                    foreach (var section in sections)
                        foreach (var element in selected)
                            rows += connection.Execute("INSERT INTO DepartmentAppraisalElement ([Year], AppraisalCategoryCode, SectionCode, AppraisalElementCode, ElementWeight, CreatedBy, CreationDate, CreationDateHijri) " +
                                "VALUES (@Year, @AppraisalCategoryCode, @section, @AppraisalElementCode, @ElementWeight, @CreatedBy, @CreationDate, @CreationDateHijri)",
                                new { model.Year, model.AppraisalCategoryCode, section, element.AppraisalElementCode, element.ElementWeight, model.CreatedBy, model.CreationDate, model.CreationDateHijri }, transaction);
                    transaction.Commit();
                }
            }
            return rows;
        }
    }
}
