namespace Models.Payroll
{
    /// <summary>A pension (social insurance) scheme, as the payroll API sends and takes it.</summary>
    public partial class PensionModel
    {
        public int? PensionCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? BasisCode { get; set; }
        public decimal? EmployeePercentage { get; set; }
        public decimal? CompanyPercentage { get; set; }
    }
}
