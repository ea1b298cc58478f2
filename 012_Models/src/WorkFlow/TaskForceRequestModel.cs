namespace Models.WorkFlow
{
    /// <summary>The task force part of a request (ApiMasterRequestsModel.TaskForceRequestNavigations).</summary>
    public partial class TaskForceRequestModel
    {
        /// <summary>The branch the request is made in.</summary>
        public int CurrentBranchCode { get; set; }
    }
}
