namespace Models.Personal
{
    /// <summary>A sub-contract group as the personnel API sends and takes it.</summary>
    public partial class SubContractGroupsModel
    {
        public int? SubContractGroupCode { get; set; }
        public string Serial { get; set; }
        public System.DateTime? MDT { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
