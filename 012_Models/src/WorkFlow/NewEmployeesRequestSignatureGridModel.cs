namespace Models.WorkFlow
{
    /// <summary>New Employees Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class NewEmployeesRequestSignatureGridModel
    {
        public int NewEmployeesRequestSignatureCode { get; set; }
        public int NewEmployeesRequestCode { get; set; }
    }
}
