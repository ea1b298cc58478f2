namespace Models.Personal
{
    /// <summary>A qualification as the personnel API sends and takes it.</summary>
    public partial class QualificationModel
    {
        public int? QualificationCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
