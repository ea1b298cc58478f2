namespace Models.Personal
{
    /// <summary>A holiday of the holidays map as the personnel API sends and takes it.</summary>
    public partial class HolidaysMapModel
    {
        public int? Serial { get; set; }
        public System.DateTime? DayDate { get; set; }
        public string DayDateHijri { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
