namespace Models.Personal
{
    /// <summary>An insurance company (table Insurer), for the drop-down lists.</summary>
    public partial class InsurerModel
    {
        public int InsurerCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
