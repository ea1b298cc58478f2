namespace Models.Payroll
{
    /// <summary>A kind of loan installment, as the payroll API sends and takes it.</summary>
    public partial class InstallmentTypeModel
    {
        public int? InstallmentTypeCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string AccountCode { get; set; }
    }
}
