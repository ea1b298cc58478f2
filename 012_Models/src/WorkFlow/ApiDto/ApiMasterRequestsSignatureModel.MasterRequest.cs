namespace Models.WorkFlow.ApiDto
{
    /// <summary>The signature members the workflow screens read.</summary>
    public partial class ApiMasterRequestsSignatureModel
    {
        /// <summary>The signer may only recommend (not approve or refuse).</summary>
        public bool? IsRecommandOnly { get; set; }
        /// <summary>The request the signature is on.</summary>
        public ApiMasterRequestsModel MasterRequestCodeNavigation { get; set; }
    }
}
