namespace Models.WorkFlow
{
    public partial class BudgetPositionModel
    {
        /// <summary>True when the request asks for this position (details show only these).</summary>
        public bool IsSelected { get; set; }
    }
}
