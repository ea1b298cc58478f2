namespace Models.Personal
{
    /// <summary>An employee status (table HRStatus), for the drop-down lists.</summary>
    public partial class HRStatusModel
    {
        public int HRStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
