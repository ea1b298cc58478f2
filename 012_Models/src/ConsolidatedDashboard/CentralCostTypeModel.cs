namespace Models.ConsolidatedDashboard
{
    /// <summary>A central cost type (table CentralCostType) that the consolidated cost reports group the branches' costs by.</summary>
    public partial class CentralCostTypeModel
    {
        public int? CostTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string DisplayName { get; set; }
    }

    /// <summary>A group of the client's branches (table BranchGroup of the application database).</summary>
    public partial class BranchGroupModel
    {
        public int? BranchGroupCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string DisplayName { get; set; }
    }
}
