namespace Models.Payroll
{
    /// <summary>A payroll group, as the payroll API sends and takes it.</summary>
    public partial class PayrollGroupModel
    {
        public int? PayrollGroupCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
