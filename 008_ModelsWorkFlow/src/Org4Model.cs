namespace Models.WorkFlow
{
    /// <summary>A unit of the fourth level of the organisation (table Org4), under its father, for the drop-down lists.</summary>
    public partial class Org4Model
    {
        public int Org4Code { get; set; }
        public string FatherCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
