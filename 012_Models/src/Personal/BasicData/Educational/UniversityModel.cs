namespace Models.Personal.BasicData.Educational
{
    /// <summary>A university as the personnel API sends and takes it.</summary>
    public partial class UniversityModel
    {
        public int? UniversityCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
