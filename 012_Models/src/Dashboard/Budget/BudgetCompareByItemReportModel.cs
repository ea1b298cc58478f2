namespace Models.Dashboard.Budget
{
    /// <summary>One row of the budget "compare by month" report: an item of a budget in a month, its planned and its actual amount.</summary>
    public partial class BudgetCompareByItemReportModel
    {
        public int BudgetItemCode { get; set; }
        public string BudgetItemName { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public decimal BudgetAmount { get; set; }
        public decimal ActualAmount { get; set; }
        public decimal DifferenceAmount { get; set; }
    }
}
