namespace Models.Common
{
    /// <summary>
    /// An employee who may be (IsChecked) or is invited to an event.
    /// </summary>
    public class EventEmployeeModel
    {
        public int EmployeeCode { get; set; }

        public string EmpCode { get; set; }

        public string EmployeeName { get; set; }

        public string SectionCode { get; set; }

        public bool IsChecked { get; set; }
    }
}
