using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface IDepartmentAppraisalElementAppService
    {
        List<EmployeeEvaluationItemModel> GetPositionsAppraisalElements(Languages language, PositionsAppraisalElementSrch search);
    }

    public partial class DepartmentAppraisalElementAppService
    {
        /// <summary>
        /// The elements the employee is evaluated on in the search's categories: his section's elements of the year the
        /// evaluation period starts in (DepartmentAppraisalElement, with their weight) and the categories' elements for the
        /// whole company (AppraisalElement.ForAllCompany, with the category's weight), of the element type when one is given.
        /// </summary>
        public List<EmployeeEvaluationItemModel> GetPositionsAppraisalElements(Languages language, PositionsAppraisalElementSrch search)
        {
            var categories = search.appraisalCategoryCodesList ?? new List<int>();
            if (categories.Count == 0)
                return new List<EmployeeEvaluationItemModel>();
            var name = language == Languages.Arabic ? "Arabic_Name" : "Name";
            using (var connection = OpenConnection())
            {
                var year = connection.ExecuteScalar<int?>("SELECT YEAR(PeriodFromDate) FROM EvaluationPeriod WHERE EvaluationPeriodCode = @EvaluationPeriodCode", new { search.EvaluationPeriodCode });
                var elements = connection.Query<EmployeeEvaluationItemModel>("SELECT x.AppraisalCategoryCode, c." + name + " AS AppraisalCategoryName, x.AppraisalElementCode, e." + name + " AS AppraisalElementName, " +
                    "e." + name + " AS AppraisalElementDescName, ISNULL(e.AppraisalElementGroupCode, 0) AS AppraisalElementGroupCode, e.TargetValue, CAST(x.ElementWeight AS float) AS ElementWeight " +
                    "FROM (SELECT 0 AS Source, AppraisalCategoryCode, AppraisalElementCode, ElementWeight FROM DepartmentAppraisalElement WHERE SectionCode = @SectionCode AND [Year] = @year " +
                    "UNION SELECT 1, ac.AppraisalCategoryCode, ac.AppraisalElementCode, ac.ElementWeight FROM AppraisalElementCategory ac INNER JOIN AppraisalElement f ON f.AppraisalElementCode = ac.AppraisalElementCode " +
                    "WHERE f.ForAllCompany = 1) x INNER JOIN AppraisalElement e ON e.AppraisalElementCode = x.AppraisalElementCode " +
                    "INNER JOIN AppraisalCategory c ON c.AppraisalCategoryCode = x.AppraisalCategoryCode " +
                    "WHERE x.AppraisalCategoryCode IN @categories AND (@ElementTypeCode = 0 OR e.ElementTypeCode = @ElementTypeCode) ORDER BY x.AppraisalCategoryCode, x.AppraisalElementCode, x.Source",
                    new { search.SectionCode, year, categories, search.ElementTypeCode }).ToList();
                // an element both of the section and for the whole company counts once, with the section's weight
                return elements.GroupBy(e => new { e.AppraisalCategoryCode, e.AppraisalElementCode }).Select(g => g.First()).ToList();
            }
        }
    }
}
