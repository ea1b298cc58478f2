namespace Models.ERP.INV
{
    public partial class ItemUnitModel
    {
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
    }
}
