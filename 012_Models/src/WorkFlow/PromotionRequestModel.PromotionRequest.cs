namespace Models.WorkFlow
{
    /// <summary>A request's MainType: 0 a request, 1 the request that cancels another (CancelRequestNumber).</summary>
    public static class MainTransactionTypes
    {
        public const byte New = 0;
        public const byte Cancel = 1;
    }

    /// <summary>A request's department or HR approval, as the older request screens write it (the values of RequestSignatureReply).</summary>
    public enum SignatureApproval : byte
    {
        NotSpecified = 0,
        Approve = 1,
        Reject = 2
    }

    /// <summary>A condition the promotion's new position asks (PositionCondition), as the promotion screen lists it.</summary>
    public partial class PromotionRequestConditionModel
    {
        public int ConditionCode { get; set; }
        public string ConditionName { get; set; }
        public string ConditionCategoryName { get; set; }
    }

    /// <summary>The employee's penalties in one penalty category, as the promotion screen lists them.</summary>
    public partial class PromotionPenaltyCategoryModel
    {
        public int? PenaltyCategoryCode { get; set; }
        public string PenaltyCategoryName { get; set; }
        public int PenaltiesCount { get; set; }
    }
}
