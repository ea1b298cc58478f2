namespace Models.WorkFlow
{
    public partial class PromotionRequestModel
    {
    }
}
