namespace Models.WorkFlow
{
    public partial class PromotionSendMailThread
    {
    }
}
