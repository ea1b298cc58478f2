namespace Models.Personal
{
    /// <summary>A kind of identity document (table IDTypesCode), for the drop-down lists.</summary>
    public partial class IDTypesCodeModel
    {
        public int IDTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
