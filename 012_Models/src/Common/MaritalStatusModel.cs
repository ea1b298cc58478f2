namespace Models.Common
{
    /// <summary>A marital status (table MaritalStatus), for the drop-down lists.</summary>
    public partial class MaritalStatusModel
    {
        public int MaritalStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
