namespace Models.Common
{
    /// <summary>A report of the consolidated (all branches) dashboard (table ConsolidatedReport), for the drop-down lists.</summary>
    public partial class ConsolidatedReportModel
    {
        public int ReportCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
        /// <summary>The report sums every branch rather than one.</summary>
        public bool ForAllBranches { get; set; }
    }
}
