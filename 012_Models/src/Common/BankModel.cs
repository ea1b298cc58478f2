namespace Models.Common
{
    /// <summary>A bank (table Bank), for the drop-down lists.</summary>
    public partial class BankModel
    {
        public int BankCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
