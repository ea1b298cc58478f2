namespace Models.WorkFlow
{
    /// <summary>Purchases Request Model, as the workflow web API takes and returns it.</summary>
    public partial class PurchasesRequestModel
    {
    }
}
