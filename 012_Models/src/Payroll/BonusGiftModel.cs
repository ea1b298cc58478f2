namespace Models.Payroll
{
    /// <summary>A bonus or gift kind, as the payroll API sends and takes it.</summary>
    public partial class BonusGiftModel
    {
        public int? BonusGiftCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
