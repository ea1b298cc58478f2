namespace Models.Personal
{
    /// <summary>A nationality (table Nationality), for the drop-down lists.</summary>
    public partial class NationalityModel
    {
        public int? NationalityCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
