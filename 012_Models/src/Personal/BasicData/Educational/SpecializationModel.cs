namespace Models.Personal.BasicData.Educational
{
    /// <summary>A specialization as the personnel API sends and takes it.</summary>
    public partial class SpecializationModel
    {
        public int? SpecializationCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
