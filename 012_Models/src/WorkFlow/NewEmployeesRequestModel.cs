namespace Models.WorkFlow
{
    /// <summary>New Employees Request Model, as the workflow web API takes and returns it.</summary>
    public partial class NewEmployeesRequestModel
    {
        public int? NewEmployeesRequestCode { get; set; }
    }
}
