namespace Models.Personal.BasicData.Educational
{
    /// <summary>A education type as the personnel API sends and takes it.</summary>
    public partial class EducationTypeModel
    {
        public int? EducationTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
