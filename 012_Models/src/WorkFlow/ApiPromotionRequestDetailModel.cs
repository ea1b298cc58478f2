namespace Models.WorkFlow
{
    /// <summary>Api Promotion Request Detail Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiPromotionRequestDetailModel
    {
    }
}
