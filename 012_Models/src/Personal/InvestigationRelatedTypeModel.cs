namespace Models.Personal
{
    /// <summary>A investigation related type as the personnel API sends and takes it.</summary>
    public partial class InvestigationRelatedTypeModel
    {
        public int? InvestigationRelatedCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
