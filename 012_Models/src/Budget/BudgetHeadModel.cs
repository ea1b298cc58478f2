using Models.Base;

namespace Models.Budget
{
    /// <summary>A budget (its head: year, state), as the budget API sends and takes it.</summary>
    public partial class BudgetHeadModel
    {
        public int? BudgetHeadCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        public int? MonthsCount { get; set; }
        public int? FromYear { get; set; }
        public int? FromMonth { get; set; }
        public int? ToYear { get; set; }
        public int? ToMonth { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
