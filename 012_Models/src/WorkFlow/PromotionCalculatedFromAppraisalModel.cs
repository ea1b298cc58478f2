namespace Models.WorkFlow
{
    public partial class PromotionCalculatedFromAppraisalModel
    {
    }
}
