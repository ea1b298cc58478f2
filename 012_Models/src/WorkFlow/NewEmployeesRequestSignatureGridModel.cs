namespace Models.WorkFlow
{
    /// <summary>New Employees Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class NewEmployeesRequestSignatureGridModel
    {
    }
}
