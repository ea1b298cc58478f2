using System;
using Models.Base;

namespace Models.Budget
{
    /// <summary>An actual cost of a budget item, as the budget API sends and takes it.</summary>
    public partial class BudgetActualCostModel
    {
        public int? BudgetActualCostCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public DateTime? CostDate { get; set; }
        public int? CostYear { get; set; }
        public int? CostMonth { get; set; }
        public int? CostEntryTypeCode { get; set; }
        public int? BudgetHeadCode { get; set; }
        public int? BudgetItemCode { get; set; }
        public int? BudgetActualCostTypeCode { get; set; }
        public decimal? Amount { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
