namespace Models.Personal
{
    /// <summary>A military service status (table Military), for the drop-down lists.</summary>
    public partial class MilitaryModel
    {
        public int? MilitaryCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
