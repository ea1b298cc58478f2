namespace Models.WorkFlow
{
    /// <summary>An overtime request for a group of employees (table WF_OverTimeSymphonyRequest), filed by the user RecordAddBy.</summary>
    public partial class OverTimeSymphonyRequestModel
    {
        public long? OverTimeRequestId { get; set; }

        public int RecordAddBy { get; set; }

        public string FileName { get; set; }
    }
}
