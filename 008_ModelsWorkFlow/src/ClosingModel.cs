namespace Models.WorkFlow
{
    /// <summary>A closed payroll period (table Closing): its year and month, and the day a period's transactions start.</summary>
    public class ClosingModel
    {
        public int PYear { get; set; }
        public int Period { get; set; }
        public int StartPeriodTransaction { get; set; }
    }
}
