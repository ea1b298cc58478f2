namespace Models.Common
{
    /// <summary>A location of the company (table Location).</summary>
    public partial class LocationModel
    {
        public byte LocationCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
