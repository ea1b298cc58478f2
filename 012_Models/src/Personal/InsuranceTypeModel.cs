namespace Models.Personal
{
    /// <summary>A kind of insurance (table InsuranceType), for the drop-down lists.</summary>
    public partial class InsuranceTypeModel
    {
        public int InsuranceTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
