namespace Models.Personal
{
    public partial class EmployeeModel
    {
        /// <summary>The employee's standard net salary (Employee.StandardNet), which a loan type may be measured against.</summary>
        public double? StandardNet { get; set; }
    }
}
