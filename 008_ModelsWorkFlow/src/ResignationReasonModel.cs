namespace Models.WorkFlow
{
    /// <summary>A resignation reason (table ResignationReason), for the drop-down lists.</summary>
    public partial class ResignationReasonModel
    {
        public int ResignationReasonCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
