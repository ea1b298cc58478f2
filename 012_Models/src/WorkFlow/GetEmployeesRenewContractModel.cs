namespace Models.WorkFlow
{
    /// <summary>Get Employees Renew Contract Model, as the workflow web API takes and returns it.</summary>
    public partial class GetEmployeesRenewContractModel
    {
    }
}
