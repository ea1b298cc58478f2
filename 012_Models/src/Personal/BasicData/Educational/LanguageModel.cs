namespace Models.Personal.BasicData.Educational
{
    /// <summary>A language as the personnel API sends and takes it.</summary>
    public partial class LanguageModel
    {
        public int? LanguageCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
