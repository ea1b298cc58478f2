using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;

namespace BLL.Appraisal
{
    public partial interface IDepartmentRelationshipAppService
    {
        DepartmentRelationshipModel GetByDepartment(string departmentCode, string relatedDepartmentCode);
        int Save(DepartmentRelationshipModel model);
        List<string> GetRelatedDepartmentLst(string departmentCode);
    }

    /// <summary>
    /// Which sections of two departments evaluate each other (table DepartmentRelationship, one row a pair of
    /// departments, and SectionRelationship, one row a pair of their sections). A relationship holds both ways.
    /// </summary>
    public partial class DepartmentRelationshipAppService : AppraisalTableService<DepartmentRelationshipModel>, IDepartmentRelationshipAppService
    {
        public DepartmentRelationshipAppService() : base("DepartmentRelationship", "DepartmentRelationshipCode")
        {
        }

        private const string Pair = "((DepartmentCode = @departmentCode AND RelatedDepartmentCode = @relatedDepartmentCode) OR " +
            "(DepartmentCode = @relatedDepartmentCode AND RelatedDepartmentCode = @departmentCode))";

        public DepartmentRelationshipModel GetByDepartment(string departmentCode, string relatedDepartmentCode)
        {
            using (var connection = OpenConnection())
            {
                var model = connection.QueryFirstOrDefault<DepartmentRelationshipModel>(
                    "SELECT * FROM DepartmentRelationship WHERE " + Pair, new { departmentCode, relatedDepartmentCode });
                if (model != null)
                    model.SectionRelationships = connection.Query<SectionRelationshipModel>(
                        "SELECT SectionCode, RelatedSectionCode, CAST(1 AS bit) AS IsSelected FROM SectionRelationship WHERE DepartmentRelationshipCode = @DepartmentRelationshipCode",
                        new { model.DepartmentRelationshipCode }).ToList();
                return model;
            }
        }

        /// <summary>
        /// Saves the pair of departments (added the first time), then for each section pair of the list drops what
        /// was recorded for it (either way round) and records it again when it is selected. Above zero means saved.
        /// </summary>
        public override int Save(DepartmentRelationshipModel model)
        {
            var existing = GetByDepartment(model.DepartmentCode, model.RelatedDepartmentCode);
            if (existing == null)
            {
                model.DepartmentRelationshipCode = null;
                if (base.Save(model) <= 0)
                    return 0;
            }
            else
                model.DepartmentRelationshipCode = existing.DepartmentRelationshipCode;

            using (var connection = OpenConnection())
            {
                foreach (var section in model.SectionRelationships ?? new List<SectionRelationshipModel>())
                {
                    connection.Execute("DELETE FROM SectionRelationship WHERE DepartmentRelationshipCode = @code AND " +
                        "((SectionCode = @SectionCode AND RelatedSectionCode = @RelatedSectionCode) OR (SectionCode = @RelatedSectionCode AND RelatedSectionCode = @SectionCode))",
                        new { code = model.DepartmentRelationshipCode, section.SectionCode, section.RelatedSectionCode });
                    if (section.IsSelected)
                        connection.Execute("INSERT INTO SectionRelationship (DepartmentRelationshipCode, SectionCode, RelatedSectionCode) VALUES (@code, @SectionCode, @RelatedSectionCode)",
                            new { code = model.DepartmentRelationshipCode, section.SectionCode, section.RelatedSectionCode });
                }
            }
            return 1;
        }

        /// <summary>The departments related to the department, whichever side it was recorded on.</summary>
        public List<string> GetRelatedDepartmentLst(string departmentCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<string>("SELECT RelatedDepartmentCode FROM DepartmentRelationship WHERE DepartmentCode = @departmentCode UNION " +
                    "SELECT DepartmentCode FROM DepartmentRelationship WHERE RelatedDepartmentCode = @departmentCode", new { departmentCode }).ToList();
            }
        }
    }
}
