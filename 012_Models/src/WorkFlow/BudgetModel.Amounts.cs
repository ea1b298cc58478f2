namespace Models.WorkFlow
{
    /// <summary>A position's budget (Budget1) and the posts filled against it (Actual).</summary>
    public partial class BudgetModel
    {
        public int? Budget1 { get; set; }
        public int? Actual { get; set; }
    }
}
