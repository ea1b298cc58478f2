namespace Models.Personal
{
    /// <summary>A contract kind (table Contract), for the drop-down lists.</summary>
    public partial class ContractModel
    {
        public int? ContractCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
