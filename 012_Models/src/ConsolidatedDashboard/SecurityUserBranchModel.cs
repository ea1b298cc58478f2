namespace Models.ConsolidatedDashboard
{
    /// <summary>
    /// A branch of the client and whether a user may see it in the consolidated dashboard (table SecurityUserBranch:
    /// UserCode, BranchCode).
    /// </summary>
    public partial class SecurityUserBranchModel
    {
        public int UserCode { get; set; }
        public int BranchCode { get; set; }
        public string BranchName { get; set; }
        /// <summary>True when the user has the branch.</summary>
        public bool IsSelected { get; set; }
    }
}
