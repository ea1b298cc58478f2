namespace Models.Common
{
    /// <summary>An account of the accounting chart (table ChartOfAccount), as the chart's tree and account lists show it.</summary>
    public partial class ChartOfAccountModel
    {
        public int IntAccountCode { get; set; }
        public int? IntMyFather { get; set; }
        public int Level { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
