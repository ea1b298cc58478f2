namespace Models.Personal
{
    /// <summary>A vacation collect type as the personnel API sends and takes it.</summary>
    public partial class VacationCollectTypeModel
    {
        public int? VacationCollectCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
