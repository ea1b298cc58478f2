namespace Models.Personal
{
    /// <summary>A kind of document every employee must hand in (table RequiredDocumentType).</summary>
    public partial class RequiredDocumentTypeModel
    {
        public int LookupCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }
}
