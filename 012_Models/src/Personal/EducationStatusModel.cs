namespace Models.Personal
{
    /// <summary>An education status (table EducationStatus), for the drop-down lists.</summary>
    public partial class EducationStatusModel
    {
        public int EducationStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
