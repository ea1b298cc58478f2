namespace Models.WorkFlow
{
    /// <summary>An airline company (table AirlinesCompany), for the drop-down lists.</summary>
    public partial class AirlinesCompanyModel
    {
        public int AirlinesCompanyCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
