namespace Models.Personal
{
    /// <summary>A medical type as the personnel API sends and takes it.</summary>
    public partial class MedicalTypeModel
    {
        public int? MedicalTypeCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
