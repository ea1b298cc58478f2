namespace Models.WorkFlow
{
    /// <summary>Promotion Request Condition Model, as the workflow web API takes and returns it.</summary>
    public partial class PromotionRequestConditionModel
    {
    }
}
