namespace Models.WorkFlow
{
    /// <summary>The event type's code as the workflow web API and its screen send it (null on a new one).</summary>
    public partial class OvertimeEventTypeModel
    {
        public int? EventTypeCode { get; set; }
    }
}
