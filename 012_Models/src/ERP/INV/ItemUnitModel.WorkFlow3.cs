namespace Models.ERP.INV
{
    public partial class ItemUnitModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
