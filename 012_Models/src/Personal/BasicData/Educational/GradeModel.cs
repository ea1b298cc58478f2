namespace Models.Personal.BasicData.Educational
{
    /// <summary>A grade as the personnel API sends and takes it.</summary>
    public partial class GradeModel
    {
        public int? GradeCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
