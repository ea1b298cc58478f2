namespace Models.Personal
{
    /// <summary>A day rate as the personnel API sends and takes it.</summary>
    public partial class DayRateModel
    {
        public int? DayRateCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
