namespace Models.Common
{
    /// <summary>A cost center of the chart of cost centers (table CostCenter). PARTIAL: other screens add their members in their own part.</summary>
    public partial class ChartOfCostCenterModel
    {
        public string CostCenterCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
