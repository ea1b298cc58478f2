namespace Models.Common
{
    /// <summary>A currency with its rate to the local currency (table CurrencyRate), for the new hire's salary items.</summary>
    public class CurrencyRateModel
    {
        public int CurrencyCode { get; set; }
        public decimal Rate { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
