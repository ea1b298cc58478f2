namespace Models.WorkFlow.ApiDto
{
    /// <summary>The request parts of the workflow screens M-Z.</summary>
    public partial class ApiMasterRequestsModel
    {
        public TaskForceRequestModel TaskForceRequestNavigations { get; set; }
    }
}
