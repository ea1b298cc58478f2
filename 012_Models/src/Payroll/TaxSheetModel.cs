namespace Models.Payroll
{
    /// <summary>A tax sheet, as the payroll API sends and takes it.</summary>
    public partial class TaxSheetModel
    {
        public int? TaxSheetCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? SheetTemplateCode { get; set; }
    }
}
