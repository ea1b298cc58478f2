using Models.Base;

namespace Models.Budget
{
    /// <summary>An item of a budget, as the budget API sends and takes it.</summary>
    public partial class BudgetItemModel
    {
        public int? BudgetItemCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        public string CodeNameEn { get; set; }
        public string CodeNameAr { get; set; }
        public string FileName { get; set; }
        public int? CalculatedWayCode { get; set; }
        public byte[] AttachedExcelFileBytes { get; set; }
        public int? BudgetHeadCode { get; set; }
        public int? BudgetItemCategoryCode { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
