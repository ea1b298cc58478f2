namespace Models.Common
{
    /// <summary>
    /// An employee on the organization-structure privilege screen. InOrganization: in a unit the user heads;
    /// IsExcluded: taken out of those; a row of an employee outside them adds that employee. IsSelected: the user
    /// may act on the employee.
    /// </summary>
    public class UserEmployeeOrganizationModel
    {
        public int? UserEmployeeOrgCode { get; set; }

        public int SecurityUserCode { get; set; }

        public int EmployeeCode { get; set; }

        public string EmpCode { get; set; }

        public string EmployeeName { get; set; }

        public string SectionCode { get; set; }

        public bool InOrganization { get; set; }

        public bool IsExcluded { get; set; }

        public bool IsSelected { get; set; }
    }
}
