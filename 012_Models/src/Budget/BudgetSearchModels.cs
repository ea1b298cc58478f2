using System.Collections.Generic;
using Models.Base;

namespace Models.Budget
{
    /// <summary>The actual costs' search: the quick search and the budget, item, kind and month searched for.</summary>
    public partial class SearchBudgetActualCost : QuickSearchModel
    {
        public int? SrchBudgetHeadCode { get; set; }
        public int? SrchBudgetItemCode { get; set; }
        public int? SrchBudgetActualCostTypeCode { get; set; }
        public int? SrchCostYear { get; set; }
        public int? SrchCostMonth { get; set; }
    }

    /// <summary>The filters of the grid of a budget item's employee details (manual edit).</summary>
    public partial class SearchManualEditBudgetItem
    {
        public int? BudgetItemCode { get; set; }
        public string SrchSection { get; set; }
        public string SrchPositionCode { get; set; }
        public int? SrchEmployeeId { get; set; }
        public int? SrchEndEffectMonth { get; set; }
        public int? SrchEndEffectYear { get; set; }
        public decimal? SrchOldAmount { get; set; }
        public int? SrchMonth { get; set; }
    }

    /// <summary>
    /// The budget dashboard's two searches: an item compared over months, and items compared in one month.
    /// A search is valid when each of its values is given.
    /// </summary>
    public partial class SearchBudgetDashBoard
    {
        public int? SearchBudgetHeadCodeByItem { get; set; }
        public int? SearchBudgetItemCodeByItem { get; set; }
        public int? SearchCostYearByItem { get; set; }
        public List<int> SearchSalaryTypeForCompareByItem { get; set; }
        public List<int> SearchCostMonthByItem { get; set; }

        public int? SearchBudgetHeadCodeByMonth { get; set; }
        public List<int> SearchBudgetItemCodeByMonth { get; set; }
        public int? SearchCostYearByMonth { get; set; }
        public int? SearchCostMonthByMonth { get; set; }
        public int? SearchSalaryTypeForCompareByMonth { get; set; }

        public bool IsSearchCriteriaByItemValid =>
            SearchBudgetHeadCodeByItem.HasValue && SearchBudgetItemCodeByItem.HasValue && SearchCostYearByItem.HasValue &&
            SearchSalaryTypeForCompareByItem != null && SearchSalaryTypeForCompareByItem.Count > 0 &&
            SearchCostMonthByItem != null && SearchCostMonthByItem.Count > 0;

        public bool IsSearchCriteriaByMonthValid =>
            SearchBudgetHeadCodeByMonth.HasValue && SearchBudgetItemCodeByMonth != null && SearchBudgetItemCodeByMonth.Count > 0 &&
            SearchCostYearByMonth.HasValue && SearchCostMonthByMonth.HasValue && SearchSalaryTypeForCompareByMonth.HasValue;
    }

    /// <summary>A point of the budget dashboard's charts: the budgeted and the actual amount of an item or a month.</summary>
    public partial class BudgetDashboardModel
    {
        public int? BudgetItemCode { get; set; }
        public string BudgetItemName { get; set; }
        public int? Year { get; set; }
        public int? Month { get; set; }
        public decimal? BudgetAmount { get; set; }
        public decimal? ActualAmount { get; set; }
        public decimal? DifferenceAmount { get; set; }
    }

    /// <summary>An employee's amount of a budget item in a month (the manual edit of a budget item).</summary>
    public partial class BudgetEmployeeDetailModel
    {
        public int? BudgetEmployeeDetailCode { get; set; }
        public int? BudgetItemCode { get; set; }
        public int? EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        public int? Month { get; set; }
        public int? Year { get; set; }
        public decimal? OldAmount { get; set; }
        public decimal? Amount { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }

    /// <summary>The numeric budget of a position in a section, with its budget head.</summary>
    public partial class BudgetNumericBudgetModel
    {
        public int? BudgetHeadCode { get; set; }
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        public int? NumericBudget { get; set; }
        public int? ActualCount { get; set; }
        public BudgetHeadModel BudgetHead { get; set; }
    }
}
