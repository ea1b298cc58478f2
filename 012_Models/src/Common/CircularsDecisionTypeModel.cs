namespace Models.Common
{
    /// <summary>A kind of circular or decision, kept by the ERP web API (CircularsDecisionType endpoints).</summary>
    public class CircularsDecisionTypeModel
    {
        public int? CircularsDecisionTypeCode { get; set; }
    }
}
