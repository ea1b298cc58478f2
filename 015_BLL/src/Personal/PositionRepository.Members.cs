using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>
    /// The position lists of the screens: every position, the positions of sections, and the employee's
    /// position. In a list for a drop-down, Name holds the text the kind asks for and Arabic_Name the Arabic
    /// name as stored.
    /// </summary>
    public partial class PositionRepository
    {
        public List<PositionModel> GetAll()
        {
            return GetAllPositions();
        }

        public List<PositionModel> GetAllPositions(DropDownTextKinds textKind)
        {
            return Query(string.Empty, null, textKind);
        }

        /// <summary>The positions of a section (table Position, SectionCode).</summary>
        public List<PositionModel> GetPositionsBySection(string sectionCode)
        {
            return Query("WHERE SectionCode = @sectionCode", new { sectionCode }, DropDownTextKinds.Name);
        }

        /// <summary>The positions of a section, with the code in the text.</summary>
        public List<PositionModel> GetAllPositionsBySectionCode(string sectionCode)
        {
            return Query("WHERE SectionCode = @sectionCode", new { sectionCode }, DropDownTextKinds.NameWithCode);
        }

        /// <summary>The positions of these sections, with the code in the text.</summary>
        public List<PositionModel> GetAllPositionsBySectionsCode(List<string> sectionCodes)
        {
            return Query("WHERE SectionCode IN @sectionCodes", new { sectionCodes = sectionCodes ?? new List<string>() }, DropDownTextKinds.NameWithCode);
        }

        /// <summary>The positions of these sections.</summary>
        public List<PositionModel> GetPositionsBySections(List<string> sectionCodes)
        {
            return Query("WHERE SectionCode IN @sectionCodes", new { sectionCodes = sectionCodes ?? new List<string>() }, DropDownTextKinds.None);
        }

        /// <summary>The position the employee holds, or null.</summary>
        public PositionModel GetPositionsByEmpCode(int employeeCode)
        {
            return Query("WHERE PositionCode = (SELECT PositionCode FROM Employee WHERE EmployeeCode = @employeeCode)", new { employeeCode }, DropDownTextKinds.None).FirstOrDefault();
        }

        private List<PositionModel> Query(string where, object parameters, DropDownTextKinds textKind)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var positions = connection.Query<PositionModel>(Select + where + " ORDER BY PositionCode", parameters).ToList();
                if (textKind != DropDownTextKinds.None)
                    positions.ForEach(p => p.Name = BLL.Common.DropDownText.Of(p.PositionCode, p.Name, p.Arabic_Name, LanguageId, textKind));
                return positions;
            }
        }
    }
}
