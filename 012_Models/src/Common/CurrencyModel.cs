namespace Models.Common
{
    /// <summary>A currency (table Currency), for the drop-down lists.</summary>
    public partial class CurrencyModel
    {
        public int CurrencyCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
