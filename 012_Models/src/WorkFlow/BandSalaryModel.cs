namespace Models.WorkFlow
{
    /// <summary>A salary band (its code and its names), as the workflow web API lists it.</summary>
    public partial class BandSalaryModel
    {
        public int BandCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
