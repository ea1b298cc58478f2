namespace Models.WorkFlow
{
    public partial class PromotionRequestSignatureModel
    {
    }
}
