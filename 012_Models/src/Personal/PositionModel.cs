namespace Models.Personal
{
    /// <summary>A position (job) of the company (table Position) and its salary range.</summary>
    public partial class PositionModel
    {
        public string PositionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public decimal? MinimumSalary { get; set; }
        public decimal? MaximumSalary { get; set; }
    }
}
