namespace Models.Personal
{
    /// <summary>A faculty as the personnel API sends and takes it.</summary>
    public partial class FacultyModel
    {
        public int? FacultyCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
