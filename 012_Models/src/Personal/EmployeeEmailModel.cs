namespace Models.Personal
{
    /// <summary>
    /// An employee and the e-mail address the suite writes to (the Email screen).
    /// </summary>
    public class EmployeeEmailModel
    {
        public int EmployeeCode { get; set; }

        public string EmpCode { get; set; }

        public string EmployeeName { get; set; }

        public string SectionCode { get; set; }

        public string Email { get; set; }
    }
}
