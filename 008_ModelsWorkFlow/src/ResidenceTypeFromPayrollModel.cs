namespace Models.WorkFlow
{
    /// <summary>A kind of residence as the payroll database holds it (table ResidenceType), for the drop-down lists.</summary>
    public partial class ResidenceTypeFromPayrollModel
    {
        public int ResidenceTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
