namespace Models.WorkFlow
{
    /// <summary>A unit of the sixth level of the organisation (table Org6), under its father, for the drop-down lists.</summary>
    public partial class Org6Model
    {
        public int Org6Code { get; set; }
        public string FatherCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
