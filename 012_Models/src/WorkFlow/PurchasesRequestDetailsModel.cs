namespace Models.WorkFlow
{
    /// <summary>Purchases Request Details Model, as the workflow web API takes and returns it.</summary>
    public partial class PurchasesRequestDetailsModel
    {
    }
}
