namespace Models.WorkFlow
{
    public partial class EmployeeTrackModel
    {
        /// <summary>True for the employee's track used when a request goes over the position's budget.</summary>
        public bool IsOverloadBudget { get; set; }
    }
}
