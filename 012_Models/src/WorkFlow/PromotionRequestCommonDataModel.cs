namespace Models.WorkFlow
{
    /// <summary>Promotion Request Common Data Model, as the workflow web API takes and returns it.</summary>
    public partial class PromotionRequestCommonDataModel
    {
    }
}
