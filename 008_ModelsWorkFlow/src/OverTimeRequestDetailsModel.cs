namespace Models.WorkFlow
{
    /// <summary>One day of an overtime request (table WF_OverTimeRequestDetails).</summary>
    public partial class OverTimeRequestDetailsModel
    {
        public long OverTimeRequestId { get; set; }
    }
}
