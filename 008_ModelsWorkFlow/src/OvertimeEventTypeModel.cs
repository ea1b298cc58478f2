namespace Models.WorkFlow
{
    /// <summary>A kind of overtime event (table OvertimeEventType), for the drop-down lists.</summary>
    public partial class OvertimeEventTypeModel
    {
        public int OvertimeEventTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
