using System.Collections.Generic;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The employees a training course plan is open to (Training area).</summary>
    public partial class EmployeeRepository
    {
        /// <summary>
        /// The active employees of the sections (of the country when given), narrowed to the positions and the levels
        /// when those lists are not empty.
        /// </summary>
        public List<EmployeeModel> GetEmployeesByPositionsAndLevel(List<string> sectionCodes, List<string> positionCodes, List<byte> levelCodes, string country) =>
            QueryList<EmployeeModel>(Select + "WHERE e.Active = 1 AND e.SectionCode IN @sectionCodes " +
                (positionCodes != null && positionCodes.Count > 0 ? "AND e.PositionCode IN @positionCodes " : "") +
                (levelCodes != null && levelCodes.Count > 0 ? "AND e.LevelCode IN @levelCodes " : "") +
                "AND (@country IS NULL OR e.LocationCode IN (SELECT LocationCode FROM Location WHERE CountryCode = @country)) ORDER BY e.EmployeeCode",
                new { sectionCodes, positionCodes = positionCodes ?? new List<string>(), levelCodes = levelCodes ?? new List<byte>(),
                    country = string.IsNullOrEmpty(country) ? null : country });
    }
}
