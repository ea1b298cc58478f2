namespace Models.Common
{
    /// <summary>A kind of circular or decision, kept by the ERP web API (CircularsDecisionType endpoints).</summary>
    public class CircularsDecisionTypeModel
    {
        public int? CircularsDecisionTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
