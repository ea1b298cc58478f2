namespace Models.Common
{
    /// <summary>
    /// An employee a user is given (IsSelected) within the sections given to them; FullOption gives the user
    /// every right over that employee.
    /// </summary>
    public class SecurityUserEmployeeModel
    {
        public int? SecurityUserCode { get; set; }

        public string UserName { get; set; }

        public int EmployeeCode { get; set; }

        public string EmpCode { get; set; }

        public string EmployeeName { get; set; }

        public string SectionCode { get; set; }

        public byte LocationCode { get; set; }

        public bool FullOption { get; set; }

        public bool IsSelected { get; set; }
    }
}
