namespace Models.WorkFlow.ApiDto
{
    /// <summary>A signature on a request, as the workflow web API takes and returns it.</summary>
    public partial class ApiMasterRequestsSignatureModel
    {
        /// <summary>The branch the request was filed in (a list of other branches' requests).</summary>
        public int? BranchId { get; set; }
    }
}
