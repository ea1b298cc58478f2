namespace Models.Payroll
{
    /// <summary>A marital status, as the payroll API sends and takes it.</summary>
    public partial class MaritalStatusModel
    {
        public byte? MaritalCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
