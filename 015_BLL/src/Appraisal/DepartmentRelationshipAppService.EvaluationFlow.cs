using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace BLL.Appraisal
{
    public partial interface IDepartmentRelationshipAppService
    {
        List<string> GetRelatedSectionByDepartment(string currentDepartmentCode, string departmentCode, string currentSectionCode);
    }

    public partial class DepartmentRelationshipAppService
    {
        /// <summary>
        /// The sections related to the evaluator's section (whichever side it was recorded on) through the relationships of
        /// his department, with the department given only when one is given.
        /// </summary>
        public List<string> GetRelatedSectionByDepartment(string currentDepartmentCode, string departmentCode, string currentSectionCode)
        {
            using (var connection = OpenConnection())
            {
                const string related = "FROM SectionRelationship s INNER JOIN DepartmentRelationship d ON d.DepartmentRelationshipCode = s.DepartmentRelationshipCode " +
                    "WHERE (d.DepartmentCode = @currentDepartmentCode AND (ISNULL(@departmentCode, '') = '' OR d.RelatedDepartmentCode = @departmentCode) " +
                    "OR d.RelatedDepartmentCode = @currentDepartmentCode AND (ISNULL(@departmentCode, '') = '' OR d.DepartmentCode = @departmentCode)) ";
                return connection.Query<string>("SELECT s.RelatedSectionCode " + related + "AND s.SectionCode = @currentSectionCode UNION SELECT s.SectionCode " + related +
                    "AND s.RelatedSectionCode = @currentSectionCode", new { currentDepartmentCode, departmentCode, currentSectionCode }).ToList();
            }
        }
    }
}
