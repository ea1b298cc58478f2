namespace Models.WorkFlow
{
    /// <summary>The task force (business trip) part of a request (ApiMasterRequestsModel.TaskForceRequestNavigations): where to, from when to when, and why.</summary>
    public partial class TaskForceRequestModel
    {
        /// <summary>The branch the request is made in.</summary>
        public int CurrentBranchCode { get; set; }
        /// <summary>One of the directions TaskForceRequestController.GetTaskForceDirection lists.</summary>
        public int? TaskForceDirectionCode { get; set; }
        public string Destination { get; set; }
        public System.DateTime? FromDate { get; set; }
        public System.DateTime? ToDate { get; set; }
        public string Reason { get; set; }
    }
}
