namespace Models.Common
{
    /// <summary>The cost center's place in the chart's tree (the store screen's cost center tree).</summary>
    public partial class ChartOfCostCenterModel
    {
        public int IntCostCenterCode { get; set; }
        public int? IntMyFather { get; set; }
    }
}
