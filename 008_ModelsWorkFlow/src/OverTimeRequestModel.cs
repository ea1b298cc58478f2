namespace Models.WorkFlow
{
    /// <summary>An overtime request (table WF_OverTimeRequest).</summary>
    public partial class OverTimeRequestModel
    {
        public long? OverTimeRequestId { get; set; }

        public int EmployeeId { get; set; }

        public string FileName { get; set; }
    }
}
