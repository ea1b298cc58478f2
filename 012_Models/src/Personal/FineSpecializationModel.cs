namespace Models.Personal
{
    /// <summary>A fine specialization as the personnel API sends and takes it.</summary>
    public partial class FineSpecializationModel
    {
        public int? FineSpecializationCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
