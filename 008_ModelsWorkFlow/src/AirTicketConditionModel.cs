namespace Models.WorkFlow
{
    /// <summary>A condition of an air ticket (table AirTicketCondition), for the drop-down lists.</summary>
    public partial class AirTicketConditionModel
    {
        public int AirTicketConditionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
