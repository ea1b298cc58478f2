namespace Models.Payroll
{
    /// <summary>A kind of bank account, as the payroll API sends and takes it.</summary>
    public partial class BankAccountTypeModel
    {
        public int? BankAccountTypeCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
