using System.Collections.Generic;
using System.Linq;

namespace BLL.Dashboard.Personnel
{
    /// <summary>The comma-separated code lists of the personnel dashboards' searches, as lists for the queries' IN clauses.</summary>
    internal static class PersonnelCodes
    {
        public static List<string> Strings(string codes) =>
            (codes ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();

        public static List<int> Ints(string codes) =>
            Strings(codes).Select(s => int.TryParse(s, out int code) ? code : (int?)null).Where(c => c.HasValue).Select(c => c.Value).ToList();
    }
}
