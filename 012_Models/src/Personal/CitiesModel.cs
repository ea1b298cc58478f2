namespace Models.Personal
{
    /// <summary>A city (table Cities), for the drop-down lists.</summary>
    public partial class CitiesModel
    {
        public int? CityCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
