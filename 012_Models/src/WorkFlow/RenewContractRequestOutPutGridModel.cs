namespace Models.WorkFlow
{
    /// <summary>Renew Contract Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class RenewContractRequestOutPutGridModel
    {
    }
}
