namespace Models.Personal
{
    /// <summary>A health ID type as the personnel API sends and takes it.</summary>
    public partial class HealthIDTypeModel
    {
        public int? HealthIDTypeCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
