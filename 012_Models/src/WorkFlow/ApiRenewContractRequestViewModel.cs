namespace Models.WorkFlow
{
    /// <summary>Api Renew Contract Request View Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiRenewContractRequestViewModel
    {
    }
}
