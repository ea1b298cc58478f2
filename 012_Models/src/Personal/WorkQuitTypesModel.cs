namespace Models.Personal
{
    /// <summary>A work quit type as the personnel API sends and takes it.</summary>
    public partial class WorkQuitTypesModel
    {
        public int? WorkQuitTypeCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
