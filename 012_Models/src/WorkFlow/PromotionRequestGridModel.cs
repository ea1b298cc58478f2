namespace Models.WorkFlow
{
    /// <summary>Promotion Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class PromotionRequestGridModel
    {
    }
}
