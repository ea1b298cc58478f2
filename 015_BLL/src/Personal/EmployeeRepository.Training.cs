using System.Collections.Generic;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The employees a training course plan is open to (Training area).</summary>
    public partial class EmployeeRepository
    {
        /// <summary>
        /// The active employees of the sections, narrowed to the positions and the levels when those lists are not empty;
        /// the country code does not change the list.
        /// </summary>
        public List<EmployeeModel> GetEmployeesByPositionsAndLevel(List<string> sectionCodes, List<string> positionCodes, List<byte> levelCodes, string country) =>
            QueryList<EmployeeModel>(Select + "WHERE e.Active = 1 AND e.SectionCode IN @sectionCodes " +
                (positionCodes != null && positionCodes.Count > 0 ? "AND e.PositionCode IN @positionCodes " : "") +
                (levelCodes != null && levelCodes.Count > 0 ? "AND e.LevelCode IN @levelCodes " : "") +
                "ORDER BY e.EmployeeCode",
                new { sectionCodes, positionCodes = positionCodes ?? new List<string>(), levelCodes = levelCodes ?? new List<byte>() });
    }
}
