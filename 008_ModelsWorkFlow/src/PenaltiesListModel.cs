namespace Models.WorkFlow
{
    /// <summary>A penalty of the penalties list (table PenaltiesList), for the drop-down lists.</summary>
    public partial class PenaltiesListModel
    {
        public int? PenaltyCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
