namespace Models.WorkFlow
{
    /// <summary>The monthly effect figures as the signature screen posts them.</summary>
    public partial class MonthlyEffectsHistoryModel
    {
        public decimal? Amount { get; set; }
        public string CostCenter { get; set; }
        public int? ClosingNumber { get; set; }
        public int? Period { get; set; }
        public int? PYEAR { get; set; }
    }
}
