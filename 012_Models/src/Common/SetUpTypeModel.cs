namespace Models.Common
{
    /// <summary>A kind of setup (table SetUpType), for the drop-down lists.</summary>
    public partial class SetUpTypeModel
    {
        public int SetUpTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
