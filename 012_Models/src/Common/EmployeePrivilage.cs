using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>
    /// The employees and sections a user may act on.
    /// </summary>
    public class EmployeePrivilage
    {
        public List<int> UserEmployees { get; set; } = new List<int>();

        public List<string> UserSections { get; set; } = new List<string>();
    }
}
