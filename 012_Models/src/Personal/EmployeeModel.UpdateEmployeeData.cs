namespace Models.Personal
{
    public partial class EmployeeModel
    {
        /// <summary>The daily working hours the attendance expects of the employee (Employee.AttendWorkingHours, named after the
        /// "update attend working hours" screen; the first commit names no column).</summary>
        public decimal? AttendWorkingHours { get; set; }
    }
}
