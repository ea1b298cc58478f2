namespace Models.Personal
{
    /// <summary>A class of health insurance (table HealthInsuranceType), for the drop-down lists.</summary>
    public partial class HealthInsuranceTypeModel
    {
        public int? HealthInsuranceTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
