namespace Models.Common
{
    /// <summary>An account of the chart of accounts (table AccountsChart), for the drop-down lists.</summary>
    public partial class AccountsChartModel
    {
        public int AccountId { get; set; }
        public string AccountCode { get; set; }
        public int? ParentId { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
