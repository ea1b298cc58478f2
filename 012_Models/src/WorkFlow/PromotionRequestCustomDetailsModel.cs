namespace Models.WorkFlow
{
    /// <summary>Promotion Request Custom Details Model, as the workflow web API takes and returns it.</summary>
    public partial class PromotionRequestCustomDetailsModel
    {
    }
}
