namespace Models.Personal
{
    public partial class EmployeeModel
    {
        /// <summary>The employee's cost center (the code the employee record holds).</summary>
        public string CostCenter => CostCenterCode;
    }
}
