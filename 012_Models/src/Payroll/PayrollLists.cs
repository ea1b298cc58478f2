namespace Models.Payroll
{
    /// <summary>A currency for the drop-down lists (code and names).</summary>
    public partial class CurrencyListModel
    {
        public byte? CurrencyCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>A bank for the drop-down lists (code and names).</summary>
    public partial class BankListModel
    {
        public byte? BankCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>A row of the banks' grid.</summary>
    public partial class BankGridModel
    {
        public byte? BankCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string AccountCode { get; set; }
    }

    /// <summary>A design of the salary transfer file a bank takes, for the drop-down lists.</summary>
    public partial class BankFileDesignListModel
    {
        public int? BankFileDesignCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
