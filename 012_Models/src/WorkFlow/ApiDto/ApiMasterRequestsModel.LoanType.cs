namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public HireCandidateRequestModel WF_HireCandidateRequest { get; set; }
        public AssignmentRequestModel AssignmentRequestNavigations { get; set; }
    }

    public partial class ApiMasterRequestsSignatureModel
    {
        /// <summary>The comment the signer gives with a reply against the track's usual one.</summary>
        public string SignatureCommentInverse { get; set; }
    }
}
