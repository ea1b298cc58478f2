namespace Models.Personal
{
    /// <summary>A document type as the personnel API sends and takes it.</summary>
    public partial class DocumentsTypesModel
    {
        public int? DocumentTypeCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
