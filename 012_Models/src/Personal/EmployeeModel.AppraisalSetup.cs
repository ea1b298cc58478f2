namespace Models.Personal
{
    public partial class EmployeeModel
    {
        /// <summary>The employee's general type (Employee.GeneralTypeCode), shown on the evaluation type's employees.</summary>
        public int? GeneralTypeCode { get; set; }
    }
}
