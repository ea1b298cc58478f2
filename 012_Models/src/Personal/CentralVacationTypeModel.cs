namespace Models.Personal
{
    /// <summary>A central vacation type as the personnel API sends and takes it.</summary>
    public partial class CentralVacationTypeModel
    {
        public int? VacationCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
