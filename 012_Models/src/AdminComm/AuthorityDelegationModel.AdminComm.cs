namespace Models.AdminComm
{
    /// <summary>The members of a delegation that its screen edits and lists: the authority delegated to, and the names.</summary>
    public partial class AuthorityDelegationModel
    {
        /// <summary>The authority that acts for AuthorityCode (the delegator) between FromDate and ToDate.</summary>
        public int? DelegatedAuthorityCode { get; set; }
        public string AuthorityName { get; set; }
        public string DelegatedAuthorityName { get; set; }
        public string Notes { get; set; }
    }
}
