namespace Models.Personal
{
    /// <summary>An education grade (table Grade), for the drop-down lists.</summary>
    public partial class GradeModel
    {
        public int GradeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
