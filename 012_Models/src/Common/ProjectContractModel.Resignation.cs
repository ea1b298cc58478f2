namespace Models.Common
{
    public partial class ProjectContractModel
    {
        public int ContractCode { get; set; }
        public int? ProjectCode { get; set; }
        public string Name { get; set; }
    }
}
