using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>
    /// The search of the organization-structure privilege screen: the user whose employees are shown, the
    /// employee that user is, the employees of the organization units that employee heads, and the locations
    /// of the searching user.
    /// </summary>
    public class PrivilegeOrganizationSearch
    {
        public int? UserId { get; set; }

        public int EmployeeCode { get; set; }

        public List<int> UserEmployees { get; set; } = new List<int>();

        public List<int> UserLocations { get; set; } = new List<int>();
    }
}
