using Models.Base;

namespace Models.Budget
{
    /// <summary>A kind of actual cost, as the budget API sends and takes it.</summary>
    public partial class BudgetActualCostTypeModel
    {
        public int? BudgetActualCostTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
