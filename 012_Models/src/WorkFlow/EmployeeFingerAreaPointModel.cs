namespace Models.WorkFlow
{
    /// <summary>Employee Finger Area Point Model, as the workflow web API takes and returns it.</summary>
    public partial class EmployeeFingerAreaPointModel
    {
        public int? EmployeeCode { get; set; }
    }
}
