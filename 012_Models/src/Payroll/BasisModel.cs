namespace Models.Payroll.BasicData
{
    /// <summary>A basis a pension is computed on (which salary items), for the pension screen's drop-down.</summary>
    public partial class BasisModel
    {
        public int? BasisCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
