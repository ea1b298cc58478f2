namespace Models.WorkFlow
{
    /// <summary>An air route (table Airline), for the drop-down lists.</summary>
    public partial class AirlineModel
    {
        public int AirlineCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
