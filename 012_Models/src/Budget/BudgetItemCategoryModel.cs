using Models.Base;

namespace Models.Budget
{
    /// <summary>A category of budget items, as the budget API sends and takes it.</summary>
    public partial class BudgetItemCategoryModel
    {
        public int? BudgetItemCategoryCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
