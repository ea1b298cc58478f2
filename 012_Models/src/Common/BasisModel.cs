namespace Models.Common
{
    /// <summary>
    /// A salary band (a row of the payroll's Basis table) and whether it enters the system's salary
    /// calculations (SystemEffect).
    /// </summary>
    public class BasisModel
    {
        public int BandCode { get; set; }

        public string Name { get; set; }

        public string Arabic_Name { get; set; }

        public string DisplayName { get; set; }

        public bool SystemEffect { get; set; }
    }
}
