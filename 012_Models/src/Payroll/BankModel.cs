namespace Models.Payroll
{
    /// <summary>A bank, as the payroll API sends and takes it.</summary>
    public partial class BankModel
    {
        public byte? BankCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string AccountCode { get; set; }
        public int? BankFileDesignCode { get; set; }
    }
}
