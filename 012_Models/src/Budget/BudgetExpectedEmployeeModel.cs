using Models.Base;

namespace Models.Budget
{
    /// <summary>An employee a budget expects to hire, as the budget API sends and takes it.</summary>
    public partial class BudgetExpectedEmployeeModel
    {
        public int? BudgetExpectedEmployeeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? MonthsCount { get; set; }
        public int? BudgetHeadCode { get; set; }
        public int? BudgetNumericBudgetCode { get; set; }
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        public int? EmployeesCount { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
