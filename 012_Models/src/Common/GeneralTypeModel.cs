namespace Models.Common
{
    /// <summary>An employees' general type (table GeneralType).</summary>
    public class GeneralTypeModel
    {
        public byte GeneralTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
