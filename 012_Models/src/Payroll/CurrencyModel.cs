namespace Models.Payroll
{
    /// <summary>A currency, as the payroll API sends and takes it.</summary>
    public partial class CurrencyModel
    {
        public byte? CurrencyCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Symbol { get; set; }
        public decimal? ExchangeRate { get; set; }
        public string AccountCode { get; set; }
    }
}
