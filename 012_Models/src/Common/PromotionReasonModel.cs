namespace Models.Common
{
    /// <summary>A promotion reason (table PromotionReason), for the drop-down lists.</summary>
    public partial class PromotionReasonModel
    {
        public int? PromotionReasonCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
