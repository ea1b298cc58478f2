namespace Models.WorkFlow
{
    /// <summary>A factor type (how a compensation or allowance is calculated): its code and names.</summary>
    public partial class FactorTypeModel
    {
        public int FactorTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
